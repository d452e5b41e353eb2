/*
 * Reads the in-memory kitchen store in `_kitchen` and turns it into JSON for boards, recent
 * orders, sectors, settings and printers, and handles the device calls that report printers and
 * claim or finish print jobs. Board reads return either a delta of orders changed since a client's
 * version or a bounded full snapshot. Both `OrderJson` and `PrinterSectors` are shared by several
 * readers, so their filtering and ordering show up in every response that uses them. Device calls
 * enter through `HandleDeviceAsync`, which holds a per-role gate around the printer report and the
 * job ack/fail routes before dispatching to `DeviceRoute`.
 */
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;
using Belbeza.Core.Kitchen;
using SC = System.StringComparer;

namespace Belbeza.Core.Hub;

public sealed partial class HubTablesEngine : IDisposable
{
    // ══════ Kitchen state reads ══════

    /// <summary>Reprint: re-enqueue the order's remaining (not canceled) items,
    /// optionally limited to the given sectors, reason "reprint" — no state change.</summary>
    private HubTablesResponse KitchenReprint(Ctx ctx, string orderId, IReadOnlyList<string>? sectors, string eventId)
    {
        // Only items with some quantity left are re-enqueued, each with its remaining count. An
        // item of quantity 3 with 1 canceled prints as 2, and a fully canceled item is dropped.
        var k = _kitchen;
        var order = k.Orders[orderId] ?? throw new HubTablesException(404, "not_found");
        var items = k.ItemsOf(orderId)
            .Where(i => i.CanceledQty < i.Quantity
                        && (sectors == null || sectors.Contains(i.SectorId)))
            .Select(i => (item: i, payload: OrderItemPayload(i, i.Quantity - i.CanceledQty)))
            .ToList();
        // The event is logged and the order's account is marked in the context before the jobs are
        // enqueued, all within the same request context.
        AddKitchenEvent(ctx, eventId, orderId, "reprint");
        ctx.Accounts.Add(orderId);
        // The enqueue reads its event id from the request body rather than from the `eventId`
        // parameter, so the body must carry an `eventId` string.
        var jobs = Enqueue(ctx, order, "reprint", (string)ctx.Body["eventId"]!, items);
        return Ok(new JsonObject { ["jobs"] = jobs });

    }

    // ══════ Responses ══════

    /// <summary>Decimals serialize as a double.</summary>
    private static JsonNode Num(decimal v) => (double)v;

    /// <summary>
    /// Each order is rendered with only the items in the requested sectors, or with all items when
    /// `sectors` is null. Callers may pass pre-fetched items to skip the per-order lookup.
    /// </summary>
    private JsonObject OrderJson(KOrderRow o, IReadOnlyList<string>? sectors, IEnumerable<KItemRow>? orderItems = null)
    {
        // The sector filter also drives `active`, so an order with no matching items is reported
        // as not active.
        var items = (orderItems ?? _kitchen.ItemsOf(o.Id))
            .Where(i => sectors is null || sectors.Contains(i.SectorId))
            .ToList();
        return new JsonObject
        {
            ["id"] = o.Id,
            ["number"] = o.Number,
            ["businessDate"] = o.BusinessDate,
            ["source"] = o.Source,
            ["label"] = o.Label,
            ["accountNumber"] = o.AccountNumber,
            ["waiterName"] = o.WaiterName,
            ["createdAt"] = Iso(o.CreatedAt),
            ["dueAt"] = Iso(o.DueAt),
            ["prepMinutes"] = o.PrepMinutes,
            ["status"] = o.Status,
            ["doneAt"] = Iso(o.DoneAt),
            ["canceled"] = o.Canceled,
            ["version"] = o.ChangeVersion,
            ["active"] = items.Any(i => i.ReadyAt == null),
            ["items"] = new JsonArray(items.Select(i => (JsonNode)new JsonObject
            {
                // Quantities go through `Num`, so fractional decimals reach the client as JSON
                // doubles.
                ["id"] = i.Id,
                ["line"] = i.Line,
                ["sectorId"] = i.SectorId,
                ["productId"] = i.ProductId,
                ["description"] = i.Description,
                ["quantity"] = Num(i.Quantity),
                ["canceledQty"] = Num(i.CanceledQty),
                ["note"] = i.Note,
                ["pizza"] = i.Pizza?.DeepClone(),
                ["comboName"] = i.ComboName,
                ["prepMinutes"] = i.PrepMinutes,
                ["createdAt"] = Iso(i.CreatedAt),
                ["readyAt"] = Iso(i.ReadyAt),
                ["readyByName"] = i.ReadyByName,
                ["canceledAt"] = Iso(i.CanceledAt),
                ["status"] = i.Status,
            }).ToArray()),
        };
    }

    /// <summary>
    /// Without a settings row the board falls back to 75% warn, 30 recall minutes and 15 prep
    /// minutes.
    /// </summary>
    private JsonObject BoardSettings()
    {
        var s = _kitchen.SettingsRow;
        return new JsonObject
        {
            ["warnPct"] = s?.WarnPct ?? 75,
            ["recallMinutes"] = s?.RecallMinutes ?? 30,
            ["defaultPrepMinutes"] = s?.DefaultPrepMinutes ?? 15,
        };
    }

    // ══════ Flat reads ══════

    private JsonObject Board(IReadOnlyList<string>? sectors, long? since)
    {
        var k = _kitchen;
        var now = _now();
        var version = k.Version;
        // When the client already holds the current version, it gets an unchanged answer with no
        // orders.
        if (since is { } s && s == version) return BoardJson(false, true, Array.Empty<JsonObject>());
        // Items are grouped once by order id, so per-order checks below read from the lookup
        // instead of rescanning every item.
        var byOrder = k.Items.Values.ToLookup(i => i.OrderId, SC.Ordinal);
        // A `since` above the current version skips the delta and falls through to the full
        // snapshot.
        if (since is { } s2 && s2 < version)
        {
            // Taking one more than `KitchenBoardMax` detects overflow. If more orders changed than
            // the board can carry, the delta is dropped and a full snapshot is sent instead.
            var orders = k.Orders.Values.Where(o => o.ChangeVersion > s2)
                .OrderBy(o => o.CreatedAt).ThenBy(o => o.Id, SC.Ordinal).Take(KitchenBoardMax + 1).ToList();
            if (orders.Count <= KitchenBoardMax)
                return BoardJson(false, false, orders.Select(o => OrderJson(k, o, sectors, now, byOrder)));
        }
        // The full snapshot keeps orders still relevant within the last two days, plus any order
        // whose due time plus prep minutes is still ahead, capped at `KitchenBoardMax`
        // oldest-first.
        var cutoff = now.AddDays(-2);
        var fresh = k.Orders.Values
            .Where(o =>
            {
                // `byOrder` returns an empty sequence for an order without items, so this call
                // always gets a collection.
                if (KitchenTiming.RelevantToBoard(o.DoneAt, byOrder[o.Id].Select(i => i.ReadyAt), cutoff)) return true;
                return o.DueAt.AddMinutes(o.PrepMinutes) > now;
            })
            .OrderBy(o => o.CreatedAt).ThenBy(o => o.Id, SC.Ordinal).Take(KitchenBoardMax).ToList();
        return BoardJson(true, false, fresh.Select(o => OrderJson(k, o, sectors, now, byOrder)));
    }

    /// <summary>
    /// Lists orders whose items in the given sectors are all ready, with the last one ready inside
    /// the recall window, newest first.
    /// </summary>
    private JsonObject Recent(IReadOnlyList<string>? sectors, int limit)
    {
        var k = _kitchen;
        var now = _now();
        // With no settings row the recall window is 30 minutes, matching `BoardSettings`.
        var recall = k.SettingsRow?.RecallMinutes ?? 30;
        // Business dates are compared as ordinal strings, so the one-day lower bound holds only
        // while `SpDate` and `BusinessDate` share a form that sorts as text.
        var from = KitchenTiming.SpDate(now.AddDays(-1));
        var done = new List<(KOrderRow o, DateTimeOffset ready)>();
        foreach (var o in k.Orders.Values.Where(o => String.Compare(o.BusinessDate, from, StringComparison.Ordinal) >= 0))
        {
            var items = k.ItemsOf(o.Id).Where(i => sectors is null || sectors.Contains(i.SectorId)).ToList();
            // Orders with nothing in the requested sectors are skipped rather than counted as
            // done.
            if (items.Count == 0) continue;
            if (items.Any(i => i.ReadyAt is null)) continue;
            // The readiness time is the latest item's. With recall 30 and now at 12:00, an order
            // finished at 11:40 is listed and one finished at 11:20 is not.
            var ready = items.Max(i => i.ReadyAt)!.Value;
            if (ready > now.AddMinutes(-(double)recall)) done.Add((o, ready));
        }
        var top = done.OrderByDescending(x => x.ready).ThenBy(x => x.o.Id, SC.Ordinal).Take(limit);
        return new JsonObject { ["orders"] = new JsonArray(top.Select(x => (JsonNode)OrderJson(x.o, sectors)).ToArray()) };
    }

    /// <summary>
    /// Deleted sectors are left out. The rest sort by position, then by case-insensitive name, then
    /// by id, so the order stays stable for equal positions.
    /// </summary>
    private JsonArray SectorsJson() => new(_kitchen.Sectors.Values
        .Where(s => s.DeletedAt is null)
        .OrderBy(s => s.Position).ThenBy(s => s.Name.ToLowerInvariant(), SC.Ordinal).ThenBy(s => s.Id, SC.Ordinal)
        .Select(s => (JsonNode)new JsonObject
        {
            ["id"] = s.Id, ["name"] = s.Name, ["kind"] = s.Kind,
            ["position"] = s.Position, ["active"] = s.Active,
        }).ToArray());

    /// <summary>
    /// Extends the board settings with the default sector, the print switch (on when no row exists)
    /// and the migration time.
    /// </summary>
    private JsonObject SettingsJson()
    {
        var s = _kitchen.SettingsRow;
        var j = BoardSettings();
        j["defaultSectorId"] = s?.DefaultSectorId;
        j["printEnabled"] = s?.PrintEnabled ?? true;
        j["migratedAt"] = Iso(s?.MigratedAt);
        return j;
    }

    /// <summary>
    /// Returns the ids of live sectors linked to a printer. Removed links and links to missing or
    /// deleted sectors are dropped. Ordering is by position, then case-sensitive name, then id.
    /// </summary>
    private List<string> PrinterSectors(string printerId) =>
        _kitchen.SectorPrinters.Values
            .Where(sp => sp.PrinterId == printerId && !sp.Removed
                         && _kitchen.Sectors[sp.SectorId] is { DeletedAt: null })
            .Select(sp => _kitchen.Sectors[sp.SectorId]!)
            .OrderBy(s => s.Position).ThenBy(s => s.Name, SC.Ordinal).ThenBy(s => s.Id)
            .Select(s => s.Id).ToList();

    /// <summary>The hub's own reachability answer for one net printer by
    /// target. null = not a net target here / no answer yet.</summary>
    public Func<string, bool?>? NetPrinterReachable { get; set; }

    /// <summary>Reachability as the hub renders it. Only this device's
    /// net: targets have the hub's own answer; every other printer keeps
    /// the reporting device's verdict.</summary>
    private bool? PrinterReachable(KPrinterRow p)
    {
        // Only the hub's own `net:` printers consult the callback. A null answer keeps the stored
        // verdict.
        if (HubDeviceId != null && p.DeviceId == HubDeviceId
            && p.LocalKey.StartsWith("net:", StringComparison.Ordinal))
            // Without the callback, or without an answer, keep the device's verdict.
            return NetPrinterReachable?.Invoke(p.LocalKey) ?? p.Reachable;
        // Printers of other devices, and the hub's non-`net:` printers, show what their device
        // last reported.
        return p.Reachable;
    }

    /// <summary>Best-effort liveness: the hub's own answer for its net
    /// targets (above), else not reported unreachable AND the device
    /// reported recently.</summary>
    private bool PrinterOnline(KPrinterRow p, DateTimeOffset now)
    {
        // The hub's own answer for its own net targets; other printers
        // keep the not-stale rule.
        if (HubDeviceId != null && p.DeviceId == HubDeviceId
            && p.LocalKey.StartsWith("net:", StringComparison.Ordinal)
            && NetPrinterReachable?.Invoke(p.LocalKey) is { } answer)
            return answer;
        // A printer counts as online when it was seen within `PrinterStale` and was not reported
        // unreachable. An unknown (null) reachability still counts as online.
        return p.LastSeenAt is { } seen && now - seen < KitchenConst.PrinterStale && p.Reachable != false;
    }

    /// <summary>
    /// Lists every printer that is not removed. Printers whose device resolves to a host come
    /// first, then sort by host name, printer name and local key.
    /// </summary>
    private JsonArray PrintersJson()
    {
        var now = _now();
        // The roster is read once per call, so every row in the response uses the same host names.
        var r = _roster();
        return new JsonArray(_kitchen.Printers.Values
            .Where(p => !p.Removed)
            .Select(p => (p, host: r.Host(p.DeviceId)))
            .OrderBy(x => x.host != null ? 0 : 1).ThenBy(x => x.host ?? "", SC.Ordinal)
            .ThenBy(x => x.p.Name, SC.Ordinal).ThenBy(x => x.p.LocalKey, SC.Ordinal)
            .Select(x =>
            {
                var o = new JsonObject
                {
                    ["id"] = x.p.Id,
                    ["deviceId"] = x.p.DeviceId,
                    ["deviceName"] = x.host,
                    ["localKey"] = x.p.LocalKey,
                    ["name"] = x.p.Name,
                    ["customName"] = x.p.CustomName,
                    ["detectedName"] = x.p.DetectedName,
                    ["hostname"] = x.p.Hostname,
                    ["kind"] = x.p.Kind,
                    ["address"] = x.p.Address,
                    ["model"] = x.p.Model,
                    ["online"] = PrinterOnline(x.p, now),
                    ["reachable"] = PrinterReachable(x.p),
                    ["hub"] = HubDeviceId != null && x.p.DeviceId == HubDeviceId,
                    ["sectorIds"] = new JsonArray(PrinterSectors(x.p.Id).Select(s => (JsonNode)s).ToArray()),
                };
                // The client's record takes no null for these two: an unknown one is left out.
                if (x.p.PaperMm is { } mm) o["paperMm"] = mm;
                // `lastSeenAt` is present only after a device has reported the printer at least
                // once.
                if (x.p.LastSeenAt is { } seen) o["lastSeenAt"] = Iso(seen);
                return (JsonNode)o;
            }).ToArray());
    }

    // ══════ Device endpoints ══════

    /// <summary>"kitchen" for a device target under the kitchen device
    /// prefix, else null.</summary>
    public static string? DeviceModuleOf(string? target) =>
        Split(target ?? "").Path.StartsWith("/api/device/kitchen/", StringComparison.Ordinal) ? "kitchen" : null;

    /// <summary>
    /// True for the exact printers path and for any path under the print-jobs prefix, including
    /// `claim`.
    /// </summary>
    public static bool HandlesDevice(string? target)
    {
        var path = Split(target ?? "").Path;
        return path == "/api/device/printers" || path.StartsWith("/api/device/kitchen/print-jobs/", StringComparison.Ordinal);
    }

    public async Task<HubTablesResponse> HandleDeviceAsync(
        string deviceId, bool isHub, string method, string target, ReadOnlyMemory<byte> body,
        CancellationToken ct = default)
    {
        var path = Split(target ?? "").Path;
        // Counts the segments after the print-jobs prefix: `claim` gives 1 and `{id}/ack` gives 2.
        var labelCount = path.StartsWith("/api/device/kitchen/print-jobs/", StringComparison.Ordinal)
            ? path["/api/device/kitchen/print-jobs/".Length..].Split('/').Length
            : 0;
        KsPass? pass = null;
        // Only the printer report and the two-segment job routes are gated. `claim` and other
        // paths are dispatched without waiting.
        if (path == "/api/device/printers"
            || (path.StartsWith("/api/device/kitchen/print-jobs/", StringComparison.Ordinal) && labelCount == 2))
        {
            // GET on a gated route is answered as unauthorized before any gate is chosen.
            if (String.Equals(method, "GET", StringComparison.OrdinalIgnoreCase)) return Unauthorized();
            // Hub callers use the host pass and other devices the local pass. A missing pass fails
            // the request as unavailable.
            pass = (isHub ? _hostPass : _localPass) ?? throw Unavailable();
        }
        // The wait sits outside the `try`, so a canceled wait throws without releasing a slot it
        // never took.
        if (pass != null) await pass.Gate.WaitAsync(ct);
        try { return await DispatchAsync(target, method, deviceId, isHub, body, ct).ConfigureAwait(false); }
        finally { pass?.Gate.Release(); }
    }

    /// <summary>
    /// Routes device paths after dispatch. Any path other than printers, claim or a two-segment
    /// ack/fail ends in 404.
    /// </summary>
    private HubTablesResponse DeviceRoute(string deviceId, bool isHub, string path, ReadOnlyMemory<byte> body)
    {
        if (path == "/api/device/printers") return DevicePrinters(deviceId, body);
        if (path == "/api/device/kitchen/print-jobs/claim") return Claim(deviceId, isHub, body);
        var seg = path.StartsWith("/api/device/kitchen/print-jobs/", StringComparison.Ordinal)
            ? path["/api/device/kitchen/print-jobs/".Length..].Split('/')
            : Array.Empty<string>();
        if (seg.Length == 2 && seg[1] is "ack" or "fail")
        {
            // The job id must match the UUID pattern before the body is read.
            if (!UuidPattern().IsMatch(seg[0])) throw new HubTablesException(400, "invalid_query");
            if (body.Length > 1024) throw new HubTablesException(413, "fst_err_ctp_body_too_large");
            var input = Input.Parse(body);
            string? error = null;
            // `error` is optional, but when present it must be a string of at most 400 characters.
            if (input.Has("error"))
            {
                if (input.Element("error") is not { ValueKind: JsonValueKind.String } e
                    || e.GetString()!.Length > 400)
                    throw new HubTablesException(400, "invalid_body");
                error = e.GetString();
            }
            // Any strict-input failure, such as an unexpected field, is reported uniformly as
            // `invalid_body`.
            try { input.Strict(); } catch (HubTablesException) { throw new HubTablesException(400, "invalid_body"); }
            // An ack finishes the job with no error even if the body sent one.
            return Ok(new JsonObject { ["status"] = FinishJob(deviceId, isHub, seg[0], seg[1] == "ack", seg[1] == "ack" ? null : error) });
        }
        throw new HubTablesException(404, "not_found");
    }

    /// <summary>Device → hub printer report: refreshes the reporting device's
    /// known printers (last seen, names, hostname, reachability) and answers
    /// with that device's printers and the sectors.</summary>
    private HubTablesResponse DevicePrinters(string deviceId, ReadOnlyMemory<byte> body)
    {
        // The body may be at most 16 KiB and may list at most 40 printers.
        if (body.Length > 16 * 1024) throw new HubTablesException(413, "fst_err_ctp_body_too_large");
        var input = Input.Parse(body);
        if (input.Element("printers") is not { ValueKind: JsonValueKind.Array } printers
            || printers.GetArrayLength() > 40)
            throw new HubTablesException(400, "invalid_body", new JsonObject { ["field"] = "printers" });
        input.Strict();
        // Every entry is validated before any printer row changes, so one bad or duplicate
        // `localKey` rejects the whole report.
        var keys = new Dictionary<string, JsonElement>(SC.Ordinal);
        foreach (var x in printers.EnumerateArray())
        {
            if (x.ValueKind != JsonValueKind.Object
                || !x.TryGetProperty("localKey", out var k) || k.ValueKind != JsonValueKind.String
                || k.GetString() is not { Length: >= 1 and <= 120 } lk
                || !keys.TryAdd(lk, x))
                throw new HubTablesException(400, "invalid_body", new JsonObject { ["field"] = "printers" });
        }
        var now = _now();
        // Only this device's rows whose key was reported are refreshed, removed rows included.
        // Rows the report omits keep their previous values.
        foreach (var p in _kitchen.Printers.Values.Where(p => p.DeviceId == deviceId && keys.ContainsKey(p.LocalKey)))
        {
            var j = keys[p.LocalKey];
            p.LastSeenAt = now;
            if (SignalText(j, "name", 60) is { } dn)
            {
                if (p.DetectedName == null && p.CustomName == null && p.Name != dn)
                    p.DetectedName = p.Name;
                p.DetectedName = dn;
                // A custom name always wins over the detected one for the displayed name.
                p.Name = p.CustomName ?? dn;
            }
            // A present `hostname` key overwrites the stored hostname with whatever `SignalText`
            // returns, while an absent key leaves it unchanged.
            if (j.TryGetProperty("hostname", out _)) p.Hostname = SignalText(j, "hostname", 120);
            // Only the two concrete booleans are a reachability answer. null,
            // any other type, or an absent key clears it, so an earlier
            // verdict does not outlive this report.
            p.Reachable = j.TryGetProperty("online", out var o)
                && o.ValueKind is JsonValueKind.True or JsonValueKind.False ? o.GetBoolean() : null;
            // Each refreshed row is touched individually after its fields change.
            _kitchen.Touch(_kitchen.Printers, p);
        }
        // The answer lists the device's non-removed printers by name and then local key, with
        // their live sector links.
        var rows = _kitchen.Printers.Values.Where(p => p.DeviceId == deviceId && !p.Removed)
            .OrderBy(p => p.Name, SC.Ordinal).ThenBy(p => p.LocalKey, SC.Ordinal)
            .Select(p => (JsonNode)new JsonObject
            {
                ["id"] = p.Id, ["localKey"] = p.LocalKey, ["name"] = p.Name,
                ["customName"] = p.CustomName,
                ["sectorIds"] = new JsonArray(PrinterSectors(p.Id).Select(s => (JsonNode)s).ToArray()),
            }).ToArray();
        return Ok(new JsonObject
        {
            ["printEnabled"] = _kitchen.SettingsRow?.PrintEnabled ?? true,
            ["printers"] = new JsonArray(rows),
            ["sectors"] = SectorsJson(),
        });
    }
}
