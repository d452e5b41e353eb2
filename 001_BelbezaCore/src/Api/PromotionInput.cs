using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Create body. Mode and Title are required, and the other fields are left out when null.
/// </summary>
public record PromotionInput(
    [property: JsonPropertyName("title")] string Title,
    /// <summary>"once" | "far-future" | "forever".</summary>
    [property: JsonPropertyName("mode")] string Mode,
    [property: JsonPropertyName("percentOff")] decimal? PercentOff = null,
    [property: JsonPropertyName("validFrom")] string? ValidFrom = null,
    [property: JsonPropertyName("validUntil")] string? ValidUntil = null,
    [property: JsonPropertyName("alerts")] List<long>? Alerts = null);
