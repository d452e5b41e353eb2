/*
 * Works out what an account owes for a payment and records that payment. Quote takes the account's
 * open items, either all of them or the requested quantities per group key, oldest first. It
 * spreads the item and manual discounts over sale lines, adds service on the non-exempt amount and
 * a per-person cover charge, then uses the account's deposits oldest first to get the amount still
 * due. Pay replays earlier results by request id, checks the receive permission and locks the
 * account. In discount-amount mode it stores a deposit and may close the sale at once; otherwise
 * it validates the payments through PaymentLines before Sell.
 */
using System.Text.Json.Nodes;

namespace Belbeza.Core.Hub;

public sealed partial class HubTablesEngine
{
    // ─── quote / resolução de itens ─────────────────────────────────────

    /// <summary>Valor devido da conta: itens escolhidos, serviço, couvert POR PESSOA e depósitos já feitos pelo pagador.</summary>
    internal static PayQuote Quote(ModuleState m, AccountRow acc, string mode,
        IReadOnlyList<(string Key, decimal Qty)>? items, int? coverPeopleIn, long? discountIn)
    {
        string aid = acc.Id;
        // Ordering by creation time and then line means requested quantities are drawn from the
        // oldest rows first.
        var open = m.Items.Values
            .Where(i => i.AccountId == aid && i.Open > 0)
            .OrderBy(i => i.CreatedAt).ThenBy(i => i.Line).ToList();

        var chosen = new List<(ItemRow Item, decimal Qty)>();
        if (mode == "all")
        {
            // In "all" mode each open item is taken in its full open quantity.
            foreach (var i in open) chosen.Add((i, i.Open));
        }
        else
        {
            // In any other mode each requested key is filled from the matching open items, taking
            // from one row after another until the wanted quantity is met.
            foreach (var (key, want) in items!)
            {
                decimal left = want;
                foreach (var i in open)
                {
                    if (left <= 0) break;
                    if (GroupKey(i) != key) continue;
                    // The same row can match several requests, so whatever earlier requests took
                    // is subtracted. Example: a row with 3 open and two requests of 2 for its key.
                    // The first takes 2, the second takes only 1 and is left wanting 1.
                    decimal already = chosen.Where(a => a.Item.Id == i.Id).Sum(a => a.Qty);
                    decimal q = Round3(Math.Min(left, i.Open - already));
                    if (q <= 0) continue;
                    chosen.Add((i, q));
                    left = Round3(left - q);
                }
                // A key that its open items cannot fully cover fails the whole quote and reports
                // that key.
                if (left > 0)
                    throw new HubTablesException(409, "quantity_unavailable",
                        new JsonObject { ["key"] = key });
            }
        }
        if (chosen.Count == 0)
            throw new HubTablesException(409, "nothing_to_pay");
        // Pizza items can only be paid in whole units.
        if (chosen.Any(a => a.Item.Pizza is not null && a.Qty != decimal.Truncate(a.Qty)))
            throw Input.Invalid("items", "invalid_body");

        // Merges the several takes of one row back into a single quantity per item id.
        var pieces = chosen.GroupBy(a => a.Item.Id, StringComparer.Ordinal)
            .Select(g => (Item: g.First().Item, Qty: Round3(g.Sum(a => a.Qty)))).ToList();

        // Rateio item a item PRIMEIRO: o desconto manual cabe no PAGÁVEL de ESTA venda
        // (contas acumulativas fazem o mesmo item aparecer várias vezes).
        var itemShare = pieces.ToDictionary(x => x.Item.Id,
            x => x.Item.DiscountShare(x.Qty), StringComparer.Ordinal);
        // Rows with the same sale group key become one receipt line with summed quantity, promo
        // and item-discount shares.
        var renderPieces = pieces.GroupBy(x => SaleGroupKey(x.Item), StringComparer.Ordinal)
            .Select(g => (Item: g.First().Item, Qty: Round3(g.Sum(x => x.Qty)),
                PromoC: g.Sum(x => x.Item.PromoOf(x.Qty)), ItemC: g.Sum(x => itemShare[x.Item.Id]))).ToList();
        // Each cap is what the line can still absorb of the manual discount. Example: gross 3000,
        // promo 500, item share 200 gives a cap of 2300.
        var lineCaps = renderPieces.Select(g =>
            LineGross(g.Qty, g.Item.UnitPriceCents) - g.PromoC - g.ItemC).ToList();
        long requestedDiscount = discountIn ?? 0;
        // A null from Allocate means the requested discount does not fit within the caps.
        long[] manual = Sales.Discounts.Allocate(requestedDiscount, lineCaps)
            ?? throw new HubTablesException(400, "discount_too_high");
        var lines = renderPieces.Select((g, n) =>
        {
            long gross = LineGross(g.Qty, g.Item.UnitPriceCents);
            long appliedTotal = g.PromoC + g.ItemC + manual[n];
            // Checks each line again so that promo, item share and manual share never exceed its
            // gross.
            if (appliedTotal > gross)
                throw new HubTablesException(400, "discount_too_high", new JsonObject { ["line"] = n + 1 });
            return new SaleLine(n + 1, g.Item, g.Qty, gross, Math.Min(g.PromoC, appliedTotal), appliedTotal)
            {
                ItemDiscount = g.ItemC
            };
        }).ToList();
        // Rateios revalidam a origem autoritativa do item: o cliente não escolhe a fração.
        long itemsC = lines.Sum(l => l.Total), itemDiscC = lines.Sum(l => l.ItemDiscount);
        // The service-exempt amount is rebuilt from gross minus promo and item shares, without the
        // manual discount.
        long exemptC = pieces.Where(x => x.Item.ServiceExempt)
            .GroupBy(x => SaleGroupKey(x.Item), StringComparer.Ordinal)
            .Sum(g => LineGross(Round3(g.Sum(x => x.Qty)), g.First().Item.UnitPriceCents)
                - g.Sum(x => x.Item.PromoOf(x.Qty) + itemShare[x.Item.Id]));
        // Service is in basis points. Example: items 10000, exempt 2000, ServiceBp 1000 gives 8000
        // × 1000 / 10000 = 800.
        long service = acc.ServiceEnabled
            ? Round(Math.Max(itemsC - exemptC, 0) * acc.ServiceBp / 10000m) : 0;

        // Choosing every open unit in items mode counts as paying everything too.
        bool payEverything = mode == "all" ||
            chosen.Sum(a => a.Qty) >= open.Sum(i => i.Open);

        var due = Due(m, acc);
        // Paying everything charges all remaining cover people. Otherwise the requested count is
        // used, null counts as zero, and the result is capped at CoverLeft.
        int share = payEverything
            ? due.CoverLeft
            : Math.Min(coverPeopleIn ?? 0, due.CoverLeft);
        long cover = share * acc.CoverCents;   // couvert é POR PESSOA: cada um paga o seu

        long total = itemsC + service + cover;

        // Depósitos do pagador — mesma regra do pedido.
        var deps = new List<DepositUse>();
        long meusRest = total;
        // Each of this account's deposits gives its unused remainder until the total is covered.
        // Example: total 5000, a deposit of 3000 with 1000 used and one of 4000. They give 2000
        // and 3000, leaving 0 due.
        foreach (var d in m.Deposits.Values.Where(d => d.AccountId == aid).OrderBy(d => d.CreatedAt))
        {
            if (meusRest <= 0) break;
            long rem = d.AmountCents - DepositUsed(m, d.Id);
            if (rem <= 0) continue;
            long use = Math.Min(rem, meusRest);
            deps.Add(new DepositUse(d, use));
            meusRest -= use;
        }

        // Pedido da cara BASE; o desconto vira LINHA, sem mascarar preço.
        var basis = new JsonObject
        {
            ["itemsCents"] = itemsC + requestedDiscount,
            ["discountCents"] = requestedDiscount,
            ["itemDiscountCents"] = itemDiscC,
            ["exemptCents"] = exemptC,
            ["serviceCents"] = service,
            ["coverPeople"] = share,
            ["coverCents"] = cover,
            ["depositsUsedCents"] = total - meusRest,
            ["dueCents"] = meusRest,
            ["paysEverything"] = payEverything
        };
        return new PayQuote(chosen, lines, itemsC, service, share, cover, deps, meusRest, basis,
            payEverything, itemShare);
    }

    static string? MethodName(IReadOnlyList<Api.PaymentMethodConfig>? methods,
        string? id, string method, bool deposit)
    {
        // No catalog id or no catalog means no display name and no check.
        if (id is null || methods is null)
        {
            return null;
        }

        var exact = methods.FirstOrDefault(x => string.Equals(x.Id, id, StringComparison.OrdinalIgnoreCase));
        // The id must match case-insensitively and have the same base method. Only deposits also
        // require the entry to be active.
        if (exact is null || exact.Base != method || (deposit && !exact.Active))
        {
            throw new HubTablesException(400, "payment_method_invalid");
        }

        return exact.Name;
    }

    // ─── pagar (pedidos e depósitos na mesma mesa) ───────────────────────

    HubTablesResponse Pay(Ctx ctx, string id, PayContext pc)
    {
        var pay = pc.Input;
        var m = ctx.M;
        var methods = pc.Methods;
        // A repeated request id returns the stored sale or deposit with 200 and without logging,
        // so retries create nothing new.
        var existingOrder = m.Orders.Values.FirstOrDefault(o => o.RequestId == pay.RequestId);
        if (existingOrder is not null)
        {
            ctx.Logged = false;
            return Ok(PayResult(ctx, id, SaleJson(m, existingOrder), null), 200);
        }
        var existingDeposit = m.Deposits.Values.FirstOrDefault(d => d.RequestId == pay.RequestId);
        if (existingDeposit is not null)
        {
            ctx.Logged = false;
            return Ok(PayResult(ctx, id, null, existingDeposit.Id), 200);
        }
        // Dinheiro na CAIXA (e pagar a própria mesa no salão) não exige "Receber na mesa": o atendente finaliza aqui.
        if (!ctx.Manage && ctx.Actor.Policy(m.Policy("receive")) != 1)
            throw new HubTablesException(403, "receive_not_allowed");
        // The account is locked before any change, and finished accounts are rejected.
        var acc = Lock(ctx, id);
        if (!acc.Active) throw Finished();

        if (pay.Mode == DiscountAmount)
        {
            // Abatimento: adianta valor na mesa sem fiscalizar — registra o depósito real e,
            // SE com isso a conta zera e o usuário pode vender, FECHA E EMITE NO CAIXA de uma vez
            // (uma acção só).
            var p = pay.Payments![0];
            // The deposit id comes from the client when given, otherwise a new time-based id from
            // ctx.Now.
            string depId = pay.DepositId ?? Uuid7.New(ctx.Now);
            long amt = p.AmountCents!.Value;
            // Nunca maior que o devido da conta acumulada.
            var di = Due(m, acc);
            // A deposit can never exceed the account's current due amount.
            if (amt > di.DueCents)
                throw new HubTablesException(400, "amount_above_due", new JsonObject { ["dueCents"] = di.DueCents });
            // Método do catálogo; "cash" exige valor recebido suficiente
            string? methodName = MethodName(methods, p.PaymentMethodId, p.Method, true);
            // A missing received amount counts as exact cash, giving zero change.
            if (p.Method == CashModule && (p.ReceivedCents ?? amt) < amt)
                throw new HubTablesException(400, "insufficient_payment");
            string? sessionId = CashSessionOf(ctx);
            // ID de depósito já existente: rejeita em vez de sobrescrever.
            if (m.Deposits.Rows.ContainsKey(depId)) throw IdConflict();
            var d = new DepositRow
            {
                Id = depId, AccountId = id, Method = p.Method, AmountCents = amt,
                ReceivedCents = p.Method == CashModule ? p.ReceivedCents : null,
                ChangeCents = p.Method == CashModule ? (p.ReceivedCents ?? amt) - amt : 0,
                PaymentMethodId = p.PaymentMethodId, MethodName = methodName,
                CashSessionId = sessionId,
                RequestId = pay.RequestId, CreatedAt = ctx.Now, CreatedBy = ctx.Me,
                CreatedByName = HubActor.ActorName(ctx.Member)
            };
            // Storing the deposit, marking the account as touched and reopening it must happen
            // before the due amount is recomputed below.
            m.Touch(m.Deposits, d);
            ctx.Accounts.Add(id);
            ctx.Body["depositId"] = depId;   // a auditoria deste backup aponta para o depósito
            ReopenAfterPartial(ctx, acc);
            OrderRow? sale = null;
            // Com o módulo de venda ativo: fecha e emite. Sem ele, só registra o depósito.
            if (HasAccess("pos"))
            {
                var dueNow = Due(m, acc);
                // The sale is closed only when deposits bring the due amount to zero while open
                // items remain.
                if (dueNow.DueCents == 0 && dueNow.OpenQty > 0)
                {
                    var final = Quote(m, acc, "all", null, null, null);
                    // A full quote without discount or cover input must also leave nothing due.
                    // The sale is then made with no payment lines, since deposits cover it.
                    if (final.Rest == 0)
                    {
                        string orderId = pay.SaleId ?? Uuid7.New(ctx.Now);
                        ctx.Body["saleId"] = orderId;   // auditoria deste backup aponta para a venda
                        sale = Sell(ctx, acc, final, new List<(PayPayment P, long Amt)>(), orderId, orderId, methods);
                    }
                }
            }
            return Ok(PayResult(ctx, id, sale is null ? null : SaleJson(m, sale), depId), 201);
        }

        // Ordinary payments need the point-of-sale module active.
        if (!HasAccess("pos")) throw new HubTablesException(403, "module_inactive");
        // Any mode other than "items" is quoted as "all".
        var q = Quote(m, acc, pay.Mode == "items" ? "items" : "all", pay.Items, pay.CoverPeople, pay.DiscountCents);
        // Deposits used plus payments given may total at most 20 entries.
        if (q.Deposits.Count + pay.Payments!.Count > 20)
            throw new HubTablesException(400, "payment_mismatch");
        // When deposits leave nothing due, no payments may be sent.
        var lines = q.Rest > 0 ? PaymentLines(pay.Payments, q.Rest, pay.CustomerId) : new List<(PayPayment P, long Amt)>();
        if (q.Rest == 0 && pay.Payments.Count > 0)
            throw new HubTablesException(400, "payment_mismatch");
        // Credit and identified customers are refused in this offline path, after PaymentLines has
        // already validated the amounts.
        if (pay.CustomerId is not null || pay.Payments.Any(p => p.Method == "credit"))
            throw new HubTablesException(503, "not_supported_offline", new JsonObject
            {
                ["message"] = "Fiado e cliente identificado na venda precisam de internet. Receba em outra forma ou aguarde a conexão voltar."
            });
        // The order id is the client's when given and is written to the body for the audit trail.
        string sid = pay.OrderId ?? Uuid7.New(ctx.Now);
        ctx.Body["orderId"] = sid;   // a auditoria do backup "orders" aponta para a venda
        var order = Sell(ctx, acc, q, lines, sid, pay.RequestId, methods);
        return Ok(PayResult(ctx, id, SaleJson(m, order), null), 201);
    }

    // A conta fica aberta depois de um pagamento parcial (pode receber mais itens).
    static void ReopenAfterPartial(Ctx ctx, AccountRow acc)
    {
        // Inactive accounts are left alone. The status and its timestamp change only when the
        // account was not already open, but the account is always touched.
        if (!acc.Active) return;
        if (acc.Status != "open") { acc.Status = "open"; acc.StatusAt = ctx.Now; }
        Touch(ctx, acc);
    }

    static List<(PayPayment P, long Amt)> PaymentLines(IReadOnlyList<PayPayment> input, long total, string? customerId)
    {
        // With several payments each one must state its amount; a single payment without an amount
        // takes the whole total.
        if (input.Count > 1 && input.Any(p => p.AmountCents is null))
            throw new HubTablesException(400, "payment_mismatch");
        var lines = input.Select(p => (P: p,
            Amt: input.Count == 1 ? p.AmountCents ?? total : p.AmountCents!.Value)).ToList();
        // Amounts must add up exactly. Example: total 5000 accepts 3000 cash plus 2000 card, but
        // not 3000 plus 1500.
        if (lines.Sum(l => l.Amt) != total)
            throw new HubTablesException(400, "payment_mismatch");
        // At most one cash line and one credit line are allowed.
        if (lines.Count(l => l.P.Method == CashModule) > 1 || lines.Count(l => l.P.Method == "credit") > 1)
            throw new HubTablesException(400, "payment_mismatch");
        foreach (var (p, amt) in lines)
        {
            // Cash must be received in at least the line amount, and credit needs a customer.
            if (p.Method == CashModule && (p.ReceivedCents ?? amt) < amt)
                throw new HubTablesException(400, "insufficient_payment");
            if (p.Method == "credit" && customerId is null)
                throw new HubTablesException(400, "customer_required");
        }
        return lines;
    }
}
