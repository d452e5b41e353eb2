namespace Belbeza.Core.Api;

/// <summary>
/// Request body for <c>POST /tables/open</c>. Opens a new table account.
///
/// Active tables/guests comes from the belbeza-daemon's session-local
/// AccountStore. People/CoverCharged/Individual are wired into the
/// engine.
/// </summary>
/// <param name="TableNumber">
/// Cashier-facing table number. Number is a permanent per-session alias
/// for the service-side UUID. On <c>error_context.table_id</c> the daemon
/// serialises the UUID in the canonical key.
/// </param>
/// <param name="RequestId">
/// Caller-supplied idempotency key. When present, the engine schedules a
/// structured-log deferred idempotency cache entry (10-min TTL) on the
/// <c>belbeza-table-open</c> key. Best-effort.
/// </param>
/// <param name="People">
/// Explicit guests to charge for this account — overrides the default of
/// charging one guest per batch of <c>{GuestsPerTable}</c> (4 per table).
/// The daemon bumps the billable floor to <c>{People}</c> when larger.
/// Default <c>null</c>: defer to the per-table batch rule.
/// </param>
/// <param name="CoverCharged">
/// <c>true</c>: charge the per-session <c>{GuestPrice}</c> (default 200 ст).
/// <c>false</c>: charge 0 ст for the cover-charge slot.
/// </param>
/// <param name="Individual">
/// <c>true</c>: each guest is charged separately (per-guest sale rows).
/// <c>false</c>: bulk-charge all guests in one sale row.
/// </param>
/// <param name="LinkedTableId">
/// Optional UUID of an existing table this new table is being linked to.
/// When set, the new account's <c>linkedAccountId</c> is set to this value,
/// so subsequent <c>addItems</c> are attributed per the daemon's <c>{NLinkedId}</c>
/// contract.
/// </param>
/// <param name="WaiterId">
/// UUID of the waiter to attribute <c>addItems</c> toward when this account
/// is opened. The daemon resolves this against the session's <c>UserCatalog</c>
/// snapshot; unknown ids cause the request to 422 with
/// <c>error_context.reason=waiter_not_found</c>.
/// </param>
public sealed record TableOpenInput(
    string  RequestId,
    int?    TableNumber,
    int?    People         = null,
    bool?   CoverCharged   = null,
    bool?   Individual     = null,
    string? LinkedTableId  = null,
    string? WaiterId       = null);
