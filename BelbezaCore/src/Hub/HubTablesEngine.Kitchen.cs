/*
 * Serves the hub's kitchen routes and builds the kitchen print queue. KitchenServes decides from
 * the method and the path segments which routes the hub answers. DispatchKitchenAsync parses the
 * query and the body, then sends reads through KitchenReadAsync and writes through
 * KitchenWriteAsync. KitchenWriteAsync runs each write inside CommitAsync behind a loaded, module
 * and level check. Order and item actions go through KitchenMark, and each records an event whose
 * id must be new. Cancels on table or tab items reduce the kitchen copies and feed Enqueue, which
 * makes one job per sector and linked printer and collects the jobs on the context until the
 * commit.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Belbeza.Core.Kitchen;

namespace Belbeza.Core.Hub;

/// <summary>
/// The kitchen routes of the hub (<c>/api/app/kitchen/*</c>): board, recent, order actions,
/// reprint, sectors, settings and printers; and the print queue the launches and cancels feed.
/// </summary>
public sealed partial class HubTablesEngine
{
    /// <summary>Whether the hub answers this kitchen route itself; the rest stays with the cloud.</summary>
    public static bool KitchenServes(string method, string path)
    {
        // A null path is treated as empty; only the path part is matched, not the query.
        var rest = Split(path ?? "").Path;
        if (!rest.StartsWith(Prefix + "kitchen/", StringComparison.Ordinal)) return false;
        // For a path ending in kitchen/orders/X/items/Y/ready this gives [orders, X, items, Y,
        // ready], which matches the second POST pattern.
        var p = rest[(Prefix.Length + "kitchen/".Length)..].Split('/');
        // The method is compared case-insensitively. The list patterns need exact segment counts,
        // so orders/X/ splits into three segments and is not served.
        return method.ToUpperInvariant() switch
        {
            "GET" => p is ["board"] or ["recent"] or ["sectors"] or ["settings"] or ["printers"] or ["orders", _],
            "POST" => p is ["orders", _, "done" or "reopen" or "reprint"] or ["orders", _, "items", _, "ready" or "undo"]
                or ["printers", "network"],
            "PUT" => p is ["printers", _, "sectors"],
            "DELETE" => p is ["printers", _],
            _ => false,
        };
    }

    private async Task<HubTablesResponse> DispatchKitchenAsync(HubActor actor, Route r, CancellationToken ct)
    {
        // The route is checked again so that a direct call with an unserved route answers 404.
        if (!KitchenServes(r.Method, r.Path)) throw new HubTablesException(404, "not_found");
        var query = QueryPairs(r.Query).ToList();
        // The last sectors parameter wins. Empty entries and spaces are dropped, so "a,,b " gives
        // [a, b]; an absent or empty value gives null, which means no sector filter.
        IReadOnlyList<string>? sectors = query.LastOrDefault(q => q.Name == "sectors").Value is { Length: > 0 } s
            ? s.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) : null;
        if (r.Is("GET", "board"))
        {
            // since must be plain digits, because NumberStyles.None refuses signs and spaces;
            // anything else throws invalid_query, and an absent value passes null.
            long? since = query.LastOrDefault(q => q.Name == "since").Value is { Length: > 0 } v
                ? long.TryParse(v, NumberStyles.None, CultureInfo.InvariantCulture, out var n) ? n : throw Input.Invalid("since", "invalid_query")
                : null;
            return await KitchenReadAsync(actor, false, () => Ok(Board(sectors, since)), ct).ConfigureAwait(false);
        }
        if (r.Is("GET", "recent"))
        {
            // limit defaults to 20 and must be between 1 and 100; "0", "101" or "-5" throw
            // invalid_query.
            var limit = query.LastOrDefault(q => q.Name == "limit").Value is { Length: > 0 } v
                ? int.TryParse(v, NumberStyles.None, CultureInfo.InvariantCulture, out var n) && n is >= 1 and <= 100 ? n : throw Input.Invalid("limit", "invalid_query")
                : 20;
            return await KitchenReadAsync(actor, false, () => Ok(Recent(sectors, limit)), ct).ConfigureAwait(false);
        }
        if (r.Is("GET", "sectors")) return await KitchenReadAsync(actor, true, () => Ok(SectorsJson()), ct).ConfigureAwait(false);
        if (r.Is("GET", "settings")) return await KitchenReadAsync(actor, true, () => Ok(SettingsJson()), ct).ConfigureAwait(false);
        if (r.Is("GET", "printers")) return await KitchenReadAsync(actor, true, () => Ok(PrintersJson()), ct).ConfigureAwait(false);
        if (r.Is("GET", "orders", "*"))
        {
            // The id must match the UUID pattern before the lookup; an unknown id answers 404
            // inside the read.
            var id = Param(r.Parts[1], "id");
            return await KitchenReadAsync(actor, false,
                () => Ok(OrderJson(_kitchen.Orders[id] ?? throw new HubTablesException(404, "not_found"), sectors)), ct).ConfigureAwait(false);
        }
        // The printer configuration routes end here. A null result leaves only order actions, so
        // Parts[1] below is the order id.
        if (await DispatchPrinterConfigAsync(actor, r, ct).ConfigureAwait(false) is { } config) return config;

        var orderId = Param(r.Parts[1], "id");
        // The body is capped at 4096 bytes and answers 413 beyond that.
        var input = Input.Parse(Body(r, 4096));
        // sectorIds limits the reprint and the done/reopen actions to those sectors; without it,
        // the value is null and every sector counts.
        IReadOnlyList<string>? only = input.Has("sectorIds") ? input.UuidList("sectorIds", 0, 30) : null;
        // A client-sent eventId lets a repeat be caught, because AddKitchenEvent refuses a known
        // id with 409; without one, a new time-ordered id is made from the current time.
        var eventId = input.Uuid("eventId", optional: true) ?? Uuid7.New(_now());
        input.Strict();
        if (r.Is("POST", "orders", "*", "reprint"))
            return await KitchenWriteAsync(actor, r, 2, ctx =>
            {
                // The chosen eventId is written into the logged body, so the stored operation
                // carries the same id.
                ctx.Body["eventId"] = eventId;
                return KitchenReprint(ctx, orderId, only, eventId);
            }, ct).ConfigureAwait(false);
        if (r.Is("POST", "orders", "*", "done") || r.Is("POST", "orders", "*", "reopen"))
        {
            // Parts[2] is either done or reopen here: done marks the picked items ready, and
            // reopen clears them.
            var done = r.Parts[2] == "done";
            return await KitchenWriteAsync(actor, r, 2,
                ctx => KitchenMark(ctx, orderId, i => only is null || only.Contains(i.SectorId), done, done ? "done" : "reopen", eventId), ct).ConfigureAwait(false);
        }
        // Only the item routes remain: Parts[3] is the item id and Parts[4] is ready or undo.
        var itemId = Param(r.Parts[3], "itemId");
        var ready = r.Parts[4] == "ready";
        // Item actions ignore sectorIds, because the item id alone picks the row.
        return await KitchenWriteAsync(actor, r, 2,
            ctx => KitchenMark(ctx, orderId, i => i.Id == itemId, ready, ready ? "ready" : "undo", eventId), ct).ConfigureAwait(false);
    }

    /// <summary>Marks the chosen items of an order ready (or not ready again) and answers with the order.</summary>
    private HubTablesResponse KitchenMark(Ctx ctx, string orderId, Func<KItemRow, bool> pick, bool ready, string kind, string eventId)
    {
        // The order must exist and the pick must match at least one of its items, or the answer is
        // 404.
        var order = _kitchen.Orders[orderId] ?? throw new HubTablesException(404, "not_found");
        var items = _kitchen.ItemsOf(orderId).Where(pick).ToList();
        if (items.Count == 0) throw new HubTablesException(404, "not_found");
        // Only items whose state differs are changed. Marking ready skips items that are already
        // ready, so their first ReadyAt and ReadyBy stay.
        foreach (var i in items.Where(i => (i.ReadyAt is null) == ready))
        {
            i.ReadyAt = ready ? ctx.Now : null;
            i.ReadyBy = ready ? ctx.Me : null;
            i.ReadyByName = ready ? HubActor.ActorName(ctx.Member) : null;
            KTouch(ctx, i);
        }
        // The order is refreshed and the event recorded even when no item changed, so a repeated
        // mark still adds its own event.
        RefreshKitchenOrder(ctx, order);
        AddKitchenEvent(ctx, eventId, orderId, kind);
        ctx.Body["eventId"] = eventId;
        // The order is answered without a sector filter.
        return Ok(OrderJson(order, null));
    }

    /// <summary>Kitchen writes: the kitchen loaded, the company's kitchen module and the actor's level.</summary>
    private Task<HubTablesResponse> KitchenWriteAsync(HubActor actor, Route r, int level,
        Func<Ctx, HubTablesResponse> write, CancellationToken ct) =>
        CommitAsync(actor, _tables, r, () =>
        {
            // This runs as CommitAsync's check, under the gate and before the body is parsed. A
            // kitchen that is not loaded gives 503. A company without the "kitchen" module
            // (compared case-sensitively), or an actor below the level, gives 403; for example,
            // level 2 against actor.Level("kitchen") = 1 is refused.
            if (!_kitchen.Loaded) throw new HubTablesException(503, "hub_not_ready");
            if (_roster() is not { } roster || !roster.Company.Modules.Contains("kitchen", StringComparer.Ordinal)
                || actor.Level("kitchen") < level)
                throw new HubTablesException(403, "forbidden");
        }, write, "kitchen", true, ct);

    private void AddKitchenEvent(Ctx ctx, string eventId, string orderId, string kind)
    {
        // A repeated eventId fails with 409, and CommitAsync then reloads every store from disk,
        // so the whole write is undone.
        if (_kitchen.Events[eventId] is not null) throw new HubTablesException(409, "id_conflict");
        _kitchen.Touch(_kitchen.Events, new KEventRow { Id = eventId, OrderId = orderId, Kind = kind, CreatedAt = ctx.Now });
    }

    private JsonObject BoardJson(bool full, bool unchanged, IEnumerable<JsonObject> orders) => new()
    {
        ["version"] = _kitchen.Version,
        ["serverTime"] = Iso(_now()),
        ["full"] = full,
        ["notModified"] = unchanged,
        ["settings"] = BoardSettings(),
        ["orders"] = new JsonArray(orders.Select(o => (JsonNode)o).ToArray()),
        ["printerAlerts"] = PrinterAlerts(_now()),
    };

    /// <summary>
    /// The order's items are taken from a lookup the caller built once and sorted by Line, so there
    /// is no search per order.
    /// </summary>
    private JsonObject OrderJson(KitchenState k, KOrderRow o, IReadOnlyList<string>? sectors, DateTimeOffset now,
        ILookup<string, KItemRow> byOrder) => OrderJson(o, sectors, byOrder[o.Id].OrderBy(i => i.Line));

    /// <summary>A cancel on a table or tab item takes the same quantity off each of its kitchen
    /// copies and prints a cancel ticket where the item went.</summary>
    internal void KitchenFromCancel(Ctx ctx, ItemRow item, ItemEventRow e)
    {
        // Nothing happens while the kitchen is off.
        if (!KitchenOn) return;
        // A kitchen copy links to either a table item or a tab item; copies that are fully
        // canceled are skipped.
        var hit = _kitchen.Items.Values
            .Where(i => (i.TableItemId ?? i.TabItemId) == item.Id && !i.FullyCanceled)
            .ToList();
        foreach (var byOrder in hit.GroupBy(i => i.OrderId, StringComparer.Ordinal))
        {
            var order = _kitchen.Orders[byOrder.Key];
            if (order is null) continue;
            var printed = new List<(KItemRow, JsonObject)>();
            foreach (var i in byOrder)
            {
                // Each copy loses at most what it still has open: a cancel of 3 on a copy of 5
                // with 4 already canceled takes 1.
                var qty = Math.Min(e.Quantity, i.Quantity - i.CanceledQty);
                i.CanceledQty += qty;
                i.CanceledAt = ctx.Now;
                KTouch(ctx, i);
                // The ticket line shows the full quantity, with the canceled amount and the reason
                // beside it.
                var payload = OrderItemPayload(i, i.Quantity);
                payload["canceledQty"] = qty;
                payload["reason"] = e.Reason;
                printed.Add((i, payload));
            }
            RefreshKitchenOrder(ctx, order);
            // The cancel event id is the job tag, so repeating it for the same order gives the
            // same job ids, which Enqueue skips.
            Enqueue(ctx, order, "cancel", e.Id, printed);
        }
    }

    /// <summary>One print job per sector of the items and printer linked to that sector, with the
    /// ticket as its payload; a job that already exists (a replay) is not made again. Answers how
    /// many jobs were queued.</summary>
    private int Enqueue(Ctx ctx, KOrderRow order, string kind, string tag, List<(KItemRow Item, JsonObject Payload)> items)
    {
        var k = _kitchen;
        var jobs = 0;
        // Printing switched off in the settings queues nothing; a missing settings row counts as
        // on.
        if (k.SettingsRow is { PrintEnabled: false }) return jobs;
        foreach (var bySector in items.GroupBy(x => x.Item.SectorId, StringComparer.Ordinal))
        {
            // Items of an unknown sector get no ticket.
            if (k.Sectors[bySector.Key] is not { } sector) continue;
            var lines = bySector.Select(x => TicketItem(x.Payload)).ToList();
            // Links are visited in printer id order, so jobs are queued in a stable order.
            foreach (var link in k.SectorPrinters.Values.Where(sp => sp.SectorId == sector.Id && !sp.Removed)
                         .OrderBy(sp => sp.PrinterId, StringComparer.Ordinal))
            {
                // Missing or removed printers are skipped.
                if (k.Printers[link.PrinterId] is not { Removed: false } printer) continue;
                // The job id is derived from the order, kind, tag, sector and printer, so one
                // event never queues twice on the same printer.
                var id = KitchenIds.Job(order.Id, kind, tag, sector.Id, printer.Id);
                if (k.Jobs[id] is not null) continue;
                // The paper width falls back to the default 80 mm model when the printer has none
                // set.
                var ticket = new KitchenTicketPayload(kind, order.Id, order.Number, order.Source, order.Label,
                    order.AccountNumber, order.WaiterName, order.CreatedAt, order.DueAt, order.PrepMinutes,
                    new KitchenTicketSector(sector.Id, sector.Name, sector.Kind),
                    new KitchenTicketPrinter(printer.Id, printer.Name, printer.PaperMm ?? Printing.PrinterModel.Default80.PaperMm), lines);
                var job = new KJobRow
                {
                    Id = id, OrderId = order.Id, SectorId = sector.Id, PrinterId = printer.Id, DeviceId = printer.DeviceId,
                    Kind = kind, Copies = link.Copies, CreatedAt = ctx.Now, HubLocal = true,
                    Payload = JsonSerializer.SerializeToNode(ticket, KitchenJson.Default.KitchenTicketPayload)!.AsObject(),
                };
                KTouch(ctx, job);
                // Jobs are gathered on the context; CommitAsync raises KitchenJobsQueued with them
                // only after the commit and after the gate is released.
                ctx.KitchenJobs.Add(job);
                jobs++;
            }
        }
        return jobs;
    }

    /// <summary>A ticket line from the item image the order keeps (<see cref="OrderItemPayload"/>).</summary>
    private static KitchenTicketItem TicketItem(JsonObject p) => new(
        StringOf(p, "id") ?? "", p["quantity"]!.GetValue<decimal>(), StringOf(p, "description") ?? "",
        StringOf(p, "note"), StringOf(p, "comboName"), p["pizza"] is JsonObject pizza ? PizzaInfo(pizza) : null,
        p["canceledQty"]?.GetValue<decimal>(), StringOf(p, "reason"));

    /// <summary>
    /// Missing pizza fields become empty text or empty lists, and crust and dough names are null
    /// when their objects are absent.
    /// </summary>
    private static KitchenPizzaInfo PizzaInfo(JsonObject p)
    {
        // Extras and removals share this shape: an optional fraction index and a name.
        static List<KitchenPizzaChange> Changes(JsonNode? a) => (a as JsonArray ?? []).OfType<JsonObject>()
            .Select(x => new KitchenPizzaChange(x["fractionIndex"]?.GetValue<int?>(), StringOf(x, "name") ?? "")).ToList();
        return new KitchenPizzaInfo(StringOf(p, "sizeName") ?? "",
            (p["flavors"] as JsonArray ?? []).OfType<JsonObject>()
                .Select(f => new KitchenPizzaFlavor(StringOf(f, "name") ?? "", StringOf(f, "fraction") ?? "")).ToList(),
            (p["crust"] as JsonObject) is { } c ? StringOf(c, "name") : null,
            (p["dough"] as JsonObject) is { } d ? StringOf(d, "name") : null,
            Changes(p["extras"]), Changes(p["removals"]), StringOf(p, "comboName"), StringOf(p, "note"), StringOf(p, "line"));
    }
}
