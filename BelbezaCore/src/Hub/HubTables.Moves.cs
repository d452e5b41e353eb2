/*
 * Handles changes that reshape accounts: status transitions, edits to people, cover and service,
 * moving items between accounts, opening a target account for a move, and merging accounts. Each
 * route locks its accounts before validating, taking them in ordinal id order when there are
 * several. MoveItems is the shared core: InsertEvent logs a move on the source item, a copy is
 * created on the target, and AfterInsertItems checks the target's item limit. Routes that can
 * shrink an account's total recheck its deposits and then return the reloaded account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;

namespace Belbeza.Core.Hub;

public sealed partial class HubTablesEngine
{
    private HubTablesResponse ChangeStatus(Ctx ctx, string id, string[] from, string to)
    {
        var acc = Lock(ctx, id);
        // Asking for the status the account already has is a no-op: logging is turned off and
        // SetStatus is not called.
        if (acc.Status == to) { ctx.Logged = false; return Ok(LoadAccount(ctx, id)); }
        // The error code separates an active account in the wrong status from a finished one, and
        // reports the current status.
        if (!from.Contains(acc.Status)) throw new HubTablesException(409, acc.Active ? "invalid_status" : "table_finished", new JsonObject { ["status"] = acc.Status });
        SetStatus(ctx, acc, to);
        return Ok(LoadAccount(ctx, id));
    }

    private HubTablesResponse Patch(Ctx ctx, string id, int? people, int? coverPeople, bool? service, bool setName, string? customerName)
    {
        var acc = Lock(ctx, id);
        if (!acc.Active) throw Finished();
        var p = people ?? acc.People;
        // When people changes and cover was matching it, cover follows; otherwise cover stays,
        // capped at the new people count. E.g. 4 people with 4 covers set to 6 people gives 6
        // covers; with 2 covers it stays 2; going down to 1 person caps it at 1.
        var c = Math.Min(coverPeople ?? (people != null && acc.CoverPeople == acc.People ? p : acc.CoverPeople), p);
        var svc = service ?? acc.ServiceEnabled;
        // Reativar o serviço numa conta sem taxa de serviço é proibido.
        if (svc && !acc.ServiceEnabled && acc.ServiceBp == 0) throw new HubTablesException(403, "forbidden");
        // Dispensar o serviço exige a política waive_service ou gerente.
        if (acc.ServiceEnabled && !svc && !ctx.Manage && ctx.Actor.Policy(ctx.M.Policy("waive_service")) != 1)
            throw new HubTablesException(403, "service_not_allowed");
        if (acc.CoverCents == 0) c = 0;                      // sem valor não tem couvert
        if (c > p) throw new HubTablesException(400, "invalid_body");
        // The old values decide, after the update, whether deposits need a recheck.
        var oldService = acc.ServiceEnabled;
        var oldCover = acc.CoverPeople;
        acc.People = p; acc.CoverPeople = c; acc.ServiceEnabled = svc;
        if (setName) acc.CustomerName = customerName;
        // Comandas: a individual fixa 1 pessoa; o couvert nunca passa das pessoas.
        if (ctx.M.IsTabs)
        {
            // An individual tab is forced back to one person, which can pull cover down with it.
            if (acc.Individual == true && acc.People != 1) acc.People = 1;
            if (acc.CoverPeople > acc.People) acc.CoverPeople = acc.People;
        }

        // Couverts já cobrados em pedidos concluídos não podem ser reduzidos.
        if (acc.CoverPeople < oldCover)
        {
            // Covers of completed orders are summed, and cover can only be lowered down to that
            // sum.
            var charged = ctx.M.Orders.Values.Where(o => o.AccountId == id && o.Status == "completed").Sum(o => o.CoverPeople);
            if (acc.CoverPeople < charged)
                throw new HubTablesException(409, "cover_already_charged", new JsonObject { ["coverPeople"] = charged, ["message"] = CoverAlreadyChargedMessage });
        }

        Touch(ctx, acc);
        // Waiving service or lowering cover shrinks the total, so deposits are checked to still
        // fit within it.
        if (oldService && !acc.ServiceEnabled || acc.CoverPeople < oldCover) DepositsWithinTotal(ctx.M, acc);
        return Ok(LoadAccount(ctx, id));
    }

    // Move itens entre contas, em blocos de 200. [origin] sobrescreve a origem
    // gravada em cada novo item. Devolve (oldItemId, eventId, newItemId) por item.
    private static List<(string OldItemId, string EventId, string NewItemId)> MoveItems(Ctx ctx, AccountRow from, AccountRow to, IReadOnlyList<MoveItemInput> items, Func<ItemRow, (int? Number, string? Module, string AccountId)>? origin = null)
    {
        var m = ctx.M;
        var result = new List<(string, string, string)>();
        // Each block of up to 200 items runs in two passes, all move events first and then the
        // copies, with one AfterInsertItems call per block; e.g. 450 items run as 200, 200 and 50.
        for (var start = 0; start < items.Count; start += 200)
        {
            var chunk = items.Skip(start).Take(200).ToList();
            // InsertEvent checks each item against the source account and takes its discount
            // share; an exception from any item ends the whole move.
            var events = chunk.Select(x => InsertEvent(ctx, from, x.ItemId, "move", x.Quantity, null, to.Id, x.EventId).Event).ToList();
            // Every copy in the block shares one request id and the current member's name.
            var requestId = Guid.NewGuid().ToString();
            var waiter = HubActor.UserName(ctx.Member);
            var newItems = new List<ItemRow>();
            for (var j = 0; j < chunk.Count; j++)
            {
                var it = m.Items[chunk[j].ItemId];
                // The target's status is checked for each item: prebill or closed gives the
                // TargetLocked error, any other status but open gives table_locked.
                if (to.Status is "prebill" or "closed") throw TargetLocked(to);
                if (to.Status != "open") throw new HubTablesException(409, "table_locked");
                var qty = chunk[j].Quantity;
                // Without an origin function the copy records the source account's table number
                // and id, with no module.
                var (number, module, accountId) = origin?.Invoke(it) ?? (from.TableNumber, (string?)null, from.Id);
                // Line restarts at 1 in each block. Price, promotion (recomputed for the moved
                // quantity), station and pizza are copied, while the waiter becomes the current
                // member; discount attribution is copied only when the moved share has a discount.
                var newItem = new ItemRow
                {
                    Id = chunk[j].NewItemId ?? Uuid7.New(ctx.Now), AccountId = to.Id, ProductId = it.ProductId,
                    Description = it.Description, Kind = it.Kind, Separate = it.Separate, Quantity = qty,
                    UnitPriceCents = it.UnitPriceCents, PromotionId = it.PromotionId, PromoCents = it.PromoOf(qty),
                    // O desconto do quinhão movido acompanha o novo item.
                    DiscountCents = events[j].DiscountCents,
                    DiscountBy = events[j].DiscountCents > 0 ? it.DiscountBy : null, DiscountByName = events[j].DiscountCents > 0 ? it.DiscountByName : null, DiscountAt = events[j].DiscountCents > 0 ? it.DiscountAt : null,
                    Note = it.Note, StationId = it.StationId, Pizza = (JsonObject?)it.Pizza?.DeepClone(),
                    WaiterId = ctx.Me, WaiterName = waiter, LaunchedBy = ctx.Me, LaunchedByName = waiter,
                    CreatedAt = ctx.Now, RequestId = requestId, Line = j + 1,
                    MovedFrom = it.Id, ServiceExempt = it.ServiceExempt, OriginAccountId = accountId,
                    OriginNumber = number, OriginModule = module
                };
                // Ids are checked both against stored items and against copies made earlier in
                // this block.
                if (m.Items.Rows.ContainsKey(newItem.Id) || newItems.Any(c => c.Id == newItem.Id)) throw IdConflict();
                m.Touch(m.Items, newItem);
                newItems.Add(newItem);
                // Results keep input order, which MoveItemsRoute relies on when it writes ids by
                // position.
                result.Add((it.Id, events[j].Id, newItem.Id));
            }
            AfterInsertItems(ctx, to, newItems);
        }
        ctx.Accounts.Add(to.Id);
        return result;
    }

    // Trava as duas contas em ordem de id.
    private static (AccountRow A, AccountRow B) LockPair(Ctx ctx, string a, string b)
    {
        // Both accounts are locked in ordinal order, then returned in the caller's order.
        var first = string.CompareOrdinal(a, b) <= 0 ? a : b;
        var second = first == a ? b : a;
        var fa = Lock(ctx, first);
        var sa = Lock(ctx, second);
        return first == a ? (fa, sa) : (sa, fa);
    }

    private HubTablesResponse MoveItemsRoute(Ctx ctx, string id, MoveItemsInput body)
    {
        AccountRow from, to;
        // With NewAccount, only the source is locked and the target is opened fresh; otherwise
        // both existing accounts are locked as a pair.
        if (body.NewAccount is { } na)
        {
            from = Lock(ctx, id);
            if (!from.Active) throw Finished();
            to = OpenForMove(ctx, from, na);
        }
        else
        {
            (from, to) = LockPair(ctx, id, body.ToAccountId!);
            // A merged target reports the account it ended up in, when MergeRoot finds one.
            if (to.Status == "merged") { var root = MergeRoot(ctx.M, to); if (root != null) throw MergedError(ctx.M, to.TableNumber, root); }
            if (!from.Active || !to.Active) throw Finished();
            if (to.Status != "open") throw TargetLocked(to);
        }
        var ids = MoveItems(ctx, from, to, body.Items);
        var itemsOut = ctx.Body["items"].AsArray();
        // The response's items array must line up one-to-one with body.Items, since ids are
        // written by index.
        for (var i = 0; i < ids.Count; i++) { itemsOut[i]["eventId"] = ids[i].EventId; itemsOut[i]["newItemId"] = ids[i].NewItemId; }
        // Auto-close and the deposit recheck apply to the source, which has lost items; the
        // response shows the source account.
        AutoClose(ctx, from, null);
        DepositsWithinTotal(ctx.M, from);
        return Ok(LoadAccount(ctx, id));
    }

    // Abre a conta destino de uma movimentação, com id, mesa e pessoas opcionais.
    private AccountRow OpenForMove(Ctx ctx, AccountRow from, NewAccountInput n)
    {
        var m = ctx.M;
        bool numbered = ManualNumbering(m);
        // With manual numbering the caller must choose the table number.
        if (numbered && n.TableNumber is null) throw Input.Invalid("newAccount", "invalid_body");
        if (m.IsTabs && !numbered)
        {
            // With automatic tab numbering a requested number is refused: table_busy if it is in
            // use, otherwise NotHeld runs and tab_not_open is raised.
            if (n.TableNumber is int bad)
            {
                if (BusyNumber(ctx, bad)) throw new HubTablesException(409, "table_busy");
                NotHeld(m, bad);
                throw new HubTablesException(400, "tab_not_open", new JsonObject { ["tableNumber"] = bad });
            }
        }
        // For tables or numbered tabs, a number already in use (default 1) sets skipPadding and
        // skips NotHeld; the flag is passed on to InsertAccount.
        var skipPadding = (!m.IsTabs || numbered) && BusyNumber(ctx, n.TableNumber ?? 1);
        if (!m.IsTabs || numbered) if (!skipPadding) NotHeld(m, n.TableNumber ?? 1);
        // Comanda abre sempre com 1 pessoa.
        var people = m.IsTabs ? 1 : (n.People ?? 1);
        // The new account takes the source's waiter and gets the same value for people and cover
        // people.
        var acc = InsertAccount(ctx, n.Id ?? Uuid7.New(ctx.Now), Guid.NewGuid().ToString(), n.TableNumber ?? 1, people, people, from.WaiterId, m.IsTabs, null, skipPadding, numbered);
        var o = new JsonObject { ["id"] = acc.Id, ["tableNumber"] = acc.TableNumber };
        // People is echoed only when the caller sent it, even though a tab always opens with one.
        if (n.People is int tp) o["people"] = tp;
        ctx.Body["newAccount"] = o;
        return acc;
    }

    private HubTablesResponse Merge(Ctx ctx, string id, IReadOnlyList<string> fromIds, IReadOnlyDictionary<string, (string? FromItemId, string? EventId)> ids)
    {
        var m = ctx.M;
        // Trava destino e origens em ordem de id antes de qualquer alteração.
        var locked = new Dictionary<string, AccountRow>(StringComparer.Ordinal);
        // Adding the target and sorting gives one ordinal lock order for all accounts involved,
        // the same rule LockPair uses.
        foreach (var a in fromIds.Append(id).OrderBy(x => x, StringComparer.Ordinal)) locked[a] = Lock(ctx, a);
        var to = locked[id];
        if (!to.Active) throw Finished();
        if (to.Status != "open") throw TargetLocked(to);
        foreach (var f in fromIds) if (!locked[f].Active) throw new HubTablesException(409, "table_finished", new JsonObject { ["accountId"] = f });
        // Origem com pedido concluído ou depósito não pode ser juntada.
        foreach (var f in fromIds)
            if (m.Orders.Values.Any(o => o.AccountId == f && o.Status == "completed") || m.Deposits.Values.Any(d => d.AccountId == f))
                throw new HubTablesException(409, "table_has_payments", new JsonObject { ["accountId"] = f });
        var all = new List<(string, string, string)>();
        // Each source's items with an open amount move in full, oldest first, with any ids the
        // caller supplied for that item.
        foreach (var f in fromIds)
        {
            // Move os itens que ainda têm algo aberto, na ordem de lançamento.
            var rows = m.Items.Values.Where(i => i.AccountId == f && i.Open > 0)
                .OrderBy(i => i.CreatedAt).ThenBy(i => i.Line)
                .Select(i => new MoveItemInput(i.Id, i.Open, ids.GetValueOrDefault(i.Id).FromItemId, ids.GetValueOrDefault(i.Id).EventId)).ToList();
            if (rows.Count > 0) all.AddRange(MoveItems(ctx, locked[f], to, rows));
        }
        if (all.Count > 0)
            ctx.Body["itemIds"] = new JsonArray(all.Select(d => (JsonNode)new JsonObject { ["itemId"] = d.Item1, ["eventId"] = d.Item2, ["newItemId"] = d.Item3 }).ToArray());
        var sources = fromIds.Select(f => locked[f]).ToList();
        // People add up, capped at MaxPeople, and covers add up, capped at the new people; e.g. a
        // target with 2 people and 2 covers plus a source with 3 and 1 gives 5 people and 3
        // covers.
        var ppl = Math.Min(to.People + sources.Sum(s => s.People), MaxPeople);
        to.People = ppl; to.CoverPeople = Math.Min(to.CoverPeople + sources.Sum(s => s.CoverPeople), ppl);
        if (to.CoverCents == 0) to.CoverPeople = 0;
        if (m.IsTabs) { if (to.Individual == true && to.People != 1) to.People = 1; if (to.CoverPeople > to.People) to.CoverPeople = to.People; }
        Touch(ctx, to);
        // Sources are marked merged into the target only after their items have moved.
        foreach (var f in sources) SetStatus(ctx, f, "merged", mergedInto: id);
        return Ok(LoadAccount(ctx, id));
    }
}
