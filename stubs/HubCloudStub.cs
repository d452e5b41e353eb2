// A stand-in for the cloud the store hub talks to (IHubCloud), used by the tests: the real cloud
// cannot be had here. It keeps what it is sent (the roster and module settings it is given, the
// heartbeat, the hub's replayed operations) and answers from that.
using System.Text.Json;
using System.Text.Json.Nodes;
using Belbeza.Core.Hub;

namespace Belbeza.Stubs;

public sealed class HubCloudStub(string rosterJson, IReadOnlyDictionary<string, JsonObject> moduleSettings) : IHubCloud
{
    private readonly object _lock = new();
    private readonly Dictionary<string, HubReplayItem> _byOpId = new(StringComparer.Ordinal);
    private HubHeartbeat? _heartbeat;
    private long _epoch = 1;

    /// <summary>Every operation the hub replayed, in the order it came.</summary>
    public List<HubReplayOp> Ops { get; } = [];

    public string RosterJson { get; set; } = rosterJson;

    /// <summary>While set, the cloud cannot be reached: every call fails as the network would.</summary>
    public bool Offline { get; set; }

    private void Reach()
    {
        // The cloud client turns a network failure into this error (BelbezaApi's transport).
        if (Offline) throw new Belbeza.Core.Api.ApiException("offline", "Sem conexão com a internet.", 0);
    }

    public Task<HubInfo> InfoAsync(CancellationToken ct = default)
    {
        Reach();
        var hb = _heartbeat;
        return Task.FromResult(new HubInfo("", "", "", hb?.LanAddrs ?? [], hb?.Port, hb?.TlsSpkiSha256 ?? "", null, _epoch));
    }

    public Task<HubHeartbeatResult> HeartbeatAsync(HubHeartbeat body, CancellationToken ct = default)
    {
        Reach();
        _heartbeat = body;
        return Task.FromResult(new HubHeartbeatResult(_epoch, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()));
    }

    public Task<HubRosterFetch> RosterAsync(string? knownVersion, CancellationToken ct = default)
    {
        Reach();
        var version = JsonNode.Parse(RosterJson)!["version"]!.GetValue<string>();
        return Task.FromResult(version == knownVersion
            ? new HubRosterFetch(true, version, null)
            : new HubRosterFetch(false, version, RosterJson));
    }

    /// <summary>The module as the cloud holds it: its settings, at the count of operations applied to it.</summary>
    public Task<string> TablesSnapshotAsync(string moduleId, CancellationToken ct = default)
    {
        Reach();
        if (!moduleSettings.TryGetValue(moduleId, out var settings))
            throw new Belbeza.Core.Api.ApiException("module_inactive", "Módulo inativo.", 403);
        long version;
        lock (_lock) version = 1 + Ops.Count(o => o.Path.StartsWith("/api/app/" + moduleId + "/", StringComparison.Ordinal));
        return Task.FromResult(new JsonObject
        {
            ["module"] = moduleId, ["version"] = version, ["generatedAt"] = DateTimeOffset.UtcNow.ToString("O"),
            ["settings"] = settings.DeepClone(),
        }.ToJsonString());
    }

    /// <summary>Takes each operation once: a repeated op id answers as a duplicate of the first.</summary>
    public Task<HubReplayResult> ReplayAsync(HubReplayRequest body, CancellationToken ct = default)
    {
        Reach();
        var results = new List<HubReplayItem>();
        lock (_lock)
        {
            foreach (var op in body.Ops)
            {
                if (_byOpId.TryGetValue(op.OpId, out var first))
                {
                    results.Add(new HubReplayItem(op.Seq, "duplicate", OpId: op.OpId, OriginalStatus: first.Status));
                    continue;
                }
                var item = new HubReplayItem(op.Seq, "applied", OpId: op.OpId);
                _byOpId[op.OpId] = item;
                Ops.Add(op);
                results.Add(item);
            }
        }
        return Task.FromResult(new HubReplayResult(body.Ops.Count == 0 ? 0 : body.Ops.Max(o => o.Seq), results, body.Epoch));
    }
}
