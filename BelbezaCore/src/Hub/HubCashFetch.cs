namespace Belbeza.Core.Hub;

/// <summary>
/// One monitor-side fetch: the parsed snapshot as an app uses it, plus whether it
/// was actually served. `NotModified` (a cheap 204 poll) carries no `Json` body —
/// that is the monitor's whole reason for the `since` long-poll: most intervals
/// cost a small request, not the full per-session cash projection. Record-shaped:
/// immutable, value-equality.
/// </summary>
public sealed record HubCashFetch(bool NotModified, string? Version, string? Json);

