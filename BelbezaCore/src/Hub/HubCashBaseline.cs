namespace Belbeza.Core.Hub;

/// <summary>
/// A running session's wire cash baseline (see
/// `CorrelationBackground.BuildCashBaseline`) — `Totals`/`ByMethod` feed
/// `Ledger.RemoteCashBaseline` directly; optional on the wire, which is what keeps
/// protocol parity with an older host that predates baselines (`null` ⇒ that app
/// falls back to its own correlation card `/about` payload — unchanged for it).
/// </summary>
public sealed record HubCashBaseline(
    long OpeningCents,
    HubCashBaselineTotals Totals,
    IReadOnlyList<HubCashBaselineMethod>? ByMethod = null,
    IReadOnlyList<HubCashBaselineMovement>? Movements = null,
    DateTimeOffset? AsOf = null,
    long? HubEpoch = null,
    long? HubSeq = null);
