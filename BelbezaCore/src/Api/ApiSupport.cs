using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.Data.Sqlite;

namespace Belbeza.Core.Api;

/// <summary>
/// CreatedMs and CreatedAt are both strings, one for each time form.
/// </summary>
public sealed record TableGroup(
    string Id, string Ref, int Cursor, string CreatedMs, string CreatedAt);

public sealed record TableLaunch(
    string Id, int Seq, string GroupId, bool AutoFire, string CreatedAt);

/// <summary>
/// Qty is a string, not a number.
/// </summary>
public sealed record TableEvent(
    string Kind, string LaunchId, string Qty, string At, int Seq);

/// <summary>
/// AmountCents is whole cents; Complete and DoneAt travel separately, so read both.
/// </summary>
public sealed record TableDeposit(
    string Id, long AmountCents, string Method, string Method2, string Ref,
    bool Complete, string DoneAt);

// A linked tab (a child account inside the parent's
// link.accountIds), with its own line-sum snapshot like Due.
public sealed record TableLinkedTab(
    string AccountId, long LinesCents, long PaymentCents);

// The account's link presence (mirrors the server's
// {"primary":<id>,"accountIds":[…]}); null on the wire when not linked.
public sealed record TableLink(
    string Primary, IReadOnlyList<string> AccountIds);

/// <summary>
/// Number is nullable, so a sale can be referenced before it has a number.
/// </summary>
public sealed record TableSaleRef(long Id, int? Number, string Status, long Version);