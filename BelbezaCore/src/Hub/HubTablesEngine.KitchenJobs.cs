/*
 * Kitchen print-job handling and kitchen sync on the hub. Devices claim print jobs under a lease
 * and report the result. A later cloud confirmation is tracked through HubAck. Cloud sync payloads
 * are merged into the in-memory kitchen tables while ids with pending local writes are skipped,
 * and a full snapshot also prunes old closed orders. HTTP printer configuration (add a network
 * printer, set its sectors or name, remove it) runs through KitchenWriteAsync. Every change goes
 * through _kitchen.Touch, and the public entry points hold _gate around their work.
 */
namespace Belbeza.Core.Hub;

using System.Collections;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

public sealed partial class HubTablesEngine : IDisposable
{
    /// <summary>
    /// Reads a string field and collapses it with Input.Collapse. It returns null when the field is
    /// missing or not a string. It also returns null when the result is empty, longer than 120 or
    /// max characters, or holds control characters or angle brackets.
    /// </summary>
    static string? SignalText(JsonElement e, string field, int max)
    {
        if (!e.TryGetProperty(field, out var s) || s.ValueKind != JsonValueKind.String) return null;
        var x = Input.Collapse(s.GetString() ?? "");
        if (x.Length is < 1 or > 120 || x.Length > max || x.Any(c => char.IsControl(c) || c is '<' or '>')) return null;
        return x;
    }

    HubTablesResponse Claim(string deviceId, bool isHub, ReadOnlyMemory<byte> body)
    {
        // Bodies over 1024 bytes are refused with 413 before any parsing.
        if (body.Length > 1024) throw new HubTablesException(413, "fst_err_ctp_body_too_large");
        var input = Input.Parse(body);
        int? max, lease;
        string? forDevice;
        // Any validation error inside this block becomes a plain 400 invalid_body, so the caller
        // does not learn which field failed.
        try
        {
            max = input.Int("max", 1, 20, true);
            lease = input.Int("leaseSeconds", 10, 300, true);
            forDevice = input.Uuid("deviceId", true, false);
            input.Strict();
        }
        catch (HubTablesException) { throw new HubTablesException(400, "invalid_body"); }

        // Without a deviceId the caller claims for itself. Only a hub may claim jobs queued for
        // another device.
        forDevice ??= deviceId;
        if (forDevice != deviceId && !isHub) throw new HubTablesException(403, "not_hub");

        var now = _now();
        // Eligible jobs belong to the target device, are under 12 hours old, and are either
        // pending or claimed with an expired lease. They are taken oldest first, with ties broken
        // by id ordinal. At most max jobs are taken, or 10 when max is absent.
        var picked = _kitchen.Jobs.Values
            .Where(j => j.DeviceId == forDevice && j.CreatedAt > now.AddHours(-12) &&
                        (j.Status == "pending" || (j.Status == "claimed" && j.LeaseUntil < now)))
            .OrderBy(j => j.CreatedAt).ThenBy(j => j.Id, StringComparer.Ordinal)
            .Take(max ?? 10).ToList();
        foreach (var j in picked)
        {
            j.Status = "claimed";
            j.ClaimedAt = now;
            j.ClaimedBy = deviceId;
            // The default lease is 60 seconds. A job claimed at 12:00:00 becomes claimable again
            // after 12:01:00 if no result is reported. Attempts is capped at 100.
            j.LeaseUntil = now.AddSeconds(lease ?? 60);
            j.Attempts = Math.Min(j.Attempts + 1, 100);
            _kitchen.Touch(_kitchen.Jobs, j);
        }
        // localKey comes from the job's printer and is empty when that printer row is missing.
        return Ok(new JsonObject { ["jobs"] = new JsonArray(picked.Select(j => new JsonObject
        {
            ["id"] = j.Id, ["orderId"] = j.OrderId, ["sectorId"] = j.SectorId, ["printerId"] = j.PrinterId,
            ["deviceId"] = j.DeviceId, ["localKey"] = _kitchen.Printers[j.PrinterId]?.LocalKey ?? "",
            ["kind"] = j.Kind, ["copies"] = j.Copies, ["attempts"] = j.Attempts,
            ["leaseUntil"] = Iso(j.LeaseUntil), ["createdAt"] = Iso(j.CreatedAt),
            ["payload"] = j.Payload.DeepClone(),
        }).ToArray()) });
    }

    string FinishJob(string deviceId, bool isHub, string jobId, bool ok, string? error)
    {
        // A missing job and a job owned by another device both report 404 unless the caller is a
        // hub.
        var j = _kitchen.Jobs[jobId];
        if (j == null || (j.DeviceId != deviceId && !isHub)) throw new HubTablesException(404, "not_found");
        // Printed or canceled jobs are left untouched and their current status is returned, so a
        // repeated report has no effect.
        if (j.Status is not ("pending" or "claimed" or "failed")) return j.Status;
        if (ok)
        {
            j.Status = "printed"; j.PrintedAt = _now(); j.LeaseUntil = null; j.Error = null;
            // Cloud waits for the hub's confirmation of a job it did not print locally
            if (!j.HubLocal) j.HubAck = "pending";
        }
        else if (j.Status != "failed")
        {
            // A failure after fewer than five attempts returns the job to pending for another
            // claim. From the fifth attempt on it becomes failed. A failure reported for an
            // already failed job changes nothing.
            j.Status = j.Attempts >= 5 ? "failed" : "pending";
            j.LeaseUntil = null;
            // Control characters become spaces, and the text is trimmed and cut to 200 characters.
            // An empty result is stored as null.
            j.Error = new string((error ?? "").Select(c => char.IsControl(c) ? ' ' : c).ToArray()).Trim();
            if (j.Error.Length == 0) j.Error = null; else if (j.Error.Length > 200) j.Error = j.Error[..200];
        }
        else return j.Status;
        _kitchen.Touch(_kitchen.Jobs, j);
        return j.Status;
    }

    // Printed journal rows whose confirmation the hub still owes
    public IReadOnlyList<(string Id, DateTimeOffset At)> KitchenAcksDue()
    {
        // Rows are ordered by CreatedAt, so acks are listed oldest first.
        Enter();
        try { return _kitchen.Jobs.Values.Where(j => j.HubAck == "pending").OrderBy(j => j.CreatedAt).Select(j => (j.Id, j.CreatedAt)).ToList(); }
        finally { _gate.Release(); }
    }

    /// <summary>
    /// Marks the given jobs' hub confirmation as done. Unknown ids and rows not pending are
    /// skipped. The kitchen is committed only when something became dirty, and ReloadKitchen runs
    /// before any exception propagates.
    /// </summary>
    public void KitchenAcksDone(IEnumerable<string> ids)
    {
        Enter();
        try
        {
            foreach (var id in ids)
            {
                var j = _kitchen.Jobs[id];
                if (j is { HubAck: "pending" }) { j.HubAck = "done"; _kitchen.Touch(_kitchen.Jobs, j); }
            }
            if (_kitchen.Dirty.Count > 0)
                _db.CommitMany(new[] { new HubCommit("kitchen", _kitchen.TakeChanges(), _kitchen.Version, _kitchen.CloudVersion) }, _epoch());
        }
        catch { ReloadKitchen(); throw; }
        finally { _gate.Release(); }
    }

    /// <summary>
    /// Empties the in-memory kitchen and its database rows while holding the gate.
    /// </summary>
    public void ClearKitchen()
    {
        Enter();
        try { _kitchen.Clear(); _db.ClearTablesRows("kitchen"); }
        finally { _gate.Release(); }
    }

    // Kitchen changes from sync; returns whether any kitchen data came in.
    public bool ApplyKitchenChanges(string json)
    {
        // The JSON is parsed before the gate is taken, so malformed input throws without locking
        // anything.
        using var doc = JsonDocument.Parse(json);
        JsonElement root = doc.RootElement;
        if (root.ValueKind != JsonValueKind.Object ||
            !root.TryGetProperty("version", out var verEl) || !verEl.TryGetInt64(out var revision)) return false;
        // A resync request carries no data to merge, so nothing is applied.
        if (root.TryGetProperty("resync", out var resyncEl) && resyncEl.ValueKind == JsonValueKind.True) return false;
        var since = root.TryGetProperty("since", out var sinceEl) && sinceEl.TryGetInt64(out var s) ? s : 0;
        // An absent or zero since marks a full snapshot, which also removes local rows the cloud
        // no longer lists.
        bool full = since == 0;
        Enter();
        try
        {
            var k = _kitchen;
            // New data is stamped above both the local version and the cloud revision
            var version = Math.Max(k.Version, Math.Max(k.CloudVersion, revision)) + 1;
            // Ids with pending local changes are left as they are
            var held = _db.PendingAccounts();
            var any = false;
            var parser = new ReqParser(root);
            IEnumerable<JsonElement> ArrayOf(string name) => HubTablesEngine.ArrayOf(name, ref parser);
            // A configuration list from the cloud replaces its table: rows held by pending local
            // writes stay as they are, and a full snapshot drops the rows it no longer has.
            void MergeKitchen<T>(RowTable<T> table, string name, Func<string, bool>? isHeld, string? heldField) where T : class
            {
                // A missing or non-array list leaves the table unchanged, even for a full
                // snapshot.
                if (!root.TryGetProperty(name, out var list) || list.ValueKind != JsonValueKind.Array) return;
                // A row is held when heldField holds a string that isHeld accepts. Tables passed
                // without a predicate never hold rows.
                bool Held(JsonElement row) => isHeld != null && heldField != null
                    && row.TryGetProperty(heldField, out var f) && f.ValueKind == JsonValueKind.String && isHeld(f.GetString()!);
                var seen = new HashSet<string>(StringComparer.Ordinal);
                foreach (var row in list.EnumerateArray())
                {
                    if (row.ValueKind != JsonValueKind.Object) continue;
                    if (Held(row)) continue;
                    var id = table.LoadElement(row);
                    seen.Add(id); k.Dirty.Add((table.Name, id)); any = true;
                }
                if (!full) return;
                foreach (var id in table.Rows.Keys.Where(id => !seen.Contains(id)).ToList())
                {
                    // The local row's JSON is checked with the same held test, so a row with
                    // pending local writes survives a full snapshot.
                    using var mine = JsonDocument.Parse(table.Json(id)!);
                    if (Held(mine.RootElement)) continue;
                    k.Remove(table, id); any = true;
                }
            }
            if (root.TryGetProperty("settings", out var setEl) && setEl.ValueKind == JsonValueKind.Object)
            {
                // Settings is a single row with id "1". A full snapshot without settings deletes
                // that row.
                k.Settings.LoadElement(setEl); k.Dirty.Add((k.Settings.Name, "1"));
                any = true;
            }
            else if (full && k.Settings.Rows.ContainsKey("1")) { k.Remove(k.Settings, "1"); any = true; }
            MergeKitchen(k.Sectors, "sectors", null, null);
            MergeKitchen(k.ProductSettings, "productSettings", null, null);
            MergeKitchen(k.ProductSectors, "productSectors", null, null);
            MergeKitchen(k.CategorySectors, "categorySectors", null, null);
            // Printers are held by their own id, and sector links by their printer_id, so links of
            // a held printer are kept as well.
            MergeKitchen(k.Printers, "printers", held.Contains, "id");
            MergeKitchen(k.SectorPrinters, "sectorPrinters", pid => held.Contains(pid), "printer_id");
            var touched = new HashSet<string>(StringComparer.Ordinal);
            foreach (var row in ArrayOf("orders"))
            {
                var o = JsonSerializer.Deserialize<KOrderRow>(row, HubKitchenJson.Default.KOrderRow);
                // Orders are held by their own id, and items by their OrderId. The ids of orders
                // whose rows arrive are collected in touched.
                if (o == null || held.Contains(o.Id)) continue;
                o.ChangeVersion = version;
                k.Touch(k.Orders, o); touched.Add(o.Id); any = true;
            }
            foreach (var row in ArrayOf("items"))
            {
                var i = JsonSerializer.Deserialize<KItemRow>(row, HubKitchenJson.Default.KItemRow);
                if (i == null || held.Contains(i.OrderId)) continue;
                i.ChangeVersion = version;
                k.Touch(k.Items, i); touched.Add(i.OrderId); any = true;
            }
            // An existing job only follows a cloud cancel, or a cloud print of a job not printed
            // locally, and never once it is final or its order is held
            foreach (var row in ArrayOf("printJobs"))
            {
                var fromCloud = JsonSerializer.Deserialize<KJobRow>(row, HubKitchenJson.Default.KJobRow);
                if (fromCloud == null) continue;
                var mine = k.Jobs[fromCloud.Id];
                if (mine is not null)
                {
                    // An existing job that is final, or whose order is held, keeps its local
                    // state.
                    if (mine.Final) continue;
                    if (held.Contains(fromCloud.OrderId)) continue;
                    if (fromCloud.Status is not ("canceled" or "printed")) continue;
                    // A cloud print is ignored for a job the hub printed locally. Only canceled or
                    // printed are copied over, and any lease is cleared.
                    if (fromCloud.Status == "printed" && mine.HubLocal) continue;
                    mine.Status = fromCloud.Status; mine.PrintedAt = fromCloud.PrintedAt; mine.LeaseUntil = null;
                    mine.ChangeVersion = version;
                    k.Touch(k.Jobs, mine); any = true;
                    continue;
                }
                // Jobs not known locally are stored as the cloud sent them.
                fromCloud.ChangeVersion = version;
                k.Touch(k.Jobs, fromCloud); any = true;
            }
            // Stamp the orders whose children moved, once they are all in place
            foreach (var orderId in touched)
            {
                // A parent order already stamped in this call is not touched again, and orders
                // missing locally are skipped.
                var parent = k.Orders[orderId];
                if (parent is not null && parent.ChangeVersion != version)
                {
                    parent.ChangeVersion = version;
                    k.Touch(k.Orders, parent);
                }
            }
            if (full) any |= PruneKitchen(held);
            // CloudVersion always follows the revision, but Version advances only when data
            // changed. A commit is issued either way.
            k.CloudVersion = Math.Max(k.CloudVersion, revision);
            k.Loaded = true;
            if (any) k.Version = Math.Max(k.Version, version);
            _db.CommitMany(new[] { new HubCommit("kitchen", k.TakeChanges(), k.Version, k.CloudVersion) }, _epoch());
            return any;
        }
        catch { ReloadKitchen(); throw; }
        finally { _gate.Release(); }
    }

    // Closed orders beyond the keep window leave the hub's database together with their items
    // and jobs; old events go as well.
    bool PruneKitchen(IReadOnlySet<string> held)
    {
        // Removal needs a closing time before now minus KitchenKeep, a status of ready, delivered
        // or canceled, no pending local write, and a nonzero ChangeVersion.
        var k = _kitchen;
        var cutoff = _now() - KitchenKeep;
        var any = false;
        foreach (var o in k.Orders.Values
            .Where(o => o.ClosedAt is { } at && at < cutoff
                     && o.Status is "ready" or "delivered" or "canceled"
                     && !held.Contains(o.Id)
                     && o.ChangeVersion != 0)
            .ToList())
        {
            // Items and jobs of an order are removed before the order itself. Each sequence is
            // listed first, so removal does not alter the rows being walked.
            foreach (var id in k.Items.Values.Where(i => i.OrderId == o.Id).Select(i => i.Id).ToList())
                k.Remove(k.Items, id);
            foreach (var id in k.Jobs.Values.Where(j => j.OrderId == o.Id).Select(j => j.Id).ToList())
                k.Remove(k.Jobs, id);
            k.Remove(k.Orders, o.Id); any = true;
        }
        // Events older than the cutoff are removed too, but only removed orders set the returned
        // flag.
        foreach (var id in k.Events.Values.Where(e => e.CreatedAt < cutoff).Select(e => e.Id).ToList())
            k.Remove(k.Events, id);
        return any;
    }

    // localKey of a network printer: a MAC address or an IPv4 address with port
    [GeneratedRegex(@"^net:(mac:[0-9a-f]{2}(-[0-9a-f]{2}){5}|\d{1,3}(\.\d{1,3}){3}:\d{1,5})$", RegexOptions.CultureInvariant)]
    private static partial Regex NetKeyPattern();

    /// <summary>
    /// Names may hold no angle brackets, no characters below 0x20 and no DEL. An empty string also
    /// matches, so callers check length separately.
    /// </summary>
    [GeneratedRegex(@"^[^<>\x00-\x1F\x7F]*$", RegexOptions.CultureInvariant)]
    internal static partial Regex SafeName();

    // Whether kitchen printing is live; offline when the gate does not open in time.
    public bool KitchenPrintingLiveNow()
    {
        // When the gate is not free within GateTimeout the answer is false. It is also false while
        // the kitchen has not been loaded.
        if (!_gate.Wait(GateTimeout)) return false;
        try { return _kitchen.Loaded && _kitchen.PrintingLive(); }
        finally { _gate.Release(); }
    }

    // Printer configuration on this hub: add a network printer, set its sectors or name, remove it.
    async Task<HubTablesResponse?> DispatchPrinterConfigAsync(HubActor actor, Route r, CancellationToken ct)
    {
        if (r.Is("POST", "printers", "network"))
        {
            var input = Input.Parse(Body(r, 4096));
            string key, name;
            if (input.Element("localKey") is not { ValueKind: JsonValueKind.String } keyEl
                || keyEl.GetString() is not { Length: <= 120 } k || !NetKeyPattern().IsMatch(k))
                throw Input.Invalid("localKey", "invalid_body");
            key = k;
            if (input.Element("name") is not { ValueKind: JsonValueKind.String } nameEl
                || nameEl.GetString() is not { Length: <= 120 } n)
                throw Input.Invalid("name", "invalid_body");
            // The name is collapsed before its 1 to 60 length and SafeName checks, so the limits
            // apply to the stored form.
            name = Input.Collapse(n);
            if (name.Length is < 1 or > 60 || !SafeName().IsMatch(name))
                throw Input.Invalid("name", "invalid_body");
            var address = NetText(input, "address", 120, required: true)!;
            var model = NetText(input, "model", 60, required: false);
            // paperMm defaults to 80 and must be exactly 58 or 80.
            var paper = input.Has("paperMm") ? input.Int("paperMm", 58, 80, false) : 80;
            if (paper is not (58 or 80)) throw Input.Invalid("paperMm", "invalid_body");
            input.Strict();
            return await KitchenWriteAsync(actor, r, 3, ctx => NetworkPrinterWrite(ctx, key, name, address, model, paper!.Value), ct).ConfigureAwait(false);
        }

        if (r.Is("PUT", "printers", "*", "sectors"))
        {
            var id = Param(r.Parts[1], "id");
            var input = Input.Parse(Body(r, 4096));
            // Full replacement of the printer's sectors
            IReadOnlyList<string>? sectors = null;
            // An empty sectorIds list is allowed and unlinks the printer from every sector.
            // Duplicate ids are rejected.
            if (input.Has("sectorIds"))
            {
                sectors = input.UuidList("sectorIds", 0, 30);
                if (sectors.Distinct(StringComparer.Ordinal).Count() != sectors.Count)
                    throw Input.Invalid("sectorIds", "invalid_body");
            }
            var copies = input.Int("copies", 1, 5, true);
            var hasName = input.Has("name");
            string? name = null;
            // An explicit null name is accepted and clears the custom name.
            if (hasName && input.Element("name") is { ValueKind: not JsonValueKind.Null } nameEl)
            {
                if (nameEl.ValueKind != JsonValueKind.String || nameEl.GetString() is not { Length: <= 120 } n)
                    throw Input.Invalid("name", "invalid_body");
                name = Input.Collapse(n);
                if (name.Length is < 1 or > 60 || !SafeName().IsMatch(name))
                    throw Input.Invalid("name", "invalid_body");
            }
            input.Strict();
            // A body that changes neither sectors nor name is rejected, as is copies sent without
            // sectorIds.
            if (sectors is null && !hasName)
                throw Input.Invalid("", "invalid_body");   // nothing to change
            // copies only goes with a sector change
            if (copies is not null && sectors is null)
                throw Input.Invalid("copies", "invalid_body");
            return await KitchenWriteAsync(actor, r, 3, ctx =>
            {
                // The rename runs before the sector write inside the same write, so either
                // response already shows the new name.
                if (hasName) PrinterNameWrite(ctx, id, name);   // null clears the custom name
                return sectors is null ? Ok(PrintersJson()) : PrinterSectorsWrite(ctx, id, sectors, copies ?? 1);
            }, ct).ConfigureAwait(false);
        }

        if (r.Is("DELETE", "printers", "*"))
        {
            var id = Param(r.Parts[1], "id");
            return await KitchenWriteAsync(actor, r, 3, ctx => PrinterRemoveWrite(ctx, id), ct).ConfigureAwait(false);
        }
        // Null means the route matched none of the printer requests.
        return null;
    }

    // Optional text field: trimmed, printable, at most max characters; null when absent or null.
    static string? NetText(Input input, string field, int max, bool required)
    {
        // A required field that is absent is rejected. An optional absent field, or any explicit
        // null, yields null. Trimmed text must be 1 to min(120, max) characters and free of
        // control characters.
        if (!input.Has(field)) return required ? throw Input.Invalid(field, "invalid_body") : null;
        var e = input.Element(field);
        if (e is null or { ValueKind: JsonValueKind.Null }) return null;
        if (e.Value.ValueKind != JsonValueKind.String) throw Input.Invalid(field, "invalid_body");
        var t = e.Value.GetString()!.Trim();
        if (t.Length is < 1 or > 120 || t.Length > max || t.Any(char.IsControl))
            throw Input.Invalid(field, "invalid_body");
        return t;
    }

    // Configuration rows take the write's kitchen stamp
    void KTouchConfig(Ctx ctx, KPrinterRow p) { p.ChangeVersion = ctx.KitchenStamp; _kitchen.Touch(_kitchen.Printers, p); }
    /// <summary>
    /// Sets ChangeVersion to the write's kitchen stamp and then touches the row, so both overloads
    /// mark configuration rows the same way.
    /// </summary>
    void KTouchConfig(Ctx ctx, KSectorPrinterRow sp) { sp.ChangeVersion = ctx.KitchenStamp; _kitchen.Touch(_kitchen.SectorPrinters, sp); }

    HubTablesResponse NetworkPrinterWrite(Ctx ctx, string key, string name, string address, string? model, int paper)
    {
        // Without a known hub device id the write fails with 409 before anything changes.
        var hub = HubDeviceId ?? throw new HubTablesException(409, "no_hub");
        var k = _kitchen;
        // localKey matching is exact
        var p = k.Printers.Values.FirstOrDefault(x => x.DeviceId == hub && x.LocalKey == key);
        if (p is null)
        {
            // A new printer's id is derived from the hub id and the key. If that id already
            // belongs to a row found by neither device nor key, the write stops with 409.
            var id = Kitchen.KitchenIds.Printer(hub, key);
            // An id already taken by another printer is a conflict
            if (k.Printers[id] is not null) throw new HubTablesException(409, "id_conflict");
            p = new KPrinterRow { Id = id, DeviceId = hub, LocalKey = key, LastSeenAt = ctx.Now };
        }
        // Re-adding a printer updates its detected name but keeps any custom name, and clears
        // Removed so a retired printer returns.
        p.DetectedName = name;   // a custom name stays the printer's name
        p.Name = p.CustomName ?? name;
        p.Kind = "network"; p.Address = address; p.Model = model; p.PaperMm = paper; p.Removed = false;
        KTouchConfig(ctx, p);
        // One printer per address on this hub: the other entries are retired and their sectors move over
        foreach (var other in k.Printers.Values.Where(x => x.DeviceId == hub && x.LocalKey != key && x.Kind == "network" && x.Address == address && x.Removed == false).ToList())
        {
            // Sector links are keyed "sectorId|printerId". Each live link of the retired printer
            // is copied to the new one with the same copies. A removed twin is revived, keeping
            // its own copies, and the old link is then removed.
            foreach (var sp in k.SectorPrinters.Values.Where(sp => sp.PrinterId == other.Id && !sp.Removed).ToList())
            {
                var twin = k.SectorPrinters[sp.SectorId + "|" + p.Id];
                if (twin is null) KTouchConfig(ctx, new KSectorPrinterRow { SectorId = sp.SectorId, PrinterId = p.Id, Copies = sp.Copies });
                else if (twin.Removed) { twin.Removed = false; KTouchConfig(ctx, twin); }
                sp.Removed = true; KTouchConfig(ctx, sp);
            }
            other.Removed = true; KTouchConfig(ctx, other);
            // Retired printers and the written printer all go into ctx.Accounts.
            ctx.Accounts.Add(other.Id);
        }
        ctx.Accounts.Add(p.Id);
        return Ok(PrintersJson());
    }

    void PrinterNameWrite(Ctx ctx, string printerId, string? name)
    {
        var p = _kitchen.Printers[printerId];
        if (p is null or { Removed: true }) throw new HubTablesException(404, "not_found");
        // The first rename saves the current name as DetectedName. Renaming "Printer A" to "Grill"
        // and later clearing the name gives back "Printer A".
        p.DetectedName ??= p.Name;   // keep the original name before renaming
        p.CustomName = name;
        p.Name = name ?? p.DetectedName;
        p.NameAt = ctx.Now;
        KTouchConfig(ctx, p);
        ctx.Accounts.Add(printerId);
    }

    HubTablesResponse PrinterSectorsWrite(Ctx ctx, string printerId, IReadOnlyList<string> sectors, int copies)
    {
        var k = _kitchen;
        // All sectors are checked before anything changes, so an unknown or removed sector aborts
        // the write with no partial update.
        if (sectors.Any(s => k.Sectors[s] is null or { Removed: true })) throw new HubTablesException(400, "sector_not_found");
        var p = k.Printers[printerId];
        if (p is null or { Removed: true }) throw new HubTablesException(404, "not_found");
        // Every live link is removed first, then each requested sector is created or revived with
        // the given copies. The result is exactly the requested set.
        foreach (var sp in k.SectorPrinters.Values.Where(sp => sp.PrinterId == printerId && !sp.Removed).ToList())
        { sp.Removed = true; KTouchConfig(ctx, sp); }
        foreach (var s in sectors)
        {
            var sp = k.SectorPrinters[s + "|" + printerId];
            if (sp is null) KTouchConfig(ctx, new KSectorPrinterRow { SectorId = s, PrinterId = printerId, Copies = copies });
            else if (sp.Removed || sp.Copies != copies)
            { sp.Removed = false; sp.Copies = copies; KTouchConfig(ctx, sp); }
        }
        ctx.Accounts.Add(printerId);
        return Ok(PrintersJson());
    }

    HubTablesResponse PrinterRemoveWrite(Ctx ctx, string printerId)
    {
        var k = _kitchen;
        var p = k.Printers[printerId] ?? throw new HubTablesException(404, "not_found");
        // Removing an already removed printer changes no rows but still returns the printer list,
        // so a repeated delete succeeds.
        if (!p.Removed)
        {
            p.Removed = true; KTouchConfig(ctx, p);
            foreach (var sp in k.SectorPrinters.Values.Where(sp => sp.PrinterId == printerId && !sp.Removed).ToList())
            { sp.Removed = true; KTouchConfig(ctx, sp); }
        }
        ctx.Accounts.Add(printerId);
        return Ok(PrintersJson());
    }
}
