using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

/// <summary>
/// Per-store roster cash settings (see `RosterStore.SetCashSettings`): one
/// GUARD switch plus an optional parent bind.
/// 
/// `UsersOpenCash` is meaningful only on a roster STORE session (the one real
/// cash drawer driven by the device's own POS): it gates whether each of that
/// store's OWN USER-owned sessions may start a fresh cash timeline — `false` ⇒
/// every user row's Dev Local adoption drops its fly-in org out of payload + cash
/// reporting only. On any other row the value doesn't drive anything.
/// 
/// `StoreSessionId` (Hub sessions roster only) is the SELF-DESCRIBED PARENT
/// BIND: set on a USER row to the `CashMovementCorrelative` (hex) of the
/// store POS session its transactions belong to; `null` = "follow the NEWEST
/// running store POS session".
/// It MUST be carried as printed hex, not a number — the same Int64
/// correlatives the OnlineSessionHeader model carries (up to 2⁶³−1) round-trip past
/// JavaScript's 2⁵³ precision the instant a JSON number parse is involved,
/// so ids travel as lossless hex text end to end. On a store POS row the
/// field is ignored; settings JSON without the field simply means "no bind".
/// </summary>
public sealed record HubRosterCashSettings(bool UsersOpenCash, string? StoreSessionId = null);

/// <summary>
/// Lite mirror of an in-scope `BizyConnectEntry` — just the section header's
/// own fields (modules decoded, no device breakdown), not the full
/// Hub.IpcService.BizyProtocols.BizyConnectEntry shape the dev IPC branch
/// uses: the central store only needs these five fields to draw a
/// connect-marker section's header.
/// </summary>
public sealed record HubRosterCompany(
    string Id, long Code, string Name, string? TradeName, IReadOnlyList<string> Modules);
