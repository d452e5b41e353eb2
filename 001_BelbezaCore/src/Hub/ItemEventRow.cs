namespace Belbeza.Core.Hub;

public sealed record ItemEventRow
{
    public required string Id { get; init; }
    public required string ItemId { get; init; }
    public required string EventType { get; init; }
    public long QtyDelta { get; init; }
    /// <summary>
    /// A missing cost is written as "unit_cost": null, which is distinct from 0.
    /// </summary>
    public long? UnitCost { get; init; }
    public string? RefId { get; init; }
    public string? TransactionId { get; init; }
    public DateTimeOffset OccurredAt { get; init; }
    public required string RecordedBy { get; init; }
    public string? Reason { get; init; }
    public DateTimeOffset RegisteredAt { get; init; }
}
