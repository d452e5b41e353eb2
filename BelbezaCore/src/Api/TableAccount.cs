using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.Data.Sqlite;

namespace Belbeza.Core.Api;

/// <summary>
/// Snapshot of one tab. Money is in whole cents (long), so nothing here rounds; ServiceBp is in
/// basis points, so 1000 means 10%. The trailing optional members default to null, so callers that
/// omit them still compile, and null means the snapshot did not carry that part.
/// </summary>
public sealed record TableAccount(
    string Id, int Number, int TableNumber, string Status, string WaiterId,
    string WaiterName, int People, string OpenedAt, string LastItemAt,
    string StatusAt, double OpenQty, long DueCents, long PaidCents,
    bool Mine, bool ServiceEnabled, int ServiceBp, long CoverCents,
    int CoverPeople, string ClosedAt, string CancelReason, int Version,
    TableDue Due,
    IReadOnlyList<TableGroup> Groups, IReadOnlyList<TableLaunch> Launches,
    IReadOnlyList<TableEvent> Events, IReadOnlyList<TableDeposit> Deposits,
    IReadOnlyList<TableSaleRef> Sales,
    bool? Individual = null,
    TableLink? Link = null, IReadOnlyList<TableLinkedTab>? LinkedTabList = null,
    string? CustomerName = null,
    IReadOnlyList<TableMergedFrom>? MergedFrom = null,
    bool? AccountClosed = null, bool? Visible = null);
