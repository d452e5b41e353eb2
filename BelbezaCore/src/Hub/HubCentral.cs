using System.Collections.Concurrent;

namespace Belbeza.Core.Hub;

/// Central's observations about its peers, from anything that
/// reached it. It is recency, nothing more: a per-device "last heard".
/// Bounded: a chatty subnet cannot grow it.
public sealed class HubPeerTracker
{
    private readonly ConcurrentDictionary<string, HubPeer> _peers = new(StringComparer.Ordinal);
    private const int Max = 512;

    public void Seen(string deviceId, string? ip, long nowMs)
    {
        ArgumentException.ThrowIfNullOrEmpty(deviceId);
        // The last write wins, replacing the previous IP and time for the device.
        _peers[deviceId] = new HubPeer(deviceId, ip, nowMs);
        // Eviction runs only past the cap, so the common path is one dictionary write.
        if (_peers.Count <= Max) return;
        // Overflow evicts the oldest by LastSeenMs until the count is back at Max. The device just
        // written has the newest time and survives unless nowMs runs behind stored times.
        foreach (var drop in _peers.Values.OrderBy(p => p.LastSeenMs).Take(_peers.Count - Max))
            _peers.TryRemove(drop.DeviceId, out _);
    }

    public IReadOnlyList<HubPeer> Recent(long nowMs, TimeSpan window)
        => _peers.Values
            .Where(p => nowMs - p.LastSeenMs <= (long)window.TotalMilliseconds)
            .OrderByDescending(p => p.LastSeenMs)
            .ToList();
}

public sealed record HubPeer(string DeviceId, string? Ip, long LastSeenMs);

/// One rejected op as central's screen renders it: a human sentence, who, when,
/// the codes kept underneath for support.
public sealed record HubRejectedView(string OpId, DateTimeOffset At, string Operator, string What, string Reason, string? Code, string Module);

public sealed record HubPeerView(string Name, string Ip, DateTimeOffset LastSeen);

/// Everything central's screen needs. <see cref="StuckCode"/> is the code;
/// <see cref="StuckText"/> is the one sentence it reaches an operator in.
public sealed record HubCentralStatus(int Port, IReadOnlyList<string> Addresses, IReadOnlyList<HubPeerView> Peers,
    DateTimeOffset? LastCloudSync, bool CloudOffline, int Pending, IReadOnlyList<HubRejectedView> Rejected, string? StuckCode)
{
    public string? StuckText => StuckCode is { } code ? HubOpText.StuckText(code) : null;
}

/// The central screen's values, extracted so they are testable.
public static class HubCentralReport
{
    /// The key the acknowledged rejections are stored under.
    public const string AckKey = "rejected.ack";

    /// The report itself: every rejected op, newest first. <paramref name="acknowledged"/>
    /// ones an operator already dismissed never return; <paramref name="memberName"/>
    /// turns a roster id into a name, <paramref name="numberOf"/> a critter uuid into its number.
    public static IReadOnlyList<HubRejectedView> Rejected(IEnumerable<HubOp> rejected,
        IReadOnlySet<string> acknowledged, Func<string, string?> memberName,
        Func<string, string, int?> numberOf)
    {
        ArgumentNullException.ThrowIfNull(rejected);
        ArgumentNullException.ThrowIfNull(acknowledged);
        ArgumentNullException.ThrowIfNull(memberName);
        // At, then Epoch, then Seq break ties so ops recorded in the same millisecond keep a
        // stable newest-first order.
        return rejected.Where(o => !acknowledged.Contains(o.OpId))
            .OrderByDescending(o => o.At).ThenByDescending(o => o.Epoch).ThenByDescending(o => o.Seq)
            .Select(o => new HubRejectedView(o.OpId,
                DateTimeOffset.FromUnixTimeMilliseconds(o.At),
                memberName(o.UserId) ?? "Operador removido",
                HubOpText.Describe(o.Method, o.Path, o.Body, numberOf),
                HubOpText.Reason(o.Code ?? CodeOf(o.Response), o.Module),
                o.Code, o.Module))
            .ToList();
    }

    /// The stored ack: comma-separated op ids.
    public static IReadOnlySet<string> ParseAck(string? stored) =>
        (stored ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .ToHashSet(StringComparer.Ordinal);

    /// The ack a dismissal becomes: the ones still rejected keep their
    /// place, the ones that healed fall out.
    public static string AddAck(string? stored, string opId, IEnumerable<string> stillRejected)
    {
        var still = stillRejected.ToHashSet(StringComparer.Ordinal);
        // Acks for ops no longer rejected are dropped, so the stored list never outgrows the
        // current rejections. Order of the surviving ids is kept.
        var kept = ParseAck(stored).Where(still.Contains).ToList();
        // An op that is not currently rejected is never added; dismissing a healed op just prunes.
        // A repeat dismissal adds no duplicate.
        if (still.Contains(opId) && !kept.Contains(opId)) kept.Add(opId);
        return string.Join(',', kept);
    }

    /// <summary>
    /// Falls back from Name to Login to Email; Email may itself be null, and the caller then shows
    /// "Operador removido".
    /// </summary>
    public static string? MemberName(HubRosterMember? m) =>
        m is null ? null
            : !string.IsNullOrWhiteSpace(m.Name) ? m.Name
            : !string.IsNullOrWhiteSpace(m.Login) ? m.Login! : m.Email;

    /// The refusal code inside a serialized error body (`{"error":"code"}`), for
    /// rejections recorded before op envelopes stored one.
    private static string? CodeOf(string? response)
    {
        // Blank or malformed bodies, non-object roots and non-string "error" values all yield null
        // rather than throwing, so one bad row cannot break the report.
        if (string.IsNullOrWhiteSpace(response)) return null;
        try
        {
            using var doc = System.Text.Json.JsonDocument.Parse(response);
            return doc.RootElement.ValueKind == System.Text.Json.JsonValueKind.Object
                && doc.RootElement.TryGetProperty("error", out var e)
                && e.ValueKind == System.Text.Json.JsonValueKind.String
                    ? e.GetString() : null;
        }
        catch (System.Text.Json.JsonException) { return null; }
    }

    /// The offline banner's text; null when there is nothing to say -- silence
    /// is the normal state, the banner appears only when it earns its place.
    public static string? OfflineBanner(int pending, bool offline) =>
        offline && pending > 0
            ? "Sem internet — " + pending.ToString(System.Globalization.CultureInfo.InvariantCulture) +
              (pending == 1 ? " operação será enviada quando a internet voltar" :
                              " operações serão enviadas quando a internet voltar")
            : null;

    /// "sync was this long ago" in words the operator reads.
    public static string Ago(DateTimeOffset at, DateTimeOffset now)
    {
        var inv = System.Globalization.CultureInfo.InvariantCulture;
        var span = now - at;
        // A negative span, from a clock ahead of now, also lands here and reads "agora".
        if (span < TimeSpan.FromMinutes(1)) return "agora";
        // Truncation, not rounding: 119 seconds reads "há 1 min", 90 minutes reads "há 1 h".
        if (span < TimeSpan.FromHours(1)) return "há " + ((int)span.TotalMinutes).ToString(inv) + " min";
        if (span < TimeSpan.FromDays(1)) return "há " + ((int)span.TotalHours).ToString(inv) + " h";
        var days = (int)span.TotalDays;
        // Only exactly one whole day takes the singular; 47 hours is still "há 1 dia".
        return days == 1 ? "há 1 dia" : "há " + days.ToString(inv) + " dias";
    }
}
