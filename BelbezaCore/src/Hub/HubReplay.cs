using System.Collections.Generic;
using System.Text.Json;

namespace Belbeza.Core.Hub;

// Data contract for replaying queued offline ops against the hub: the per-item outcome,
// the stop signal for a run that ended early, the overall replay result, and the record
// of a rejected op. Plain C# records with no I/O of their own.

/// <summary>
/// One replayed item's outcome. <see cref="Seq"/> identifies the item, <see cref="Status"/>
/// names its outcome and <see cref="Code"/> carries the reject code where there is one.
/// <see cref="Response"/> is the parsed hub answer, or null where there is none.
/// <see cref="OpId"/> and <see cref="OriginalStatus"/> describe the op the outcome applies to,
/// and <see cref="HttpStatus"/> is the item's HTTP status, if reported.
/// </summary>
public sealed record HubReplayItem(
    long Seq,
    string Status,
    string Code = null,
    JsonElement? Response = null,
    string OpId = null,
    string OriginalStatus = null,
    int? HttpStatus = null);

/// <summary>
/// A replay run that stopped before the end of the batch. <see cref="Seq"/> is the position
/// at which it stopped, <see cref="Reason"/> says why, and <see cref="Code"/> is the reject
/// code, if any.
/// </summary>
public sealed record HubReplayStop(long Seq, string Reason, string Code = null);

/// <summary>
/// The answer to a replay: the high-water mark <see cref="AppliedThrough"/>, the per-item
/// <see cref="Results"/> in order, the optional <see cref="Epoch"/>, and the
/// <see cref="Stopped"/> signal, which is null when the run completed.
/// </summary>
public sealed record HubReplayResult(
    long AppliedThrough,
    IReadOnlyList<HubReplayItem> Results,
    long? Epoch = null,
    HubReplayStop Stopped = null);

/// <summary>
/// A rejected op: the epoch and sequence it was replayed at, its op id, when it happened,
/// the user, the HTTP method and path, the reject code, and the hub's response.
/// </summary>
public sealed record HubRejectedOp(
    long Epoch,
    long Seq,
    string OpId,
    string At,
    string UserId,
    string Method,
    string Path,
    string Code,
    string Response);
