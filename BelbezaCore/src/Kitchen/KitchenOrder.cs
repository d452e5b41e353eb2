/*
 * Kitchen order record: number, source, label, timing (created, due, prep minutes, done), status
 * flags, version and items.
 */
namespace Belbeza.Core.Kitchen;

public sealed record KitchenOrder(
    string Id,
    int Number,
    string BusinessDate,
    string Source,
    string Label,
    int? AccountNumber,
    string WaiterName,
    DateTimeOffset CreatedAt,
    DateTimeOffset DueAt,
    int PrepMinutes,
    string Status,
    DateTimeOffset? DoneAt,
    bool Canceled,
    bool Active,
    long Version,
    IReadOnlyList<KitchenItem> Items);
