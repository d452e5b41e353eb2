using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Partial update. Only the fields that are not null are sent, so Active = false alone toggles the
/// promotion without touching the other fields.
/// </summary>
public record PromotionUpdate(
    [property: JsonPropertyName("active")] bool? Active = null,
    [property: JsonPropertyName("title")] string? Title = null,
    [property: JsonPropertyName("percentOff")] decimal? PercentOff = null,
    [property: JsonPropertyName("validFrom")] string? ValidFrom = null,
    [property: JsonPropertyName("validUntil")] string? ValidUntil = null,
    [property: JsonPropertyName("alerts")] List<long>? Alerts = null);
