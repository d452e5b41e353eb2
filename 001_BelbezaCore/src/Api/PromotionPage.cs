using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// One page of promotions, with counts for total items, page size and page count.
/// </summary>
public record PromotionPage(
    [property: JsonPropertyName("items")] List<Promotion> Items,
    [property: JsonPropertyName("total")] int Total,
    [property: JsonPropertyName("page")] int Page,
    [property: JsonPropertyName("pageSize")] int PageSize,
    [property: JsonPropertyName("pageCount")] int PageCount);
