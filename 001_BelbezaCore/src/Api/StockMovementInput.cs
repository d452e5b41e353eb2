using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Each value has a current key and a legacy key: inventoryItemName/itemName,
/// inventoryItemId/itemId and movementType/type. Each pair binds to separate properties, so a
/// reader has to fall back from one to the other. Quantity and BalanceAfter default to 0 when
/// absent.
/// </summary>
public record StockMovementInput(
    [property: JsonPropertyName("id")] string? Id,
    [property: JsonPropertyName("idClient")] string Id_legacy = "",
    [property: JsonPropertyName("inventoryItemName")] string? ItemName = null,
    [property: JsonPropertyName("itemName")] string? ItemName_legacy = null,
    [property: JsonPropertyName("inventoryItemId")] string? ItemId = null,
    [property: JsonPropertyName("itemId")] string? ItemId_legacy = null,
    [property: JsonPropertyName("movementType")] string? Type = null,
    [property: JsonPropertyName("type")] string? Type_legacy = null,
    [property: JsonPropertyName("createdAt")] string? CreatedAt = null,
    [property: JsonPropertyName("date")] string? Date = null,
    [property: JsonPropertyName("status")] string? Status = null,
    [property: JsonPropertyName("quantity")] decimal Quantity = 0,
    [property: JsonPropertyName("balanceAfter")] decimal BalanceAfter = 0,
    [property: JsonPropertyName("reason")] string? Reason = null);
