namespace Belbeza.Core.Hub;
// ---------- Item (contract-hub.md §6.5) ----------

public enum ItemTypeHubRow
{
    /// <summary>
    /// The item_type values are written as these integers, because no string enum converter is
    /// applied, so reordering or inserting members changes what clients receive.
    /// </summary>
    Simple = 0,
    Kit,
    Variant,
}

/// <summary>Item com avg_cost e stock_qty calculados (view). Contrato wire snake_case.</summary>
public sealed record ItemRow
{
    public required string Id { get; init; }
    public required ItemTypeHubRow ItemType { get; init; }
    public required string Name { get; init; }
    public string? Description { get; init; }
    public string? MetricUnit { get; init; }
    public string? SaleUnit { get; init; }
    public bool Active { get; init; }
    /// <summary>
    /// When reading, the context also accepts numbers given as JSON strings, so "1250" and 1250
    /// both parse. Values are still written as plain numbers.
    /// </summary>
    public long AvgCost { get; init; }
    /// <summary>
    /// A long stays exact in .NET, but JSON clients that parse numbers as doubles lose precision
    /// above 2^53.
    /// </summary>
    public long StockQty { get; init; }
    public DateTimeOffset CreatedAt { get; init; }
    public DateTimeOffset UpdatedAt { get; init; }
}
/// <summary>Source-gen AOT — sem fallback de reflexão (HTTP layer).</summary>
[System.Text.Json.Serialization.JsonSourceGenerationOptions(
    PropertyNamingPolicy = System.Text.Json.Serialization.JsonKnownNamingPolicy.SnakeCaseLower,
    DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.Never,
    NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString)]
[System.Text.Json.Serialization.JsonSerializable(typeof(AccountRow))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ItemRow))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ItemEventRow))]
[System.Text.Json.Serialization.JsonSerializable(typeof(DepositRow))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AllocationRow))]
[System.Text.Json.Serialization.JsonSerializable(typeof(OrderRow))]
[System.Text.Json.Serialization.JsonSerializable(typeof(PaymentRow))]
[System.Text.Json.Serialization.JsonSerializable(typeof(TicketRow))]
[System.Text.Json.Serialization.JsonSerializable(typeof(SettingsRow))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CountersRow))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AreaRow))]
[System.Text.Json.Serialization.JsonSerializable(typeof(StationRow))]
[System.Text.Json.Serialization.JsonSerializable(typeof(StationRouteRow))]
[System.Text.Json.Serialization.JsonSerializable(typeof(LinkedTableRow))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ComandeiraRow))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ComandeiraTicketRow))]
internal sealed partial class HubRowsJson : System.Text.Json.Serialization.JsonSerializerContext;
