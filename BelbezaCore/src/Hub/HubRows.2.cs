/*
 * Defines immutable records for deposits, items and item events, plus a System.Text.Json
 * source-generated context that serializes them. Property names become snake_case lowercase, so
 * AmountCents travels as amount_cents. Null values are written out rather than omitted, and
 * numeric members also accept quoted numbers on read. Any JSON property that DepositRow does not
 * declare is kept in Extra and written back on serialization. A required member that is absent
 * from the JSON makes deserialization fail.
 */
namespace Belbeza.Core.Hub;

/// <summary>
/// Linhas de resposta SSR — contrato wire igual ao TS `rows.ts`.
/// Chaves snake_case.
/// </summary>
public sealed record DepositRow
{
    public required string Id { get; init; }
    public required string AccountId { get; init; }
    public string Method { get; init; }
    /// <summary>
    /// Money is kept as whole cents in a long, so no fractional rounding occurs. Because of
    /// AllowReadingFromString, a quoted value such as "1500" reads as 1500.
    /// </summary>
    public long AmountCents { get; init; }
    /// <summary>
    /// Nullable, so a missing value is written as amount-less null instead of 0.
    /// </summary>
    public long? ReceivedCents { get; init; }
    public long ChangeCents { get; init; }
    public string? PaymentMethodId { get; init; }
    public string? MethodName { get; init; }
    public string? CashSessionId { get; init; }
    public required string RequestId { get; init; }
    /// <summary>
    /// Not required, so if created_at is absent it becomes default(DateTimeOffset) rather than
    /// raising an error.
    /// </summary>
    public DateTimeOffset CreatedAt { get; init; }
    public required string CreatedBy { get; init; }
    public string CreatedByName { get; init; }

    /// <summary>
    /// Campos não fechados do JSON (settlement extra): preservados verbatim
    /// (como o TS — spread + defaults).
    /// </summary>
    [System.Text.Json.Serialization.JsonExtensionData]
    public Dictionary<string, System.Text.Json.JsonElement>? Extra { get; init; }
}

// ---------- Item ----------

/// <summary>Item com avg_cost e stock_qty calculados (view). Contrato wire snake_case.</summary>
public sealed record ItemRow
{
    public required string Id { get; init; }
    /// <summary>
    /// A nested object that must be present; a null or missing item_type fails the required check.
    /// </summary>
    public required ItemTypeHubRow ItemType { get; init; }
    public required string Name { get; init; }
    public string? Description { get; init; }
    public string? MetricUnit { get; init; }
    public string? SaleUnit { get; init; }
    public bool Active { get; init; }
    /// <summary>
    /// Plain long with no nullable marker, so an absent value reads as 0.
    /// </summary>
    public long AvgCost { get; init; }
    public long StockQty { get; init; }
    public DateTimeOffset CreatedAt { get; init; }
    public DateTimeOffset UpdatedAt { get; init; }
}

/// <summary>
/// Each member that is not required falls back to its default when missing: 0 for longs, null for
/// nullable members, and default(DateTimeOffset) for the timestamps.
/// </summary>
public sealed record ItemEventRow
{
    public required string Id { get; init; }
    public required string ItemId { get; init; }
    public required string EventType { get; init; }
    /// <summary>
    /// A signed long, so negative values are representable.
    /// </summary>
    public long QtyDelta { get; init; }
    /// <summary>
    /// Nullable, so an event can carry no cost; it then serializes as null.
    /// </summary>
    public long? UnitCost { get; init; }
    public string? RefId { get; init; }
    public string? TransactionId { get; init; }
    public DateTimeOffset OccurredAt { get; init; }
    public required string RecordedBy { get; init; }
    public string? Reason { get; init; }
    public DateTimeOffset RegisteredAt { get; init; }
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
