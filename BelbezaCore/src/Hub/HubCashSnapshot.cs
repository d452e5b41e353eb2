namespace Belbeza.Core.Hub;

/// <summary>
/// Immutable point-in-time view of every cash-capable roster session — what
/// WebRoster projects onto the wire ahead of serving it. `/hub/cashSessions?since=`
/// returns 204 while `Version` (i.e. the ETag) is unchanged, and the JSON body only
/// when it differs. Stay record-shaped: `Version` IS the ETag (an opaque token — a
/// generation counter packed with the projection epoch), so a single string compare
/// answers "did anything change?" without diffing every session.
/// </summary>
public sealed record HubCashSnapshot(
    string Version,
    DateTimeOffset GeneratedAt,
    long Epoch,
    long AppliedThrough,
    IReadOnlyList<HubCashSessionBaseline> Sessions);
