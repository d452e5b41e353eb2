using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// MinimumQuantity is always written, even at 0, because it is not nullable.
/// </summary>
public record StockMinInput(
    [property: JsonPropertyName("id")] string? Id,
    [property: JsonPropertyName("idClient")] string Id_legacy = "",
    [property: JsonPropertyName("minimumQuantity")] decimal MinimumQuantity = 0);
