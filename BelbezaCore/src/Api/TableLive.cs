namespace Belbeza.Core.Api;

/// <summary>
/// DueCents and PaidCents hold whole cents as long, while OpenedAt, LastItemAt and StatusAt are
/// plain strings; the five trailing members default to null when omitted.
/// </summary>
public sealed record TableSummary(
    string Id,
    int Number,
    int TableNumber,
    string Status,
    string WaiterId,
    string WaiterName,
    int People,
    string OpenedAt,
    string LastItemAt,
    string StatusAt,
    double OpenQty,
    long DueCents,
    long PaidCents,
    bool Mine,
    int? LinkedTabs = null,
    TableLink? Link = null,
    bool? Individual = null,
    IReadOnlyList<string>? Waiters = null,
    string? CustomerName = null);

/// <summary>
/// Merged defaults to null, so a missing list differs from an empty one.
/// </summary>
public sealed record TableLive(
    long Version,
    bool Changed,
    IReadOnlyList<TableSummary> Accounts,
    TableSettings Settings,
    IReadOnlyList<TableArea> Areas,
    IReadOnlyList<TableMergedNumber>? Merged = null);

/// <summary>
/// Pairs an account and its number with the account and number named as Into.
/// </summary>
public sealed record TableMergedNumber(string AccountId, int Number, string IntoAccountId, int IntoNumber);
