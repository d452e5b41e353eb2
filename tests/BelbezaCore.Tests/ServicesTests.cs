/*
 * Runs the services against a CloudStandIn reached through BelbezaApi.LocalRoutes and a LocalDb
 * opened with a fresh random key. The tests follow catalogue and promotion sync into local search,
 * and a counter sale priced through the cart, promotion, discount and payment helpers. They also
 * cover the offline outbox, how FlushAsync handles a refused sale, and how the promotion book
 * chooses by time window and weekday. Dispose closes the services before the database and the API,
 * then deletes the folder.
 */
using System.Security.Cryptography;
using Belbeza.Core.Api;
using Belbeza.Core.Data;
using Belbeza.Core.Sales;
using Belbeza.Core.Security;
using Belbeza.Core.Services;
using Belbeza.Stubs;

namespace BelbezaCore.Tests;

/// <summary>The services as the program joins them: BelbezaApi (the cloud stood in for behind
/// LocalRoutes), LocalDb in a temporary folder, and the operator "ana".</summary>
public sealed class ServicesTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("belbeza-").FullName;
    private readonly CloudStandIn _cloud = new();
    private readonly DeviceIdentity _identity;
    private readonly BelbezaApi _api;
    private readonly LocalDb _db;
    private readonly ProductService _products;
    private readonly PromotionService _promotions;
    private readonly SalesService _sales;

    public ServicesTests()
    {
        _identity = new DeviceIdentity(new SecretStore(_dir));
        _api = new BelbezaApi(_identity) { LocalRoutes = _cloud };
        // The database is opened with a new random 32-byte key on every run.
        _db = LocalDb.Open(Path.Combine(_dir, "belbeza.db"), RandomNumberGenerator.GetBytes(32));
        _products = new ProductService(_api, _db);
        _promotions = new PromotionService(_api, _db);
        // The callback makes "ana" the operator stamped on queued sales.
        _sales = new SalesService(_api, _db, () => "ana");
    }

    public void Dispose()
    {
        _sales.Dispose();
        _promotions.Dispose();
        _products.Dispose();
        _db.Dispose();
        _api.Dispose();
        Directory.Delete(_dir, true);
    }

    [Fact]
    public async Task Catalog_pages_from_sync_are_stored_and_found_by_local_search()
    {
        _cloud.PutProduct("p1", "101", "Café Expresso", 500);
        _cloud.PutProduct("p2", "102", "Pão de Queijo", 350);
        _cloud.PutProduct("p3", "103", "Café com Leite", 700);

        // SyncAsync returns the number of product changes it applied.
        Assert.Equal(3, await _products.SyncAsync());           // two pages
        // Search ignores accents and case, so "cafe" finds both Café items, and Pão de Queijo is
        // left out.
        Assert.Equal(["p3", "p1"], (await _products.SearchAsync("cafe")).Select(p => p.Id));
        Assert.Equal("p2", (await _products.ByCodeAsync("102"))?.Id);

        // The next sync starts from the stored cursor: only the removal comes.
        _cloud.DeleteProduct("p1");
        // The count is 1 and p1 leaves the search results.
        Assert.Equal(1, await _products.SyncAsync());
        Assert.Equal(["p3"], (await _products.SearchAsync("café")).Select(p => p.Id));
    }

    [Fact]
    public async Task Counter_sale_goes_out_with_promotion_discount_and_payments()
    {
        var now = DateTimeOffset.UtcNow;
        _cloud.PutProduct("p1", "101", "Café", 500);
        _cloud.PutProduct("p2", "102", "Pão", 350);
        _cloud.PutPromotion(new LivePromotion("promo1", "Manhã", Promotions.ToIso(now.AddDays(-1)),
            Promotions.ToIso(now.AddDays(1)), [new PromotionItemInput("p1", "percent", 1000)]));
        await _products.SyncAsync();
        await _promotions.SyncAsync();

        // Two coffees (grouped on one line) and a bread, scanned by code; the promotion gives 10% off the coffee.
        var lines = new List<CartLine>();
        long key = 0;
        foreach (var code in new[] { "101", "101", "102" })
        {
            var p = (await _products.ByCodeAsync(code))!;
            // Quantities are in thousandths, so 1000 is one unit. Because the product is
            // groupable, Cart.Add merges the second coffee into the first line.
            lines = Cart.Add(lines, new CartLine(++key, p.Id, p.Description, p.Code, 1000, p.PriceCents!.Value, 0), p.Groupable)!.Value.Cart;
        }
        lines = Promotions.Apply(lines, _promotions.Book, now);
        var totals = CartTotals.Of(lines);                                             // 1350 − 100
        // "2,50" is read as 250 cents off the 1250 total.
        long saleDiscount = Discounts.SaleDiscountCents("2,50", false, totals.TotalCents)!.Value;
        long due = totals.TotalCents - saleDiscount;                                   // 1000
        var today = Payments.TodaySp();
        // R$ 6,00 by pix is confirmed first. Then R$ 10,00 in cash covers the 400 left and gives
        // 600 change, which is why the payload holds cash 400 with 1000 received.
        var pay = Payments.Confirm(Payments.Initial(today) with { Method = "pix", Amount = "6,00" }, due, ["cash", "pix"], 1);
        var check = Payments.Check(pay with { Method = "cash", Amount = "10,00" }, due, false, null, today);
        Assert.True(check.Ok);

        var input = new SaleInput(Guid.NewGuid().ToString(), null, lines.Select(PizzaCart.ToSaleItem).ToList(), check.Payload,
            saleDiscount, null, true);
        var outcome = await _sales.CreateAsync(input, "2× Café · 1× Pão", due);

        Assert.IsType<SaleOutcome.Done>(outcome);
        Assert.Empty(await _sales.QueuedAsync());
        Assert.Equal((1350L, 100L, 250L), (totals.SubtotalCents, totals.DiscountCents, saleDiscount));
        Assert.Equal(("promo1", 100L), (input.Items[0].PromotionId, input.Items[0].DiscountCents));
        Assert.Equal(["pix 600 ", "cash 400 1000"], check.Payload.Select(p => $"{p.Method} {p.AmountCents} {p.ReceivedCents}"));
        Assert.Equal(600L, check.Change);
    }

    [Fact]
    public async Task Sale_made_offline_waits_in_the_outbox_until_FlushAsync_sends_it()
    {
        _cloud.Reachable = false;
        // With the cloud unreachable, the sale goes to the outbox with its operator and totals and
        // comes back as Queued.
        var outcome = await _sales.CreateAsync(Sale("r1", 500, 500), "1× Café", 500);

        var queued = Assert.IsType<SaleOutcome.Queued>(outcome).Input;
        var row = Assert.Single(await _sales.QueuedAsync());
        Assert.Equal((queued.RequestId, 1, 500L, "ana"), (row.RequestId, row.ItemsCount, row.TotalCents, row.Operator));
        Assert.Equal(0, await _sales.FlushAsync());                 // still offline: kept for the next pass
        Assert.Single(await _sales.QueuedAsync());

        _cloud.Reachable = true;
        Assert.Equal(1, await _sales.FlushAsync());
        Assert.Empty(await _sales.QueuedAsync());
        Assert.Equal(queued.RequestId, Assert.Single(_cloud.Sales).RequestId);
    }

    [Fact]
    public async Task Flush_stamps_a_rejected_sale_and_sends_the_ones_after_it()
    {
        _cloud.Reachable = false;
        await _sales.CreateAsync(Sale("bad", 500, 400), "1× Café", 500);   // payments short of the total
        await Task.Delay(5);
        await _sales.CreateAsync(Sale("good", 500, 500), "1× Café", 500);
        _cloud.Reachable = true;

        // The refused sale stays queued, stamped with its error, and no longer counts as pending,
        // while the later sale still goes out.
        Assert.Equal(1, await _sales.FlushAsync());
        var left = Assert.Single(await _sales.QueuedAsync());
        Assert.Equal(ApiMessages.Of("payment_mismatch", 422), left.Error);
        Assert.Equal(0, await _sales.PendingCountAsync());
        Assert.Single(_cloud.Sales);
    }

    [Fact]
    public async Task A_sale_on_credit_is_never_queued()
    {
        _cloud.Reachable = false;
        // A credit payment to a customer, with a due date.
        var input = Sale("r1", 500, 500) with { CustomerId = "c1", Payments = [new SalePaymentInput("credit", 500, DueDate: "2030-01-10")] };

        // Offline, a credit sale throws an ApiException marked Offline instead of being queued.
        var e = await Assert.ThrowsAsync<ApiException>(() => _sales.CreateAsync(input, "1× Café", 500));
        Assert.True(e.Offline);
        Assert.Empty(await _sales.QueuedAsync());
    }

    [Fact]
    public async Task A_refusal_from_the_routes_comes_back_as_its_error_and_is_not_queued()
    {
        // With the cloud reachable, a payment short of the total comes back as 422
        // payment_mismatch with the standard message, and nothing is queued.
        var e = await Assert.ThrowsAsync<ApiException>(() => _sales.CreateAsync(Sale("r1", 500, 400), "1× Café", 500));

        Assert.Equal(("payment_mismatch", 422), (e.Code, e.Status));
        Assert.Equal(ApiMessages.Of("payment_mismatch", 422), e.Message);
        Assert.Empty(await _sales.QueuedAsync());
    }

    [Fact]
    public async Task A_route_the_local_routes_leave_goes_on_to_the_signed_cloud_call()
    {
        // The stand-in does not serve /payment-methods, so the call goes on to the cloud, which
        // an unpaired device cannot sign.
        var e = await Assert.ThrowsAsync<InvalidOperationException>(() => _sales.SyncPaymentMethodsAsync());
        Assert.Equal("PDV não conectado.", e.Message);
    }

    // Brasília is UTC−3: 2026-12-14T02:30Z is still Sunday there.
    [Theory]
    [InlineData("2026-12-09T15:00:00Z", 1000, "week", 100)]   // Wednesday: 10% beats R$ 0,50
    [InlineData("2026-12-09T15:00:00Z", 2500, "week", 250)]   // 2.5 kg: 10% of R$ 25,00
    [InlineData("2026-12-12T15:00:00Z", 1000, "all", 50)]     // Saturday: only the every-day one
    [InlineData("2026-12-14T02:30:00Z", 1000, "all", 50)]     // Sunday night in São Paulo
    [InlineData("2026-12-18T03:00:00Z", 1000, "all", 50)]     // the week campaign has just ended
    [InlineData("2026-12-31T03:00:00Z", 1000, null, 0)]       // both ended
    public void The_book_gives_each_line_its_best_promotion_in_window_and_weekday(string at, long quantityMilli,
        string? id, long discount)
    {
        // Both promotions are for p1. "week" gives 10% on weekdays 1 to 5 only, and "all" gives R$
        // 0,50 every day. Best takes the larger discount among those whose window holds the
        // instant.
        var book = new PromotionBook([
            new LivePromotion("week", "Semana", "2026-12-07T03:00:00Z", "2026-12-18T03:00:00Z",
                [new PromotionItemInput("p1", "percent", 1000)], [1, 2, 3, 4, 5]),
            new LivePromotion("all", "Sempre", "2026-12-01T03:00:00Z", "2026-12-31T03:00:00Z",
                [new PromotionItemInput("p1", "amount", 50)]),
        ]);

        // Quantity is in thousandths and the unit price is 1000, so 2500 makes a 2500-cent line
        // and 10% of it is 250.
        var match = book.Best("p1", quantityMilli, 1000, Promotions.ParseInstant(at)!.Value);

        Assert.Equal((id, discount), (match?.Id, match?.DiscountCents ?? 0));
    }

    /// <summary>
    /// One p1 item at quantity 1, paid in cash. A paid amount below the item price makes the routes
    /// refuse it as payment_mismatch.
    /// </summary>
    private static SaleInput Sale(string requestId, long itemCents, long paidCents) =>
        new(requestId, null, [new SaleItemInput("p1", 1, itemCents, 0)], [new SalePaymentInput("cash", paidCents, paidCents)], Counter: true);
}
