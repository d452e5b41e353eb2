/*
 * Completes the final sale of a table or tab account and provides the account lifecycle helpers
 * around it. Sell checks the manual discount against the actor's policy and writes an order with
 * payment rows, deposits first and then new payments, plus a sale document from BuildSale. It then
 * records per-item allocations, marks the account in ctx.Accounts, and either closes it or reopens
 * it after a partial payment. Touch, SetStatus and the numbering helpers write through
 * ctx.M.Touch, so every changed row (account, order, payment, item, counter) is recorded in the
 * module state. Roster access throws 503 until the roster is available.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;
using Belbeza.Core.Api;

namespace Belbeza.Core.Hub;

public sealed partial class HubTablesEngine : IDisposable
{
    /// Final (absorption) sale: writes the order exactly as POS `/order/sell` does (lines,
    /// payments with method key and currency label, promotions for reports), closes the account
    /// and returns the order row.
    private OrderRow Sell(Ctx ctx, AccountRow acc, PayQuote q, List<(PayPayment Pay, long Recv)> payments, string orderId, string requestId, IReadOnlyList<PaymentMethodConfig> methods)
    {
        var mod = ctx.M;
        // Names are resolved up front in payment order, so names[i] in the payment loop below
        // belongs to payments[i].
        var names = payments.Select(x => MethodName(methods, x.Pay.PaymentMethodId, x.Pay.Method, false)).ToList();
        var total = q.Lines.Sum(l => l.Gross);
        // Promotion and item discounts are subtracted, so only the remaining manual discount is
        // checked against the policy.
        var discTotal = q.Lines.Sum(l => l.Discount - l.Promo - l.ItemDiscount);
        var maxDisc = ctx.Actor.Policy("max_discount_pct");
        // The check compares discount×100 with total×pct without dividing, and BigInteger keeps
        // the products from overflowing. Example: total 10000, maxDisc 10, discTotal 1500 gives
        // 150000 > 100000, so 403; discTotal 1000 gives 100000, which is allowed.
        if (discTotal > 0 && (System.Numerics.BigInteger)discTotal * 100 > (System.Numerics.BigInteger)total * maxDisc)
            throw new HubTablesException(403, "discount_not_allowed", new JsonObject { ["maxPct"] = maxDisc });

        var session = CashSessionOf(ctx);
        // An order id that already exists is rejected with 409 id_conflict instead of being
        // overwritten.
        if (mod.Orders.Rows.ContainsKey(orderId)) throw IdConflict();
        var order = new OrderRow
        {
            Id = orderId, Number = 0, Status = "completed", TotalCents = q.Total, ServiceCents = q.ServiceCents,
            CoverCents = q.CoverCents, CoverPeople = q.CoverPeople, CreatedAt = ctx.Now, CreatedBy = ctx.Me,
            SellerName = HubActor.UserName(ctx.Member), CashSessionId = session, AccountId = acc.Id, RequestId = requestId,
        };
        // Line numbers run from 1 across both loops, with deposits taking the first lines and new
        // payments following.
        var pays = new List<PaymentRow>();
        // For cash deposits the received amount equals the applied amount, so no change is
        // recorded for them.
        foreach (var u in q.Deposits)
            pays.Add(new PaymentRow { OrderId = orderId, Line = pays.Count + 1, Method = u.Deposit.Method, AmountCents = u.Amount, DepositId = u.Deposit.Id, ReceivedCents = u.Deposit.Method == CashModule ? u.Amount : null, ChangeCents = 0, PaymentMethodId = u.Deposit.PaymentMethodId, MethodName = u.Deposit.MethodName });
        for (var i = 0; i < payments.Count; i++)
        {
            var (p, recv) = payments[i];
            // Cash change is received minus applied, falling back to the applied amount when
            // nothing was received. Example: received 5000, recv 4350 gives change 650. Non-cash
            // rows get null received and 0 change.
            pays.Add(new PaymentRow { OrderId = orderId, Line = pays.Count + 1, Method = p.Method, AmountCents = recv, ReceivedCents = p.Method == CashModule ? p.ReceivedCents : null, ChangeCents = p.Method == CashModule ? (p.ReceivedCents ?? recv) - recv : 0, PaymentMethodId = p.PaymentMethodId, MethodName = names[i] });
        }
        // The document is attached before the order is touched, so the stored row carries it.
        order.HubSale = BuildSale(mod, acc, order, q.Lines, pays);
        mod.Touch(mod.Orders, order);
        foreach (var p in pays) mod.Touch(mod.Payments, p);

        // Several allocations of the same item are merged into one AllocationRow per item.
        foreach (var g in q.Allocations.GroupBy(a => a.Item.Id, StringComparer.Ordinal))
        {
            // The summed quantity is rounded to 3 decimals, and the same rounded value is added to
            // PaidQty.
            var round = Round3(g.Sum(a => a.Qty));
            var item = g.First().Item;
            // A precomputed share from the quote wins; otherwise the item computes its share for
            // this quantity. Subtracting it from DiscountCents keeps a later partial sale from
            // charging the same discount again.
            var disc = q.ItemShares?.GetValueOrDefault(item.Id) ?? item.DiscountShare(round);
            mod.Touch(mod.Allocations, new AllocationRow { OrderId = orderId, ItemId = item.Id, Quantity = round, DiscountCents = disc });
            item.DiscountCents -= disc;
            item.PaidQty = Round3(item.PaidQty + round);
            mod.Touch(mod.Items, item);
        }
        // The account is only marked for refresh here; it is not versioned like Touch does.
        ctx.Accounts.Add(acc.Id);
        /// Each tied tab absorbs its own part now; the table closes only when fully paid.
        if (AutoClose(ctx, acc, null) != "paid") ReopenAfterPartial(ctx, acc);
        DepositsWithinTotal(mod, acc);
        return order;
    }

    /// Sale document (module_sales.sale_json): POS's buildSaleDoc shape, undefined fields as
    /// JSON null to match node (my-bill and owner reading).
    private static JsonObject BuildSale(ModuleState m, AccountRow acc, OrderRow o, List<SaleLine> lines, List<PaymentRow> payments)
    {
        // totalCents is gross minus line discount, and itemsCount counts lines, not quantities.
        var sub = lines.Sum(l => l.Gross);
        var disc = lines.Sum(l => l.Discount);
        return new JsonObject
        {
            ["id"] = o.Id, ["number"] = 0, ["status"] = "completed", ["createdAt"] = Iso(o.CreatedAt),
            ["customerId"] = null, ["customerName"] = null, ["subtotalCents"] = sub, ["discountCents"] = disc,
            ["promoDiscountCents"] = lines.Sum(l => l.Promo), ["totalCents"] = sub - disc, ["itemsCount"] = lines.Count,
            ["sellerName"] = o.SellerName, ["canceledAt"] = null, ["canceledByName"] = null, ["cancelReason"] = null,
            ["cashRefundCents"] = 0, ["serviceCents"] = o.ServiceCents, ["coverCents"] = o.CoverCents,
            ["tableNumber"] = m.IsTabs ? null : acc.TableNumber, ["tabNumber"] = m.IsTabs ? acc.TableNumber : null,
            ["waiterName"] = acc.WaiterName, ["counter"] = false,
            ["items"] = new JsonArray(lines.Select(l => (JsonNode)new JsonObject
            {
                // Quantity is written as a JSON double. promotionId appears only when the line
                // actually received a promo discount.
                ["line"] = l.Line, ["productId"] = l.Item.ProductId, ["description"] = l.Item.Description,
                ["quantity"] = (double)l.Quantity, ["unitPriceCents"] = l.Item.UnitPriceCents, ["discountCents"] = l.Discount,
                ["promoDiscountCents"] = l.Promo, ["promotionId"] = l.Promo > 0 ? l.Item.PromotionId : null,
                ["totalCents"] = l.Total, ["comboName"] = null, ["comboDiscountCents"] = 0,
            }).ToArray()),
            ["payments"] = new JsonArray(payments.Select(p => (JsonNode)new JsonObject
            {
                // A null change is written as 0.
                ["method"] = p.Method, ["amountCents"] = p.AmountCents, ["receivedCents"] = p.ReceivedCents,
                ["changeCents"] = p.ChangeCents ?? 0, ["dueDate"] = null, ["paymentMethodId"] = p.PaymentMethodId, ["methodName"] = p.MethodName,
            }).ToArray()),
            ["receiptCustomer"] = null, ["provisional"] = true,
        };
    }

    /// Legacy sales (created before the document existed): compact reconstruction.
    private static JsonObject SaleJson(ModuleState m, OrderRow o) => o.HubSale is { } d
        ? (JsonObject)d.DeepClone()
        : new JsonObject
        {
            ["id"] = o.Id, ["number"] = o.Number, ["status"] = o.Status, ["createdAt"] = Iso(o.CreatedAt),
            ["totalCents"] = o.TotalCents, ["serviceCents"] = o.ServiceCents, ["coverCents"] = o.CoverCents, ["sellerName"] = o.SellerName,
            ["items"] = new JsonArray(), ["payments"] = new JsonArray(m.Payments.Values.Where(p => p.OrderId == o.Id).OrderBy(p => p.Line)
                .Select(p => (JsonNode)new JsonObject { ["method"] = p.Method, ["amountCents"] = p.AmountCents, ["receivedCents"] = p.ReceivedCents, ["changeCents"] = p.ChangeCents ?? 0, ["paymentMethodId"] = p.PaymentMethodId, ["methodName"] = p.MethodName }).ToArray()),
        };

    /// Pay response: account (with my deposits) + what was charged. <paramref name="depositId"/>
    /// set when the result is an idempotent replay (return that very deposit).
    private JsonObject PayResult(Ctx ctx, string id, JsonObject sale, string? depositId)
    {
        // The full account card is reloaded, so the response reflects the state after the payment.
        var card = LoadAccount(ctx, id);
        // The deposit is looked up by id in the card's deposits and cloned, because a JsonNode can
        // only have one parent and the card is also placed in the result. A missing id yields a
        // null deposit.
        JsonNode? dep = depositId == null ? null : card["deposits"]!.AsArray().FirstOrDefault(d => d?["id"]?.GetValue<string>() == depositId)?.DeepClone(); return new JsonObject { ["account"] = card, ["sale"] = sale, ["deposit"] = dep, ["offline"] = true };
    }

    /// Sale line grouping: same product, unit price and promotion, separated rows alone;
    /// mirror of HubShare.TablesRules.js and POS's vaSaleGroupKey.
    internal static string SaleGroupKey(ItemRow l)
        => $"{l.ProductId}:{l.UnitPriceCents.ToString(CultureInfo.InvariantCulture)}:{l.PromotionId ?? ""}{(l.Separate ? ":" + l.Id : "")}";

    /// <summary>
    /// Read-only: it validates visibility and the active state, then returns only the Preview part
    /// of Quote without touching any row.
    /// </summary>
    private static JsonObject PayPreview(Ctx ctx, string id, PreviewInput b)
    {
        var m = ctx.M;
        var acc = m.Accounts[id];
        // A missing account and a hidden account both answer 404.
        if (acc == null || !ctx.Visible(acc)) throw new HubTablesException(404, "not_found");
        if (!acc.Active) throw Finished();
        return Quote(m, acc, b.Mode, b.Items, b.CoverPeople, b.DiscountCents).Preview;
    }

    /// <summary>
    /// Lists merged accounts that are still attached to a live root, ordered by number and then by
    /// id.
    /// </summary>
    private static JsonArray MergedNumbersJson(ModuleState m) => new(
        m.Accounts.Values
            .Where(a => a.Status == "merged" && a.UnmergedAt == null)
            .Select(a => new { Acc = a, Root = MergeRoot(m, a) })
            .Where(x => x.Root != null)
            .OrderBy(x => x.Acc.TableNumber)
            .ThenBy(x => x.Acc.Id, StringComparer.Ordinal)
            .Select(x => (JsonNode)new JsonObject { ["accountId"] = x.Acc.Id, ["number"] = x.Acc.TableNumber, ["intoAccountId"] = x.Root!.Id, ["intoNumber"] = x.Root.TableNumber })
            .ToArray());

    /// <summary>
    /// Everything that reads Roster, including HasAccess and DeviceAllows, throws 503 until the
    /// roster delegate returns a value.
    /// </summary>
    private HubRoster Roster => _roster() ?? throw new HubTablesException(503, "hub_not_ready");
    private bool HasAccess(string module) => Roster.Company.Modules.Contains(module);
    /// <summary>
    /// An unknown device id passes null modules to DeviceModules.Allows.
    /// </summary>
    private bool DeviceAllows(HubActor actor, string module)
        => DeviceModules.Allows(Roster.Devices.FirstOrDefault(d => d.Id == actor.DeviceId)?.Modules, module);

    /// Active human members who may receive handoffs (waiter+ or owner): id/name/role.
    internal IReadOnlyList<(string UserId, string Name, string Role)> Waiters(Ctx ctx)
    {
        // Callers below level 1 get an empty list.
        if (ctx.Level < 1) return Array.Empty<(string, string, string)>();
        // Service members are excluded. Owners qualify at any level, others need Waiter level in
        // this module. Results are sorted ordinally by name and then by user id.
        return Roster.Members
            .Where(m => m.Status == "active" && m.Role != "service"
                && (m.Role == "owner" || m.Level(ctx.M.Module) >= HubModuleLevel.Waiter))
            .Select(m => (m.UserId, HubActor.UserName(m), m.Role)).OrderBy(w => w.Item2, StringComparer.Ordinal).ThenBy(w => w.Item1, StringComparer.Ordinal).ToList();
    }

    // ======================= account lifecycle =======================

    /// Account visible to the caller (404 otherwise).
    private static AccountRow Lock(Ctx ctx, string id)
    {
        // Only visibility is checked here; callers that need an active account check that
        // separately.
        var acc = ctx.M.Accounts[id];
        if (acc == null || !ctx.Visible(acc)) throw new HubTablesException(404, "not_found");
        return acc;
    }

    private static HubTablesException Finished() => new(409, "table_finished");

    private static HubTablesException IdConflict() => new(409, "id_conflict");

    /// Every mutation puts the account in the outbox and marks changes for the quick refresh.
    private static void Touch(Ctx ctx, AccountRow a)
    {
        // Each mutation raises Version by one and stamps time and user before the row is recorded.
        a.Version++;
        a.UpdatedAt = ctx.Now;
        a.UpdatedBy = ctx.Me;
        ctx.M.Touch(ctx.M.Accounts, a);
        ctx.Accounts.Add(a.Id);
    }

    /// <summary>
    /// Counts active tabs linked to the table, always from the tabs module.
    /// </summary>
    private int ActiveLinks(string tableId) => _tabs.Accounts.Values.Count(t => t.LinkedTableId == tableId && t.Active);
    private bool LinkOk(string tableId)
    {
        // When the tables module is loaded the live table account must be active; otherwise the
        // linked-table snapshot must be open, prebill or closed.
        if (_tables.Loaded) { var ta = _tables.Accounts[tableId]; return ta != null && ta.Active; }
        var t = _tabs.LinkedTables[tableId];
        return t != null && t.Status is "open" or "prebill" or "closed";
    }

    /// Change active-account status (POS applyStatusTransition): Finished is terminal for tabs
    /// too (and for tables into paid/canceled/merged; reopening back to open is allowed);
    /// paid/canceled/merged only from the right state; reason mandatory for canceled.
    private void SetStatus(Ctx ctx, AccountRow a, string status, string? reason = null, string? mergedInto = null)
    {
        // Finished accounts throw even when the requested status equals the current one.
        if (!a.Active) throw Finished();
        if (status != a.Status)
        {
            // Only in the tables module: a table with active linked tabs cannot become paid,
            // canceled or merged.
            if (!ctx.M.IsTabs && (status == "paid" || status == "canceled" || status == "merged") && ActiveLinks(a.Id) > 0)
                throw new HubTablesException(409, "table_has_tabs");
            // Reopening needs manage rights or the module's unlock policy equal to 1.
            if (status == "open" && !ctx.Manage && ctx.Actor.Policy(ctx.M.Policy("unlock")) != 1)
                throw new HubTablesException(403, "unlock_not_allowed");
            if (status == "paid")
            {
                var d = Due(ctx.M, a);
                // Paid requires no open quantity, no cover left and a deposit balance of exactly
                // 0.
                if (d.OpenQty > 0 || d.CoverLeft > 0 || d.DepositsCents != 0)
                    throw new HubTablesException(409, "table_not_paid");
            }
            if (status == "canceled")
            {
                var d = Due(ctx.M, a);
                // Cancel requires an empty account: no open quantity, no deposits and no completed
                // order.
                if (d.OpenQty > 0 || d.DepositsCents != 0 || ctx.M.Orders.Values.Any(o => o.AccountId == a.Id && o.Status == "completed"))
                    throw new HubTablesException(409, "table_not_empty");
                reason = reason?.Trim();
                // The reason is trimmed first, so whitespace alone or fewer than 3 characters
                // answers 400.
                if (string.IsNullOrEmpty(reason) || reason.Length < 3) throw new HubTablesException(400, "reason_required");
                a.CancelReason = reason;
            }
            if (status == "closed")
            {
                // ClosedAt keeps its first value if the account is closed again.
                a.ClosedAt ??= ctx.Now;
            }
            if (status == "merged") a.MergedInto = mergedInto;
            a.Status = status;
            a.StatusAt = ctx.Now;
        }

        // Runs even when the status did not change, so an unchanged call still bumps the version.
        Touch(ctx, a);
    }

    /// Number of active accounts in the module.
    private static int ActiveCount(ModuleState m) => m.Accounts.Values.Count(a => a.Active);

    /// São Paulo business day (fixed UTC-3; mirror of HubShare.TablesRules.js spDate): when
    /// daily_reset is on, tab numbers restart per day.
    internal static string SpDate(DateTimeOffset at)
        => at.ToUniversalTime().AddHours(-3).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    private static int NextTabNumber(Ctx ctx)
    {
        var m = ctx.M;
        var c = m.CountersRow;
        var day = SpDate(ctx.Now);
        // Numbering starts over at 0 when daily reset is on (the default without settings) and the
        // stored day differs; otherwise it continues from the last number.
        var last = (m.SettingsRow?.DailyReset ?? true) && c.TabDay != day ? 0 : c.TabNumber ?? 0;
        // Numbers of merged accounts still attached to a root also count as taken.
        var taken = m.Accounts.Values.Where(a => a.Active).Select(a => a.TableNumber).ToHashSet();
        taken.UnionWith(m.Accounts.Values.Where(a => a.Status == "merged" && a.UnmergedAt == null && MergeRoot(m, a) != null).Select(a => a.TableNumber));
        // MaxNumber+1 tries with wraparound cover every number from 1 to MaxNumber. Example with
        // MaxNumber 99: last 99 gives 1 next. If every number is taken, it throws 409 table_limit.
        for (var i = 0; i <= MaxNumber; i++)
        {
            last = last >= MaxNumber ? 1 : last + 1;
            // The chosen number and its day are saved together, so the day check at the next call
            // works.
            if (!taken.Contains(last)) { c.TabNumber = last; c.TabDay = day; m.Touch(m.Counters, c); return last; }
        }
        throw new HubTablesException(409, "table_limit", new JsonObject { ["max"] = MaxNumber });
    }

    /// Next sequential number from the module's counters: the ticket counter or the account counter.
    private static int NextNumber(Ctx ctx, bool ticket)
    {
        var c = ctx.M.CountersRow;
        // Pre-increment makes 1 the first number from a zero counter; tickets and accounts use
        // separate counters.
        var next = ticket ? ++c.Ticket : ++c.Account;
        ctx.M.Touch(ctx.M.Counters, c);
        return next;
    }
}
