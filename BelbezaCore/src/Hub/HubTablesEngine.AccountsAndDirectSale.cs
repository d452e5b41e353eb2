/*
 * Runs account operations for the `tables` module (service fee per item, unmerge, finish, link,
 * cancel, tab numbering reset), the print ticket queue, and the Cash Module's offline direct sale.
 * Most account handlers `Lock` the account by id, reject inactive ones with `Finished`, change
 * rows through `Touch`, and return the reloaded account from `LoadAccount`. A direct sale loads
 * catalog data first, then runs `Sale` inside `CommitAsync`. When the Core confirms or rejects the
 * operation, `ForgetCash` removes the provisional copy by `requestId`. Several paths set
 * `ctx.Logged` to false, for example when nothing changed or a sale is repeated.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Hub;

/// <summary>
/// Execução local do módulo `tables` e da venda direta do Módulo de Caixa.
/// </summary>
public sealed partial class HubTablesEngine : IDisposable
{
    /// <summary>
    /// A true `enabled` turns the service fee back on for the listed items, and false exempts them.
    /// </summary>
    HubTablesResponse ItemsService(HubTablesEngine.Ctx ctx, string id, IReadOnlyList<string> itemIds, bool enabled)
    {
        var m = ctx.M;
        var a = Lock(ctx, id);
        if (!a.Active) throw Finished();
        // `ToList` resolves every id before anything changes, so one foreign or unknown item fails
        // the whole call with 404.
        var rows = itemIds.Select(x => { var r = m.Items[x]; if (r == null || r.AccountId != id) throw new HubTablesException(404, "not_found"); return r; }).ToList();
        // retirar a taxa é dano à conta, não cortesia do dono: sem waive_service cai em 403.
        if (!enabled && rows.Any(i => !i.ServiceExempt) && !ctx.Manage && ctx.Actor.Policy(m.Policy("waive_service")) != 1) throw new HubTablesException(403, "service_not_allowed");
        // a taxa de um item já pago (total ou em parte) não muda mais.
        var paid = rows.FirstOrDefault(i => i.ServiceExempt == enabled && i.PaidQty > 0);
        // Only items that would actually flip are checked here, so a paid item already in the
        // requested state does not block the call.
        if (paid != null) throw new HubTablesException(409, "item_paid", new JsonObject { ["itemId"] = paid.Id, ["message"] = ItemPaidMessage });
        var any = false;
        // An item flips only when `ServiceExempt == enabled`. For example, with enabled=false an
        // item with ServiceExempt=false becomes exempt.
        foreach (var i in rows.Where(i => i.ServiceExempt == enabled)) { i.ServiceExempt = !enabled; m.Touch(m.Items, i); any = true; }
        // The account is touched only when at least one item flipped.
        if (any) Touch(ctx, a); else ctx.Logged = false; // nada mudou
        // Exempting items lowers the total, so the remaining deposits are checked against the new
        // value.
        if (any && !enabled) DepositsWithinTotal(m, a);
        return Ok(LoadAccount(ctx, id));
    }

    /// <summary>
    /// Throws 409 when the remaining deposits exceed items plus service plus cover. For example,
    /// deposits 5000 against a total of 4500 fail with both numbers in the body. Inactive accounts,
    /// or accounts with no deposits left, return at once.
    /// </summary>
    private static void DepositsWithinTotal(ModuleState m, AccountRow a)
    {
        if (!a.Active) return;
        var deposits = DepositsLeft(m, a.Id);
        if (deposits <= 0) return;
        var due = Due(m, a);
        var total = due.ItemsCents + due.ServiceCents + due.CoverCents;
        if (total < deposits)
            throw new HubTablesException(409, "deposit_exceeds_due",
                new JsonObject { ["totalCents"] = total, ["depositsCents"] = deposits, ["message"] = DepositExceedsDueMessage });
    }

    /// <summary>
    /// Splits an account that was merged into `id` back out into a new account and moves that
    /// account's still-open items there.
    /// </summary>
    HubTablesResponse Unmerge(HubTablesEngine.Ctx ctx, string id, UnmergeInput b)
    {
        var m = ctx.M;
        var a = Lock(ctx, id);
        // The source must be one of the accounts merged into this target. That check comes before
        // the active check, so an unknown source gives 404 first.
        var source = MergedFrom(m, id).FirstOrDefault(x => x.Id == b.FromAccountId);
        if (source == null) throw new HubTablesException(404, "not_found");
        if (!a.Active) throw Finished();
        if (a.Status != "open") throw TargetLocked(a); // alvo em fechamento
        // Any completed order or any deposit on the target blocks the unmerge.
        var has = m.Orders.Values.Any(o => o.AccountId == id && o.Status == "completed")
            || m.Deposits.Values.Any(d => d.AccountId == id);
        if (has) throw new HubTablesException(409, "table_has_payments", new JsonObject { ["accountId"] = id });
        // Each item from the source moves with its full open quantity, oldest first and then by
        // line. Ids come from `b.Ids`, and a missing entry yields the tuple's default values.
        var moving = m.Items.Values.Where(i => i.AccountId == id && i.OriginAccountId == source.Id && i.Open > 0)
            .OrderBy(i => i.CreatedAt).ThenBy(i => i.Line).Select(i => new MoveItemInput(i.Id, i.Open, b.Ids.GetValueOrDefault(i.Id).Item1, b.Ids.GetValueOrDefault(i.Id).Item2)).ToList();
        // `BusyNumber` runs on the source table number before the source is stamped `UnmergedAt`,
        // and its result goes into `InsertAccount`.
        var iGestor = BusyNumber(ctx, source.TableNumber, null);
        source.UnmergedAt = ctx.Now;
        Touch(ctx, source);
        var waiter = ctx.SeeAll || source.WaiterId == ctx.Me ? source.WaiterId : ctx.Me; // reaproveitar a do origem só quando é minha ou posso vê-la toda — garçom nunca assume mesa de outro
        // The new account takes the table number, people, cover and customer from the source.
        // `Individual` is kept only in tabs mode.
        var newAccount = InsertAccount(ctx, b.NewAccountId ?? Uuid7.New(ctx.Now), Guid.NewGuid().ToString(),
            source.TableNumber, source.People, source.CoverPeople, waiter,
            m.IsTabs && (source.Individual ?? false), null, iGestor);
        newAccount.CustomerName = source.CustomerName; // a conta destacada não pode aparecer anônima na lista
        // The callback carries the origin number, module and account from the item each row was
        // moved from, or nulls when it was not moved.
        var moves = moving.Count == 0 ? new List<(string, string, string)>() : MoveItems(ctx, a, newAccount, moving,
            src =>
            {
                var origin = src.MovedFrom == null ? null : m.Items[src.MovedFrom];
                return (origin?.OriginNumber, origin?.OriginModule, origin?.OriginAccountId);
            });
        // Example: 6 people minus a source of 2 leaves 4. A source of 7 leaves 1, never 0. Cover
        // is then clamped to the range 0 through People.
        a.People = Math.Max(1, a.People - source.People);
        a.CoverPeople = Math.Min(Math.Max(0, a.CoverPeople - source.CoverPeople), a.People);
        Touch(ctx, a);
        ctx.Body["newAccountId"] = newAccount.Id;
        // Each tuple maps the old item id to its event id and the new item id.
        if (moves.Count > 0) ctx.Body["items"] = new JsonArray(moves.Select(d => (JsonNode)new JsonObject { ["itemId"] = d.Item1, ["eventId"] = d.Item2, ["newItemId"] = d.Item3 }).ToArray());
        return Ok(LoadAccount(ctx, id));
    }

    /// <summary>
    /// The status is set to paid before the cash check. The check requires an open cash session for
    /// the caller only when a completed order or a deposit exists.
    /// </summary>
    HubTablesResponse Finish(HubTablesEngine.Ctx ctx, string id)
    {
        var a = Lock(ctx, id);
        if (!a.Active) throw Finished();
        SetStatus(ctx, a, "paid", null, null);
        // com pagamento gravado, o fechamento exige caixa aberto
        if (ctx.M.Orders.Values.Any(o => o.AccountId == id && o.Status == "completed")
            || ctx.M.Deposits.Values.Any(d => d.AccountId == id))
            if (CashSessionFor(ctx.Me) == null) throw CashClosed();
        return Ok(LoadAccount(ctx, id));
    }

    /// <summary>
    /// A null `tableId` clears the link without checks. Relinking to the current id also skips the
    /// checks.
    /// </summary>
    HubTablesResponse Link(HubTablesEngine.Ctx ctx, string id, string? tableId)
    {
        var a = Lock(ctx, id);
        if (!a.Active) throw Finished();
        if (tableId != null && tableId != a.LinkedTableId && (!HasAccess("tables") || !HasAccess("tabs") || !LinkOk(tableId))) // trocar o anexo requer os dois módulos e um alvo válido; null zera o anexo
            throw new HubTablesException(400, "tab_link_invalid");
        a.LinkedTableId = tableId;
        // Copies the target table's id, number and status into `LinkedTables` when `_tables` holds
        // it.
        if (tableId != null) { var t = _tables.Accounts[tableId]; if (t != null) ctx.M.Touch(ctx.M.LinkedTables, new LinkedTableRow { Id = t.Id, TableNumber = t.TableNumber, Status = t.Status }); } // stub da mesa alvo espelhada
        // An individual tab always counts one person, and cover can never exceed people.
        if ((a.Individual ?? false) && a.People != 1) a.People = 1;
        if (a.CoverPeople > a.People) a.CoverPeople = a.People;
        Touch(ctx, a);
        return Ok(LoadAccount(ctx, id));
    }

    /// <summary>
    /// Resolves the table number to an id and rewrites `ctx.Body` so it carries `tableId` instead
    /// of `tableNumber` before delegating to `Link`.
    /// </summary>
    HubTablesResponse LinkNumber(HubTablesEngine.Ctx ctx, string id, int number)
    {
        if (!Lock(ctx, id).Active) throw Finished();
        var tableId = TableByNumber(number); ctx.Body.Remove("tableNumber"); ctx.Body["tableId"] = tableId;
        return Link(ctx, id, tableId);
    }

    static HubTablesResponse ResetNumbering(HubTablesEngine.Ctx ctx)
    {
        // Restarts the tab counter at 0 and stamps the current day from `SpDate`.
        var c = ctx.M.CountersRow; c.TabNumber = 0; c.TabDay = SpDate(ctx.Now); ctx.M.Touch(ctx.M.Counters, c);
        return Ok(new JsonObject { ["ok"] = true });
    }

    /// <summary>
    /// Same shape as `Finish`, but marks the account canceled with the given reason and makes no
    /// cash check.
    /// </summary>
    HubTablesResponse CancelAccount(HubTablesEngine.Ctx ctx, string id, string? reason)
    {
        var a = Lock(ctx, id);
        if (!a.Active) throw Finished();
        SetStatus(ctx, a, "canceled", reason, null);
        return Ok(LoadAccount(ctx, id));
    }

    // ── fila de impressão ────────────────────────────────────────

    static HubTablesResponse Claim(HubTablesEngine.Ctx ctx, IReadOnlyList<string> stationIds, string device)
    {
        var m = ctx.M;
        // Tickets created 12 hours or more before now are never claimed by this call.
        var cutoff = ctx.Now.AddHours(-12);
        // o que ainda não saiu no prazo; o cortado fica fora do lote
        var batch = m.Tickets.Values
            .Where(t => stationIds.Contains(t.StationId) && !t.ClaimedAt.HasValue && t.CreatedAt > cutoff)
            .OrderBy(t => t.CreatedAt).ThenBy(t => t.Number).Take(20).ToList();
        foreach (var t in batch)
        {
            t.ClaimedAt = ctx.Now;
            t.ClaimedBy = device;
            m.Touch(m.Tickets, t);
        }
        // Claims are not logged, even though the tickets were touched.
        ctx.Logged = false;
        return Ok(new JsonArray(batch.Select(t => (JsonNode)TicketJson(m, t)).ToArray()));
    }

    /// <summary>
    /// Repeat calls, or an unknown id, still answer ok and only skip the log.
    /// </summary>
    static HubTablesResponse TicketDone(HubTablesEngine.Ctx ctx, string id)
    {
        var m = ctx.M;
        var t = m.Tickets[id];
        if (t != null && !t.DoneAt.HasValue) { t.DoneAt = ctx.Now; m.Touch(m.Tickets, t); }
        else ctx.Logged = false;
        return Ok(new JsonObject { ["ok"] = true });
    }

    /// <summary>
    /// Example: quantity 1.5 becomes 1500 before `book.Best` runs.
    /// </summary>
    internal static PromoMatch BestPromotion(PromotionBook book, string productId, decimal quantity, long price, DateTimeOffset now) =>
        // quantidade em milésimos, como a linha de venda grava.
        book.Best(productId, Round(quantity * 1000), price, now);

    /// <summary>Reconhece a rota da venda direta do Módulo de Caixa.</summary>
    public static bool IsSaleRoute(string method, string path) =>
        string.Equals(method, "POST", StringComparison.OrdinalIgnoreCase) &&
        path == "/api/app/sales";

    /// <summary>
    /// Catalog products and payment methods are fetched before the commit. The commit demands level
    /// 2 in `pos` or in `SalesModule`.
    /// </summary>
    async System.Threading.Tasks.Task<HubTablesResponse> DispatchSaleAsync(HubActor actor, HubTablesEngine.Route r, CancellationToken ct)
    {
        if (!r.Is("POST")) throw new HubTablesException(404, "not_found");
        var body = SaleBody.Parse(Body(r));
        var view = await _catalog.ViewAsync(body.Items.Select(x => x.ProductId).OfType<string>().Distinct().ToList(), ct).ConfigureAwait(false);
        var methods = await _catalog.PaymentMethodsAsync(ct).ConfigureAwait(false);
        HubOp? op = null;
        var response = await CommitAsync(actor, _tables, r, () =>
        {
            if (actor.Level("pos") < 2 && actor.Level(SalesModule) < 2) throw new HubTablesException(403, "forbidden");
        }, ctx => Sale(ctx, body, view, methods), CashModule, false, ct, true, o => op = o).ConfigureAwait(false);
        // A null `op` means no queued operation was captured, so the response goes back as is.
        if (op == null) return response;
        var requestId = body.RequestId;
        // Once confirmed, the local provisional sales with this `requestId` are dropped.
        return await ConfirmedAsync(response, op, null, ct, _ => ForgetCash(c =>
        {
            foreach (var row in c.Sales.Values.Where(s => s.RequestId == requestId).ToList()) c.Remove(c.Sales, row.Id);
        })).ConfigureAwait(false);
    }

    /// <summary>
    /// Records an offline, provisional sale in the cash state and returns it as JSON.
    /// </summary>
    HubTablesResponse Sale(HubTablesEngine.Ctx ctx, SaleBody b, HubCatalogView view, IReadOnlyList<PaymentMethodConfig> methods)
    {
        var existing = _cash.Sales.Values.FirstOrDefault(s => s.RequestId == b.RequestId);
        // A repeated `RequestId` returns the stored sale with 200 instead of creating another.
        if (existing != null) { ctx.Logged = false; return new HubTablesResponse(200, existing.Sale); }
        if (!HasAccess("pos")) throw new HubTablesException(403, "module_inactive");
        // A sale is refused with 503 when it names a customer or any payment uses credit.
        var credit = b.CustomerId != null || b.Payments.Any(p => p.Method == "credit");
        if (credit) throw new HubTablesException(503, "not_supported_offline", new JsonObject
        {
            ["message"] = "Fiado e cliente identificado na venda precisam de internet. Receba em outra forma ou aguarde a conexão voltar.",
        });

        // A zero or negative total produces no payment lines.
        List<(PayPayment Payment, long Amount)> lines = b.TotalCents > 0
            ? PaymentLines(b.Payments, b.TotalCents, null)
            : new List<(PayPayment Payment, long Amount)>();
        var sessionId = CashSessionOf(ctx);
        // For cash, change is received minus amount: receiving 5000 on 4200 gives 800. Without
        // `ReceivedCents` the change is 0. Other methods have null received and 0 change.
        var payments = lines.Select(l => new CashSalePayment
        {
            Method = l.Payment.Method,
            AmountCents = l.Amount,
            ReceivedCents = l.Payment.Method == "cash" ? l.Payment.ReceivedCents : null,
            ChangeCents = l.Payment.Method == "cash" ? (l.Payment.ReceivedCents ?? l.Amount) - l.Amount : 0,
            PaymentMethodId = l.Payment.PaymentMethodId,
            MethodName = MethodName(methods, l.Payment.PaymentMethodId, l.Payment.Method, false),
        }).ToList();
        var saleId = Uuid7.New(ctx.Now);
        // The sale number stays 0, and `provisional` and `offline` are both true until the Core
        // confirms.
        var sale = new JsonObject
        {
            ["id"] = saleId,
            ["number"] = 0,
            ["status"] = "completed",
            ["createdAt"] = Iso(ctx.Now),
            ["customerId"] = null,
            ["customerName"] = null,
            ["subtotalCents"] = b.SubtotalCents,
            ["discountCents"] = b.DiscountCents,
            ["promoDiscountCents"] = 0,
            ["totalCents"] = b.TotalCents,
            ["itemsCount"] = b.Items.Count,
            ["sellerName"] = HubActor.UserName(ctx.Member),
            ["canceledAt"] = null,
            ["canceledByName"] = null,
            ["cancelReason"] = null,
            ["cashRefundCents"] = 0,
            ["counter"] = b.Counter,
            ["items"] = new JsonArray(b.Items.Select((x, n) => (JsonNode)new JsonObject
            {
                // Lines are numbered from 1. The description comes from the catalog view when the
                // product is found there, and from `ItemLabel` otherwise.
                ["line"] = n + 1,
                ["productId"] = x.ProductId,
                ["description"] = x.ProductId != null && view.Products.TryGetValue(x.ProductId, out var p) ? p.Description : ItemLabel(x.Kind),
                ["quantity"] = (double)x.Quantity,
                ["unitPriceCents"] = x.UnitPriceCents,
                ["discountCents"] = x.DiscountCents,
                ["promoDiscountCents"] = 0,
                ["totalCents"] = x.TotalCents,
                ["note"] = x.Note,
            }).ToArray()),
            ["payments"] = new JsonArray(payments.Select(p => (JsonNode)new JsonObject
            {
                ["method"] = p.Method,
                ["amountCents"] = p.AmountCents,
                ["receivedCents"] = p.ReceivedCents,
                ["changeCents"] = p.ChangeCents,
                ["dueDate"] = null,
                ["paymentMethodId"] = p.PaymentMethodId,
                ["methodName"] = p.MethodName,
            }).ToArray()),
            ["receiptCustomer"] = null,
            ["provisional"] = true,
            ["offline"] = true,
        }.ToJsonString();

        // The row keeps `RequestId` so repeats are caught and so confirmation or rejection can
        // prune it.
        _cash.Touch(_cash.Sales, new CashSaleRow
        {
            Id = saleId,
            RequestId = b.RequestId,
            SessionId = sessionId,
            CreatedAt = ctx.Now,
            CreatedBy = ctx.Me,
            DeviceId = ctx.Actor.DeviceId,
            TotalCents = b.TotalCents,
            Payments = payments,
            Sale = sale,
        });
        // Adds the cash session id to `ctx.Accounts`.
        ctx.Accounts.Add(sessionId);
        return new HubTablesResponse(201, sale);
    }

    /// <summary>
    /// Null or unknown kinds fall back to "Item".
    /// </summary>
    static string ItemLabel(string? kind) => kind switch
    {
        "pizza" => "Pizza",
        "pizzaCombo" => "Combo de pizza",
        "acai" => "Açaí",
        "acaiCombo" => "Combo de açaí",
        "sorvete" => "Sorvete",
        "sorveteCombo" => "Combo de sorvete",
        "burger" => "Hambúrguer",
        "burgerCombo" => "Combo de hambúrguer",
        _ => "Item",
    };

    /// <summary>
    /// Quando o Core rejeita um pedido do caixa, o efeito local é podar o que este aparelho
    /// acrescentou desse pedido.
    /// </summary>
    public void CashOpRejected(HubOp op)
    {
        ArgumentNullException.ThrowIfNull(op);
        if (op.Module != CashModule) return;
        try
        {
            var segments = op.Path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            // A rejected session close removes the local closure, unless the rejection code is
            // `session_closed`.
            if (segments is ["api", "app", CashModule, "sessions", var id, "close"] && op.Code != "session_closed")
                ForgetCash(c => c.Remove(c.Closures, id));
            // A venda: rejeição definitiva retira a cópia provisória pelo requestId do pedido.
            else if (IsSaleRoute(op.Method, op.Path))
            {
                // The `requestId` is read back from the queued request body. Without one, nothing
                // is removed.
                var requestId = JsonNode.Parse(op.Body)?["requestId"]?.GetValue<string>();
                if (requestId != null) ForgetCash(c =>
                {
                    foreach (var row in c.Sales.Values.Where(s => s.RequestId == requestId).ToList()) c.Remove(c.Sales, row.Id);
                });
            }
        }
        catch (Exception ex) when (ex is not OutOfMemoryException and not StackOverflowException)
        {
            // Any other exception is passed to `Fault` instead of propagating.
            Fault?.Invoke(this, ex);
        }
    }

    /// <summary>Reconhece a leitura de vendas (lista ou venda por id).</summary>
    public static bool IsSaleReadRoute(string method, string path)
    {
        if (!string.Equals(method, "GET", StringComparison.OrdinalIgnoreCase)) return false;
        ArgumentNullException.ThrowIfNull(path);
        var q = path.IndexOf('?', StringComparison.Ordinal);
        // Drops the query string, so "/api/app/sales?page=2" still matches the list route.
        if (q >= 0) path = path.Substring(0, q);
        if (path == "/api/app/sales") return true;
        const string prefix = "/api/app/sales/";
        // After the prefix, the rest must match `UuidPattern` for a single-sale read.
        return path.StartsWith(prefix, StringComparison.Ordinal) && UuidPattern().IsMatch(path.Substring(prefix.Length));
    }
}
