namespace Belbeza.Core.Hub;
/// <summary>
/// One running session's cash baseline, keyed by the ABOUT-source `hubsessionid`
/// (the decrypted Correlative) — an app adopts/refreshes a monitored session by
/// POSTing `{ openingCents, totals, movements }` to its existing
/// `POST /monitor/sessions/<hubsessionid>/baseline` route; mapping that back to the
/// monitor's registry key (`m:<Correlative>` ⇔ `<hubsessionid>`) is that route's job.
/// `Totals`/`ByMethod` carry the grid-roll only — never `totalSessionCents` — and
/// `Movements` is only ever `sales`/`entries`/`exits` (never `opening`), so an app's
/// `Ledger`-rebuild drops and recomputes the opening row, exactly as its `WebRoster`
/// path already does.
///
/// `Hub`-namespace type on purpose — each app already mirrors a few wire records (see
/// `HubMonitorSessionBaseline` in Monitor.IpcService.Wire); this is just the central
/// store's own copy, not shared code across apps.
/// </summary>
public sealed record HubCashSessionBaseline(
    string HubSessionId,
    string PeerId,
    string CompanyId,
    long CompanyCode,
    string StoreSessionId,
    int StoreCode,
    bool OnlineSessionReady,
    bool OnlineSessionRemote,
    long? OnlineCorrelative,
    bool DevFlyOrgEnabled,
    long? CashMovementCorrelative,
    HubCashBaseline? Baseline);

/// <summary>
/// The grid-roll totals handed to an app's baseline route — never `totalSessionCents`,
/// which is that app's raw ledger base, not a grid-roll figure (see that route's own
/// unit test's "pinned" `totalSessionCents: 0` case).
/// </summary>
public sealed record HubCashBaselineTotals(
    long SalesCashCents,
    long EntriesCents,
    long ExitsCents,
    long OpeningCents,
    long GridSaleCents,
    long TotalSaleCents);

/// <summary>
/// One `Ledger.ByMethod` row of the grid-roll (conversion-mode) sales split — present
/// only when the host had a real roll to send; the route's `External Method` gate is
/// independent of it (the `reportedSalesSplitCents` path).
/// </summary>
public sealed record HubCashBaselineMethod(long MethodId, string Name, bool IsStoreCash, long Cents);

/// <summary>
/// One non-opening `Ledger.Movements` row: `sales` (one per `ByMethod` group, the
/// rolled total for an "Efectivo" group), `entries` (one per `compras` conversion
/// row), `exits` (`salidas`/`retiros`/`gastos`) — never `opening`.
/// </summary>
public sealed record HubCashBaselineMovement(string Kind, string Label, long Cents);

