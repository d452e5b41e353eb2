/*
 * Sector definition read from JSON. Each value is declared under a camelCase and a PascalCase JSON
 * name, each bound to its own property, so a reader has to look at both.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Kitchen;

public sealed class KitchenPrinterSectorDef
{
    [JsonPropertyName("value")] public string? Value { get; set; }
    [JsonPropertyName("Value")] public string? Value2 { get; set; }
    [JsonPropertyName("productLabel")] public string? ProductLabel { get; set; }
    [JsonPropertyName("ProductLabel")] public string? ProductLabel2 { get; set; }
    [JsonPropertyName("categoryId")] public string? CategoryId { get; set; }
    [JsonPropertyName("CategoryId")] public string? CategoryId2 { get; set; }
    [JsonPropertyName("categoryName")] public string? CategoryName { get; set; }
    [JsonPropertyName("CategoryName")] public string? CategoryName2 { get; set; }
}
