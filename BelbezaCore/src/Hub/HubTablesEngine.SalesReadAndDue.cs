/*
 * Serves offline reads of sales that exist locally but are not yet reflected on the server, and
 * works out what an open table or tab account still owes. DispatchSalesReadAsync holds the engine
 * gate, checks module access, then asks KnownSales for provisional rows built from table orders,
 * tab orders and cash-register sales that UnreflectedNow reports as pending. One path part returns
 * a single sale's detail; otherwise rows pass through Matches, are ordered by Sort and totalled by
 * Summary. Due and its helpers add open items, service, cover not yet charged and remaining
 * deposits for one account.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Hub;

public sealed partial class HubTablesEngine : IDisposable
{
    // ——— vendas: leitura dos caixas (offline) ———

    private async Task<HubTablesResponse> DispatchSalesReadAsync(HubActor actor, Route r, CancellationToken ct)
    {
        // Local-only: dado aqui é LOCAL, ainda não refletido no servidor.
        await EnterAsync(ct).ConfigureAwait(false);
        // The gate is entered before the try, so the finally releases it only after entry
        // succeeded; a cancelled wait throws without releasing.
        try
        {
            // Either the sales module or the "pos" module is enough to read local sales.
            if (!HasAccess(SalesModule) && !HasAccess("pos"))
                throw new HubTablesException(403, "module_inactive");
            var known = KnownSales();
            // A single path segment is a detail request by id; anything else is a listing.
            if (r.Parts.Length == 1)
            {
                var id = Param(r.Parts[0], "id");
                // Linear search over the freshly built list; if two rows share an id, the first
                // one wins.
                var s = known.FirstOrDefault(s => s.Row["id"]!.GetValue<string>() == id)
                    ?? throw new HubTablesException(404, "not_found");
                // Below level 1 on the sales module, a user may only open sales they created
                // themselves.
                if (actor.Level(SalesModule) < 1 && s.CreatedBy != actor.UserId)
                    throw new HubTablesException(403, "forbidden");
                // Detail runs here, so the full sale JSON is built only for the one sale
                // requested.
                return Ok(s.Detail());
            }
            // Listing, unlike detail, always needs level 1 or more.
            if (actor.Level(SalesModule) < 1)
                throw new HubTablesException(403, "forbidden");
            var q = SalesQuery.Parse(r.Query);
            // Every local match goes out in the first page with next set to null, so any request
            // carrying a cursor gets an empty page.
            if (q.Cursor)
                return Ok(new JsonObject { ["rows"] = new JsonArray(), ["next"] = null, ["summary"] = null });
            // The same filtered list feeds both the sorted rows and the summary.
            var all = known.Select(s => s.Row).Where(row => Matches(row, q)).ToList();
            return Ok(new JsonObject
            {
                ["rows"] = new JsonArray(Sort(all, q).Select(x => (JsonNode?)x.DeepClone()).ToArray()),
                ["next"] = null,
                ["summary"] = Summary(all),
                ["offline"] = true
            });
        }
        finally { _gate.Release(); }
    }

    /// <summary>
    /// Rebuilds the list on every call from a pending snapshot, pairing each flat row with a lazy
    /// detail builder and the creator id.
    /// </summary>
    private List<KnownSale> KnownSales()
    {
        var pending = UnreflectedNow();
        // With no roster the dictionary is empty, so every deviceName comes out null.
        var names = _roster()?.Devices.ToDictionary(d => d.Id, d => d.Name, StringComparer.Ordinal)
                    ?? new Dictionary<string, string>();
        var list = new List<KnownSale>();
        // Tables and tabs share one shape; IsTabs only decides origin and which number field the
        // detail fills.
        foreach (var m in new[] { _tables, _tabs })
        {
            foreach (var o in m.Orders.Values.Where(o => pending.Orders.Contains(o.Id)))
            {
                // acc is null-tolerant below, so accountNumber and waiterName may end up null.
                var acc = m.Accounts[o.AccountId];
                var pays = m.Payments.Values.Where(p => p.OrderId == o.Id).OrderBy(p => p.Line).ToList();
                // A stored hub sale, when present, supplies subtotal, discount, items and count;
                // otherwise subtotal falls back to TotalCents, discount to 0 and count to the
                // number of allocations for the order.
                var sale = o.HubSale is { } hubSale ? Norm(hubSale) : null;
                var subtotal = (long?)sale?["subtotalCents"] ?? o.TotalCents;
                var discount = (long?)sale?["discountCents"] ?? 0;
                var items = sale?["items"] as JsonArray;
                var count = (int?)sale?["itemsCount"]
                    ?? m.Allocations.Values.Count(a => a.OrderId == o.Id);
                var row = new JsonObject
                {
                    ["id"] = o.Id, ["number"] = 0, ["status"] = o.Status,
                    ["createdAt"] = Iso(o.CreatedAt), ["customerName"] = null,
                    ["totalCents"] = o.TotalCents, ["itemsCount"] = count,
                    ["items"] = Preview(items),
                    ["subtotalCents"] = subtotal, ["discountCents"] = discount,
                    ["serviceCents"] = o.ServiceCents, ["coverCents"] = o.CoverCents,
                    ["paidCents"] = o.TotalCents + o.ServiceCents + o.CoverCents,
                    ["origin"] = m.IsTabs ? "tab" : "table", ["deviceName"] = null,
                    ["accountNumber"] = acc?.TableNumber, ["waiterName"] = acc?.WaiterName,
                    ["counter"] = false, ["sellerId"] = o.CreatedBy, ["sellerName"] = o.SellerName,
                    ["payments"] = new JsonArray(pays.Select(p => (JsonNode)new JsonObject
                    { ["method"] = p.Method, ["methodName"] = p.MethodName, ["amountCents"] = p.AmountCents }).ToArray()),
                    ["nfce"] = null, ["offline"] = true, ["offlineAt"] = Iso(o.CreatedAt),
                    ["provisional"] = true
                };
                // The closure captures these, so the detail is built from the same module and
                // order whenever Detail is later called.
                var module = m; var order = o;
                list.Add(new KnownSale(Norm(row), () =>
                {
                    // The account number goes into tableNumber or tabNumber by module, and
                    // waiterName is filled only when SaleJson left it null.
                    var d = SaleJson(module, order);
                    d["tableNumber"] = module.IsTabs ? null : acc?.TableNumber;
                    d["tabNumber"] = module.IsTabs ? acc?.TableNumber : null;
                    d["waiterName"] ??= acc?.WaiterName;
                    d["offlineAt"] = Iso(order.CreatedAt);
                    d["offline"] = true;
                    return d;
                }, o.CreatedBy));
            }
        }
        // Cash sales are matched on RequestId, not on Id as orders are.
        foreach (var x in _cash.Sales.Values.Where(x => pending.SaleRequests.Contains(x.RequestId)))
        {
            // Stored sale text that does not parse to a JSON object is skipped without a row.
            var sale = JsonNode.Parse(x.Sale) as JsonObject;
            if (sale is null) continue;
            // Cash rows always report status completed, origin pos, and zero service and cover;
            // deviceName resolves through the roster and is null for an unknown or missing device.
            var iso = new JsonObject
            {
                ["id"] = x.Id, ["number"] = 0, ["status"] = "completed",
                ["createdAt"] = Iso(x.CreatedAt), ["customerName"] = null,
                ["totalCents"] = x.TotalCents,
                ["itemsCount"] = (int?)sale["itemsCount"] ?? 0,
                ["items"] = Preview(sale["items"] as JsonArray),
                ["subtotalCents"] = (long?)sale["subtotalCents"] ?? x.TotalCents,
                ["discountCents"] = (long?)sale["discountCents"] ?? 0,
                ["serviceCents"] = 0, ["coverCents"] = 0, ["paidCents"] = x.TotalCents,
                ["origin"] = "pos",
                ["deviceName"] = x.DeviceId != null && names.TryGetValue(x.DeviceId, out var nm) ? nm : null,
                ["accountNumber"] = null, ["waiterName"] = null,
                ["counter"] = (bool?)sale["counter"] ?? false,
                ["sellerId"] = x.CreatedBy,
                ["sellerName"] = sale["sellerName"]?.DeepClone(),
                ["payments"] = new JsonArray(x.Payments.Select(p => (JsonNode)new JsonObject
                { ["method"] = p.Method, ["methodName"] = p.MethodName, ["amountCents"] = p.AmountCents }).ToArray()),
                ["nfce"] = null, ["offline"] = true, ["offlineAt"] = Iso(x.CreatedAt), ["provisional"] = true
            };
            var at = Iso(x.CreatedAt);
            list.Add(new KnownSale(Norm(iso), () =>
            {
                // The detail is a clone of the parsed sale, so changes the caller makes never
                // reach the captured object; only offlineAt is added.
                var d = (JsonObject)sale.DeepClone();
                d["offlineAt"] = at;
                return d;
            }, x.CreatedBy));
        }
        return list;
    }

    /// <summary>Round-trip no tipo CORTADO do serializador: int/long/decimal não
    /// se misturam nos comparadores ordinais de Sort/Matches.</summary>
    private static JsonObject Norm(JsonObject o) =>
        (JsonObject)JsonNode.Parse(o.ToJsonString())!;

    /// <summary>
    /// Take runs before OfType, so non-object entries among the first three shorten the preview
    /// rather than being replaced.
    /// </summary>
    private static JsonArray Preview(JsonArray? items) =>
        new((items ?? new JsonArray()).Take(3).OfType<JsonObject>()
            .Select(i => (JsonNode)new JsonObject
            { ["description"] = i["description"]?.DeepClone(), ["quantity"] = i["quantity"]?.DeepClone() })
            .ToArray());

    // ——— filtros do DESKTOP (mesmos), aplicados em cima do conhecido local ———

    private static bool Matches(JsonObject row, SalesQuery q)
    {
        // The stored instant is converted to São Paulo time before taking the calendar day, so
        // From and To compare local days, both inclusive.
        var br = TimeZoneInfo.ConvertTime(DateTimeOffset.Parse(row["createdAt"]!.GetValue<string>(),
            CultureInfo.InvariantCulture), Payments.SaoPaulo);
        var day = DateOnly.FromDateTime(br.DateTime);
        if (q.From is { } f && day < f) return false;
        if (q.To is { } t && day > t) return false;
        if (q.Status is { } st && row["status"]!.GetValue<string>() != st) return false;
        if (q.Origin is { } og && row["origin"]!.GetValue<string>() != og) return false;
        // A row with no sellerId fails any seller filter.
        if (q.Seller is { } sl && (row["sellerId"]?.GetValue<string>()) != sl) return false;
        // The method filter passes if at least one payment used that method.
        if (q.Method is { } m && !row["payments"]!.AsArray()
            .Any(p => p?["method"]?.GetValue<string>() == m)) return false;
        if (q.Q is { } needle)
        {
            // A needle such as "#12" becomes 12 and matches only number or accountNumber, with no
            // text search; NumberStyles.None means " 12" or "-3" fall through to text matching.
            if (int.TryParse(needle.TrimStart('#'), NumberStyles.None, CultureInfo.InvariantCulture, out var n))
                return row["number"]!.GetValue<int>() == n
                    || row["accountNumber"]?.GetValue<int>() == n;

            // Only string values can hit, compared case-insensitively as a substring.
            static bool Hits(JsonNode? v, string text) => v is not null && v.GetValueKind() == JsonValueKind.String
                && v.GetValue<string>().Contains(text, StringComparison.OrdinalIgnoreCase);
            return Hits(row["customerName"], needle) || Hits(row["sellerName"], needle) || Hits(row["waiterName"], needle)
                || row["items"]!.AsArray().Any(i => Hits(i?["description"], needle));
        }
        return true;
    }

    private static IEnumerable<JsonObject> Sort(List<JsonObject> rows, SalesQuery q)
    {
        // Ties on the chosen sort key are broken by id, in the same direction, so repeated calls
        // return the same order.
        var o = q.Asc ? rows.OrderBy(r => Comparable(r, q.Sort))
                      : rows.OrderByDescending(r => Comparable(r, q.Sort));
        return q.Asc ? o.ThenBy(r => r["id"]!.GetValue<string>(), StringComparer.Ordinal)
                     : o.ThenByDescending(r => r["id"]!.GetValue<string>(), StringComparer.Ordinal);
    }

    private static JsonObject Summary(List<JsonObject> rows)
    {
        // Sums and count cover completed rows only; canceledCount is every other status.
        var done = rows.Where(r => r["status"]!.GetValue<string>() == "completed").ToList();
        // Sellers are grouped across all rows, completed or not, and each group takes its name
        // from its first row.
        var sellers = rows.Where(r => r["sellerId"] is not null)
            .GroupBy(r => r["sellerId"]!.GetValue<string>(), StringComparer.Ordinal)
            .Select(g => (JsonNode)new JsonObject
            {
                ["id"] = g.Key, ["name"] = g.First()["sellerName"]?.DeepClone(), ["count"] = g.Count()
            }).ToArray();
        // soma genérica por chave numérica — int/long/decimal sobem iguais; nulos contam 0.
        // Só os concluídos entram nas somas.
        long Sum(string k) => done.Sum(r => (long)(r[k]?.GetValue<decimal>() ?? 0m));
        return new JsonObject
        {
            ["count"] = done.Count, ["totalCents"] = Sum("totalCents"),
            ["subtotalCents"] = Sum("subtotalCents"), ["discountCents"] = Sum("discountCents"),
            ["serviceCents"] = Sum("serviceCents"), ["coverCents"] = Sum("coverCents"),
            ["paidCents"] = Sum("paidCents"),
            ["canceledCount"] = rows.Count - done.Count, ["sellers"] = new JsonArray(sellers)
        };
    }

    // ——— contas: o que a MESA/COMANDA ainda deve (menos depósito) ———

    /// <summary>Composição "a receber" da conta aberta: itens abertos, serviço
    /// sobre a base não isenta, couvert das pessoas ainda não cobradas, menos
    /// os depósitos disponíveis.</summary>
    internal static DueInfo Due(ModuleState m, AccountRow a)
    {
        // One pass over items yields open value, quantity, service base and discount together.
        var (items, qty, feeBase, discount) = OpenTotalsWithDiscount(m, a.Id);
        var service = Service(a, feeBase);
        var occupied = m.Orders.Values.Where(o => o.AccountId == a.Id && o.Status == "completed")
            .Sum(o => o.CoverPeople);
        // Cover already charged by completed orders is removed and the remainder is floored at
        // zero, e.g. 4 people, 1 charged, 1500 each gives 3 left and 4500.
        var coverLeft = Math.Max(a.CoverPeople - occupied, 0);
        var cover = coverLeft * a.CoverCents;
        var deposits = DepositsLeft(m, a.Id);
        // Due is not clamped, so deposits larger than the open amount make it negative.
        return new DueInfo(items, service, cover, deposits,
            items + service + cover - deposits,
            qty, coverLeft, discount);
    }

    internal static (long OpenCents, decimal OpenQty, long FeeBase) OpenTotals(ModuleState m, string accountId)
    {
        var (open, qty, feeBase, _) = OpenTotalsWithDiscount(m, accountId);
        return (open, qty, feeBase);
    }

    /// <summary>
    /// Open quantity times unit price is rounded, then promo for that quantity and the item's
    /// discount are subtracted, e.g. 1.5 × 1000 = 1500 before deductions.
    /// </summary>
    internal static long OpenNet(ItemRow i) =>
        Round(i.Open * (decimal)i.UnitPriceCents) - i.PromoOf(i.Open) - i.DiscountCents;

    /// <summary>Aberto, quantidade e base do serviço em UMA leitura, com o
    /// TOTAL de desconto somado.</summary>
    internal static (long OpenCents, decimal OpenQty, long FeeBase, long Discount)
        OpenTotalsWithDiscount(ModuleState m, string accountId)
    {
        long open = 0, feeBase = 0, discount = 0; decimal qty = 0;
        foreach (var i in m.Items.Values)
        {
            // Items from other accounts, or with nothing open, add nothing.
            if (i.AccountId != accountId || i.Open <= 0) continue;
            var net = OpenNet(i);
            open += net; discount += i.DiscountCents;
            // Service-exempt items still count toward the open total but not the service base.
            if (!i.ServiceExempt) feeBase += net;
            qty += i.Open;
        }
        return (open, qty, feeBase, discount);
    }

    /// <summary>
    /// ServiceBp is in basis points: a base of 12345 at 1000 bp gives Round(1234.5).
    /// </summary>
    internal static long Service(AccountRow a, long feeBase) =>
        a.ServiceEnabled ? Round(feeBase * a.ServiceBp / 10000m) : 0;

    // ——— depósito disponível: o que ONLINE consentiria ———
    private static long DepositsLeft(ModuleState m, string accountId) =>
        m.Deposits.Values.Where(d => d.AccountId == accountId)
            .Sum(d => d.AmountCents - DepositUsed(m, d.Id));

    /// <summary>
    /// A deposit counts as used only through payments whose order is completed.
    /// </summary>
    private static long DepositUsed(ModuleState m, string depositId) =>
        m.Payments.Values.Where(p => p.DepositId == depositId
            && m.Orders[p.OrderId] is { Status: "completed" })
            .Sum(p => p.AmountCents);

    /// <summary>
    /// openQty is written as a double in the JSON output.
    /// </summary>
    private static JsonObject DueJson(DueInfo d) => new()
    {
        ["itemsCents"] = d.ItemsCents, ["serviceCents"] = d.ServiceCents,
        ["coverCents"] = d.CoverCents, ["depositsCents"] = d.DepositsCents,
        ["dueCents"] = d.DueCents, ["openQty"] = (double)d.OpenQty,
        ["coverLeft"] = d.CoverLeft, ["discountCents"] = d.DiscountCents
    };
}
