/*
 * Records item activity on an account and what follows from it. Newly inserted items go through
 * AfterInsertItems, which enforces the per-account item cap, sets the account's waiter and prints
 * one order ticket per station. Cancels and moves both go through InsertEvent, which validates the
 * quantity, logs an ItemEvent carrying its discount share and updates the item's counters.
 * CancelItem wraps a cancel with the account lock, auto-close and a deposit recheck.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Belbeza.Core.Hub;

public sealed partial class HubTablesEngine
{
    private static void AfterInsertItems(Ctx ctx, AccountRow acc, List<ItemRow> created, IReadOnlyDictionary<string, string>? ticketIds = null)
    {
        var m = ctx.M;
        // The count already includes the rows just inserted, so the request fails once the account
        // would go past 2000 items.
        if (m.Items.Values.Count(i => i.AccountId == acc.Id) > 2000)
            throw new HubTablesException(409, "table_items_limit", new JsonObject { ["max"] = 2000 });
        // Moved copies carry MovedFrom, so a batch from MoveItems returns here right after the
        // limit check, without changing the waiter or printing tickets.
        var originals = created.Where(i => i.MovedFrom == null).ToList();
        if (originals.Count == 0) return;
        acc.LastItemAt = ctx.Now;
        var last = originals.OrderByDescending(i => i.Line).ThenByDescending(i => i.CreatedAt).First();
        acc.WaiterId = last.WaiterId;
        acc.WaiterName = last.WaiterName;
        Touch(ctx, acc);

        var dto = new JsonArray();
        // Agrupa os itens originais por estação e emite um ticket por grupo.
        var legacy = ctx.E.LegacyTicketsAllowed();
        // With legacy tickets off, or items without a station, no groups are formed and nothing
        // prints. Ordinal key order fixes the sequence in which ticket numbers are taken.
        foreach (var g in originals.Where(i => legacy && i.StationId != null).GroupBy(x => x.StationId!).OrderBy(g => g.Key, StringComparer.Ordinal))
        {
            // A caller-supplied id for this station is reused, otherwise a fresh one is made. The
            // waiter is the ordinally smallest name in the group, and pizza data is deep-cloned
            // because a JsonNode can have only one parent.
            var ticket = new TicketRow
            {
                Id = ticketIds?.GetValueOrDefault(g.Key) ?? Uuid7.New(ctx.Now),
                Number = NextNumber(ctx, true),
                StationId = g.Key,
                AccountId = acc.Id,
                TableNumber = acc.TableNumber,
                WaiterName = g.Select(i => i.WaiterName).Min(StringComparer.Ordinal)!,
                Kind = "order",
                Lines = g.OrderBy(i => i.Line)
                    .Select(i => new TicketLineRow { Description = i.Description, Quantity = i.Quantity, Note = i.Note ?? PizzaNote(i), Pizza = (JsonObject?)i.Pizza?.DeepClone() }).ToList(),
                CreatedAt = ctx.Now
            };
            if (m.Tickets.Rows.ContainsKey(ticket.Id)) throw IdConflict();
            m.Touch(m.Tickets, ticket);
            dto.Add(new JsonObject { ["stationId"] = ticket.StationId, ["id"] = ticket.Id });
        }
        // Ticket ids reach the response only when the context asks for them, but Printed is set
        // whenever any ticket was created.
        if (dto.Count > 0)
        {
            if (ctx.BodyIds) ctx.Body["tickets"] = dto;
            ctx.Printed = true;
        }
    }

    private HubTablesResponse CancelItem(Ctx ctx, string id, string itemId, decimal quantity, string? reason, string? eventId, string? ticketId)
    {
        var m = ctx.M;
        var acc = Lock(ctx, id);
        if (!acc.Active) throw Finished();
        // The cancel ticket is non-null only when the item has a station and legacy tickets are
        // allowed.
        var (e, cancelTicket) = InsertEvent(ctx, acc, itemId, "cancel", quantity, reason, null, eventId, ticketId);
        ctx.Body["eventId"] = e.Id;
        if (cancelTicket != null)
        {
            ctx.Body["ticketId"] = cancelTicket.Id;
            ctx.Printed = true;
        }
        // A non-null result means AutoClose closed the account and is reported as closedAs;
        // deposits are then rechecked against the total after the cancel.
        var closed = AutoClose(ctx, acc, reason);
        DepositsWithinTotal(m, acc);
        var snap = LoadAccount(ctx, id);
        snap["accountClosed"] = closed != null;
        if (closed != null) snap["closedAs"] = closed;
        return Ok(snap);
    }

    // Lança uma movimentação de item: valida a origem, grava o ItemEvent (com o
    // desconto do quinhão), num cancel gera o ticket de cancelamento e ajusta o
    // contador do item.
    private static (ItemEventRow Event, TicketRow? CancelTicket) InsertEvent(Ctx ctx, AccountRow acc, string itemId, string kind, decimal quantity, string? reason, string? toAccount, string? eventId = null, string? ticketId = null)
    {
        var m = ctx.M;
        var item = m.Items[itemId];
        if (item == null || item.AccountId != acc.Id) throw new HubTablesException(404, "not_found");
        if (!acc.Active) throw Finished();
        if (quantity > item.Open) throw new HubTablesException(409, "quantity_unavailable");
        // Item com pizza não aceita quantidade fracionária.
        if (item.Pizza != null && quantity != decimal.Truncate(quantity)) throw new HubTablesException(400, "invalid_body");
        // Moves skip this check; a cancel needs manager rights or the cancel_items policy
        // resolving to 1 for the actor.
        if (kind == "cancel" && !ctx.Manage && ctx.Actor.Policy(m.Policy("cancel_items")) != 1) throw new HubTablesException(403, "cancel_not_allowed");

        // DiscountShare reads the item's discount before the subtraction below, so the event
        // carries the discount of the units it takes away.
        var e = new ItemEventRow
        {
            Id = eventId ?? Uuid7.New(ctx.Now), ItemId = itemId, AccountId = acc.Id, Kind = kind, Quantity = quantity,
            Reason = reason, ToAccount = toAccount, CreatedAt = ctx.Now, CreatedBy = ctx.Me,
            CreatedByName = HubActor.ActorName(ctx.Member), DiscountCents = item.DiscountShare(quantity)
        };
        if (m.Events.Rows.ContainsKey(e.Id)) throw IdConflict();
        // The item keeps only the discount of its remaining units; MoveItems copies the event's
        // share onto the new item.
        item.DiscountCents -= e.DiscountCents;
        m.Touch(m.Events, e);

        TicketRow? ticket = null;
        if (kind == "cancel")
        {
            item.CanceledQty += quantity;
            ctx.E.KitchenFromCancel(ctx, item, e);
            var sid = item.StationId;
            if (sid != null && ctx.E.LegacyTicketsAllowed())
            {
                ticket = new TicketRow
                {
                    Id = ticketId ?? Uuid7.New(ctx.Now), Number = NextNumber(ctx, true), StationId = sid, AccountId = acc.Id,
                    TableNumber = acc.TableNumber, WaiterName = e.CreatedByName, Kind = "cancel",
                    Lines = [new TicketLineRow { Description = item.Description, Quantity = quantity, Note = reason, Pizza = (JsonObject?)item.Pizza?.DeepClone() }],
                    CreatedAt = ctx.Now
                };
                if (m.Tickets.Rows.ContainsKey(ticket.Id)) throw IdConflict();
                m.Touch(m.Tickets, ticket);
            }
        }
        else item.MovedQty += quantity;
        m.Touch(m.Items, item);
        ctx.Accounts.Add(acc.Id);
        return (e, ticket);
    }
}
