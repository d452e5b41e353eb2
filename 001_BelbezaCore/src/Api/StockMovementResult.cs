using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// MovementId and Id are separate keys, and either one may carry the created id.
/// </summary>
public record StockMovementResult(
    [property: JsonPropertyName("id")] string? Id,
    [property: JsonPropertyName("idClient")] string Id_legacy = "",
    [property: JsonPropertyName("movementId")] string? MovementId = null);
