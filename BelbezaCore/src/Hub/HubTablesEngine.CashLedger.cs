using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Belbeza.Core.Hub;

/// <summary>
/// The hub's table-service cash module. Every balance is derived on read from the recorded
/// documents: open cash = opening + counter sales + logic-module payments + supplies −
/// withdrawals − refunds + receipts − payouts.
/// </summary>
public sealed partial class HubTablesEngine : IDisposable
{
    /// <summary>The ids of the sale requests, cash movements, orders and deposits whose ops
    /// are not yet reflected in the baseline at `epoch`/`seq`.</summary>
    internal CashUnreflected Unreflected(long? epoch, long? seq)
    {
        var result = new CashUnreflected([], [], [], []);
        foreach (var r in _db.OpsNotIn(epoch, seq, CashOpModules))
        {
            JsonObject? j;
            // A body that is not valid JSON, or is JSON but not an object, is skipped rather than
            // failing the whole scan.
            try { j = JsonNode.Parse(r.Body) as JsonObject; }
            catch (JsonException) { continue; }
            if (j is null) continue;
            // The sale route is tested before the module, so a sale posted under the cash module
            // is counted as a sale request and never as a movement.
            if (IsSaleRoute(r.Method, r.Path))
            { if (Str(j, "requestId") is { } rid) result.SaleRequests.Add(rid); }
            else if (r.Module == CashModule)
            { if (r.Path.EndsWith("/movements", StringComparison.Ordinal) && Str(j, "id") is { } mid) result.Movements.Add(mid); }
            else
            {
                // One body may name both `orderId` and `saleId`; both go into the same order set.
                if (Str(j, "orderId") is { } oid) result.Orders.Add(oid);
                // A transfer names its order as `saleId`; a payment names it `orderId`.
                if (Str(j, "saleId") is { } sid) result.Orders.Add(sid);
                if (Str(j, "depositId") is { } did) result.Deposits.Add(did);
            }
        }
        return result;
    }

    /// <summary>Fold an open cash session's ledger over the logic modules' state: its
    /// paid completed orders' payments, its Desk-booked sales, its deposits, and its
    /// supplies/withdrawals. The optional baseline seeds the aggregates and exempts
    /// what it already contains.</summary>
    internal CashLedger Ledger(OpenCash c) => Ledger(c.Id, c.OpeningCents, c.Baseline);
    internal CashLedger Ledger(string sessionId, long? openingCents,
        HubCashBaseline? baseline = null)
    {
        // With a baseline, only ops it does not yet reflect are folded in, so nothing already in
        // its totals is counted twice. Without one, every matching record counts.
        CashUnreflected? only = baseline is null ? null : Unreflected(baseline);
        int sales = 0;
        var lines = new List<(string Method, string? Name, long AmountCents)>();
        foreach (var module in new[] { _tables, _tabs })
        {
            // Only completed orders bound to this session count. Other statuses contribute neither
            // a sale nor their payments.
            var orders = module.Orders.Values.Where(x => x.CashSessionId == sessionId
                && x.Status == "completed" && (only is null || only.Orders.Contains(x.Id)))
                .Select(x => x.Id).ToHashSet(StringComparer.Ordinal);
            // Each completed order counts as one sale, whatever number of payments it has.
            sales += orders.Count;
            // Payments tied to a deposit are left out here because the deposit itself is added
            // below. Counting both would double the amount.
            lines.AddRange(module.Payments.Values.Where(p => p.DepositId is null && orders.Contains(p.OrderId))
                .Select(p => (p.Method, p.Method == "other" ? p.MethodName : null, p.AmountCents)));
            lines.AddRange(module.Deposits.Values.Where(d =>
                    d.CashSessionId == sessionId && (only is null || only.Deposits.Contains(d.Id)))
                .Select(d => (d.Method, d.Method == "other" ? d.MethodName : null, d.AmountCents)));
        }
        // The store's Desk-booked cash sales (`_cash.Sales`).
        foreach (var s in _cash.Sales.Values.Where(x => x.SessionId == sessionId
                     && (only is null || only.SaleRequests.Contains(x.RequestId))))
        {
            // A Desk-booked sale counts as one sale even when it carries several payments.
            sales++;
            lines.AddRange(s.Payments.Select(p =>
                (p.Method, p.Method == "other" ? p.MethodName : null, p.AmountCents)));
        }
        var add = _cash.Movements.Values.Where(x => x.SessionId == sessionId
            && (only is null || only.Movements.Contains(x.Id))).ToList();
        // Only lines whose method equals `CashModule` feed the drawer. Card and "other" lines
        // appear only in the by-method breakdown.
        long cashSales = lines.Where(l => l.Method == CashModule).Sum(l => l.AmountCents);
        long supplies = add.Where(x => x.Kind == "supply").Sum(x => x.AmountCents);
        long withdrawals = add.Where(x => x.Kind == "withdrawal").Sum(x => x.AmountCents);
        // Each local line counts as one payment. Baseline rows added below bring their own payment
        // counts.
        var merged = lines.Select(l => (l.Method, l.Name, P: 1, l.AmountCents)).ToList();
        // This session's own movements, in the baseline's movement shape.
        var feddMovements = add.Select(x => new HubCashBaselineMovement(
            x.Id, x.Kind, x.AmountCents, x.Note, x.CreatedAt, x.CreatedByName)).ToList();
        long refunds = 0, receipts = 0, payouts = 0;
        if (baseline is not null)
        {
            var t = baseline.Totals;
            sales += t.SalesCount;
            cashSales += t.CashSalesCents;
            supplies += t.SuppliesCents;
            withdrawals += t.WithdrawalsCents;
            // Refunds, receipts and payouts come only from the baseline. Without one they stay
            // zero.
            refunds = t.RefundsCents;
            receipts = t.ReceiptsCents;
            payouts = t.PayoutsCents;
            merged.AddRange((baseline.ByMethod ?? Array.Empty<HubCashBaselineMethod>()).Select(x =>
                (x.Method, x.Method == "other" ? x.Name : null, x.Payments, x.AmountCents)));
            // An entry present in BOTH copies is the same entry — the baseline's copy
            // wins, ours only adds what it lacks.
            var cloud = (baseline.Movements ?? Array.Empty<HubCashBaselineMovement>()).ToList();
            // Baseline movements come first, and a local movement with the same id is dropped. For
            // example, with baseline {a, b} and local {b, c}, the result is a, b and c, with b
            // taken from the baseline.
            feddMovements = [.. cloud, .. feddMovements.Where(x => !cloud.Any(y => y.Id == x.Id))];
        }
        // Lines group by method plus name. "other" methods are therefore split by name, while
        // every other method has a null name and merges into one row. Groups with no payments and
        // a zero sum are dropped, but a negative sum is kept.
        var byMethod = merged
            .GroupBy(l => (l.Method, l.Name))
            .Select(g => new CashMethodSum(g.Key.Method, g.Key.Name,
                g.Sum(l => l.P), g.Sum(l => l.AmountCents)))
            .Where(x => x.Payments > 0 || x.AmountCents != 0)
            .OrderByDescending(x => x.AmountCents)
            .ThenBy(x => x.Method, StringComparer.Ordinal)
            .ThenBy(x => x.Name, StringComparer.Ordinal)
            .ToList();
        // Expected cash: the opening (the baseline's, when there is one) plus cash sales,
        // supplies and receipts, less withdrawals, refunds and payouts.
        long? expected = baseline is not null
            ? baseline.OpeningCents + cashSales + supplies - withdrawals - refunds + receipts - payouts
            : openingCents is { } opening
                ? opening + cashSales + supplies - withdrawals - refunds + receipts - payouts
                : null;
        // The expected total is null only when there is neither a baseline nor an opening amount.
        // For example, opening 10000 + cash sales 2500 + supplies 1000 − withdrawals 500 gives
        // 13000. With a baseline, its opening replaces the session's.
        return new CashLedger(sales, cashSales, supplies, withdrawals, expected, byMethod,
            refunds, receipts, payouts,
            feddMovements.OrderBy(x => x.CreatedAt).ThenBy(x => x.Id, StringComparer.Ordinal).ToList());
    }

    /// <summary>Whether the actor may see a session's expected cash: level 3 or above on
    /// the cash module, or the `see_expected_cash` policy. Everyone else gets a blind
    /// close.</summary>
    private static bool SeesExpected(HubActor actor) =>
        actor.Level(CashModule) >= 3 || actor.Policy("see_expected_cash") == 1;

    private JsonObject CashSessionJson(HubActor actor, OpenCash c, CashClosureRow? closed = null)
    {
        var obj = CashRowJson(actor, c);
        var l = Ledger(c);
        var movements = l.Movements ?? Array.Empty<HubCashBaselineMovement>();
        // A closed session always exposes its expectation. An open one does so only for actors who
        // pass `SeesExpected`; everyone else gets a blind close.
        bool expect = closed is not null || SeesExpected(actor);
        // The per-method figures also need `c.Known`. Cash-sales, by-method and sales-total fields
        // stay null or empty without it, even for actors allowed to see the expectation.
        bool seeMethods = c.Known;
        obj["openingNote"] = c.Local?.OpeningNote;
        obj["closingNote"] = closed?.Note;
        obj["totals"] = new JsonObject
        {
            ["salesCount"] = l.SalesCount,
            ["cashSalesCents"] = expect && seeMethods ? l.CashSalesCents : null,
            ["suppliesCents"] = l.SuppliesCents,
            ["withdrawalsCents"] = l.WithdrawalsCents,
            ["refundsCents"] = l.RefundsCents,
            ["receiptsCents"] = l.ReceiptsCents,
            ["payoutsCents"] = l.PayoutsCents,
            ["expectedCents"] = expect ? l.ExpectedCents : null,
        };
        obj["baselineAt"] = c.Baseline?.AsOf is { } asOf ? Iso(asOf) : null;
        obj["movements"] = new JsonArray(movements.Select(x => (JsonNode)new JsonObject
        {
            ["id"] = x.Id, ["kind"] = x.Kind, ["amountCents"] = x.AmountCents,
            ["note"] = x.Note, ["createdAt"] = Iso(x.CreatedAt), ["createdByName"] = x.CreatedByName,
        }).ToArray());
        obj["byMethod"] = new JsonArray((expect && seeMethods
            ? l.ByMethod.Select(x => (JsonNode)new JsonObject
            {
                ["method"] = x.Method, ["name"] = x.Name,
                ["payments"] = x.Payments, ["amountCents"] = x.AmountCents,
            }).ToArray() : []));
        // This sums every method, cash included, so it can exceed `cashSalesCents`.
        obj["salesTotalCents"] = expect && seeMethods ? l.ByMethod.Sum(x => x.AmountCents) : null;
        obj["counts"] = new JsonArray();
        if (closed is not null)
        {
            obj["status"] = "closed";
            obj["closedAt"] = Iso(closed.ClosedAt);
            obj["closedByName"] = closed.ClosedByName;
            obj["countedCents"] = closed.CountedCents;
            // After closing, the top-level expectation is the one stored with the closure, not the
            // live ledger figure.
            obj["expectedCents"] = closed.ExpectedCents;
            // The difference is null unless both counted and expected amounts were recorded. For
            // example, counted 12800 against expected 13000 gives −200.
            obj["differenceCents"] = closed.CountedCents is { } ce && closed.ExpectedCents is { } xe
                ? ce - xe : null;
            // The cash row compares the counted cash with the closure's expectation;
            // each counted card method with the system's sum for it.
            if (seeMethods && closed.Methods is { } counted && closed.CountedCents is { } countedCash)
            {
                // Sums are keyed by method alone, so all named "other" rows fold together here.
                var system = l.ByMethod.GroupBy(x => x.Method)
                    .ToDictionary(g => g.Key, g => g.Sum(x => x.AmountCents), StringComparer.Ordinal);
                // The cash row compares against the closure's expectation, read as 0 when none was
                // stored.
                var rows = new List<(string Method, long Counted, long System)>
                {
                    (CashModule, countedCash, closed.ExpectedCents.GetValueOrDefault()),
                };
                // Card rows follow `CardMethods` order and appear only for methods actually
                // counted. A method with no system sum compares against 0.
                rows.AddRange(CardMethods.Where(counted.ContainsKey)
                    .Select(k => (k, counted[k], system.GetValueOrDefault(k))));
                obj["counts"] = new JsonArray(rows.Select(x => (JsonNode)new JsonObject
                {
                    ["method"] = x.Method, ["countedCents"] = x.Counted,
                    ["systemCents"] = x.System, ["differenceCents"] = x.Counted - x.System,
                }).ToArray());
            }
            obj["audit"] = null;
        }
        obj["offline"] = true;
        return obj;
    }

    /// <summary>Opens a cash session for the calling operator. A repeated request answers
    /// with the session it opened; in store cash mode only one session may be open for
    /// the whole store.</summary>
    private HubTablesResponse OpenCashSession(Ctx ctx, string requestId, long opening, string? note, string? id)
    {
        // Idempotency is keyed on the request id and the operator together. The same id from
        // another operator opens a new session.
        var again = _cash.Sessions.Values.FirstOrDefault(s => s.RequestId == requestId && s.OpenedBy == ctx.Me);
        if (again != null)
        {
            // A repeat of the same request is not a mutation: answer with the session it
            // opened, unlogged.
            ctx.Logged = false;
            // A repeated request for a session that is no longer open still answers by projecting
            // the stored row.
            var proj = OpenCashSessions().FirstOrDefault(c => c.Id == again.Id)
                ?? new OpenCash(again.Id, 0, again.OpenedBy, again.OpenedByName, again.OpenedAt, again, again.StoreCash, HubDeviceId);
            return Ok(CashSessionJson(ctx.Actor, proj, _cash.Closures[again.Id]), 201);
        }
        // One open session per operator; in store cash mode, one for the whole store.
        var open = OpenCashSessions();
        if (StoreCashMode)
        {
            // The earliest open session, then by id, is the one reported.
            var mine = open.OrderBy(c => c.OpenedAt).ThenBy(c => c.Id, StringComparer.Ordinal).FirstOrDefault();
            if (mine is not null)
            {
                throw new HubTablesException(409, "cash_already_open", new JsonObject
                {
                    ["scope"] = "store", ["sessionId"] = mine.Id,
                    ["message"] = CashStoreAlreadyOpenMessage,
                });
            }
        }
        else if (open.Any(c => c.UserId == ctx.Me))
        {
            throw new HubTablesException(409, "cash_already_open", null);
        }
        string sid = id ?? Uuid7.New(ctx.Now);
        // A caller-supplied id must be unused both among local rows and in the roster's sessions.
        if ((_cash.Sessions.Rows.ContainsKey(sid) || _roster() is { } rd && rd.CashSessions.Any(c => c.Id == sid))) throw IdConflict();
        var e = new CashSessionRow { Id = sid, RequestId = requestId, OpenedBy = ctx.Me,
            OpenedByName = HubActor.ActorName(ctx.Member), OpeningCents = opening, OpeningNote = note,
            OpenedAt = ctx.Now, RosterVersion = _roster()?.Version, StoreCash = StoreCashMode };
        _cash.Touch(_cash.Sessions, e);
        ctx.Accounts.Add(sid);
        ctx.Body["id"] = sid;
        return Ok(CashSessionJson(ctx.Actor, new OpenCash(sid, 0, e.OpenedBy, e.OpenedByName, e.OpenedAt, e,
            StoreCash: StoreCashMode, HubDevice: HubDeviceId), null), 201);
    }
}
