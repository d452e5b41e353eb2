// A stand-in for the BELBEZA cloud API, used by the tests. The signed cloud call needs Windows
// keys, so the tests hand this to BelbezaApi.LocalRoutes: it answers the /api/app routes the
// services call (product sync pages, live promotions, sales) from what it holds and what it was
// sent. While Reachable is false it fails the way the transport does, with the "offline" error.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Belbeza.Core.Api;

namespace Belbeza.Stubs;

public sealed class CloudStandIn : IApiLocalRoutes
{
    private readonly Lock _gate = new();
    // Every product change gets the next revision; the sync cursor is the last revision sent.
    private readonly List<(long Revision, ProductSyncRow Row)> _changes = [];
    private readonly List<LivePromotion> _campaigns = [];
    private readonly List<(string RequestId, Sale Sale)> _sales = [];
    private long _revision;

    public int PageSize { get; init; } = 2;
    public bool Reachable { get; set; } = true;

    public IReadOnlyList<(string RequestId, Sale Sale)> Sales
    {
        get { lock (_gate) return [.. _sales]; }
    }

    public void PutProduct(string id, string code, string description, long? priceCents, bool active = true)
    {
        lock (_gate)
            Change(new ProductSyncRow(id, code, null, description, priceCents, active ? "active" : "inactive",
                false, DateTimeOffset.UtcNow.ToString("O", CultureInfo.InvariantCulture)));
    }

    public void DeleteProduct(string id)
    {
        lock (_gate)
            Change(new ProductSyncRow(id, null, null, null, null, null, true,
                DateTimeOffset.UtcNow.ToString("O", CultureInfo.InvariantCulture)));
    }

    public void PutPromotion(LivePromotion campaign)
    {
        lock (_gate)
        {
            _campaigns.RemoveAll(c => c.Id == campaign.Id);
            _campaigns.Add(campaign);
        }
    }

    public Task<LocalApiResponse?> TryHandleAsync(string method, string path, string? body, CancellationToken ct = default)
    {
        if (!Reachable) throw new ApiException("offline", "Sem conexão com a internet.", 0);
        int q = path.IndexOf('?', StringComparison.Ordinal);
        var route = q < 0 ? path : path[..q];
        var query = (q < 0 ? "" : path[(q + 1)..]).Split('&', StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split('=', 2))
            .ToDictionary(p => p[0], p => Uri.UnescapeDataString(p.Length > 1 ? p[1] : ""));
        lock (_gate)
        {
            return Task.FromResult((method, route) switch
            {
                ("GET", "/api/app/sync/products") => ProductsPage(query.GetValueOrDefault("cursor")),
                ("GET", "/api/app/promotions/live") => LivePromotions(query.GetValueOrDefault("signature")),
                ("POST", "/api/app/sales") => CreateSale(body ?? ""),
                _ => null
            });
        }
    }

    private void Change(ProductSyncRow row)
    {
        _changes.RemoveAll(c => c.Row.Id == row.Id);
        _changes.Add((++_revision, row));
    }

    private LocalApiResponse ProductsPage(string? cursor)
    {
        long after = long.TryParse(cursor, NumberStyles.None, CultureInfo.InvariantCulture, out var c) ? c : 0;
        var page = _changes.Where(x => x.Revision > after).OrderBy(x => x.Revision).Take(PageSize).ToList();
        long last = page.Count == 0 ? after : page[^1].Revision;
        bool more = _changes.Any(x => x.Revision > last);
        return Ok(new ProductSyncPage(page.Select(x => x.Row).ToList(),
            last.ToString(CultureInfo.InvariantCulture), more), BelbezaJson.Default.ProductSyncPage);
    }

    private LocalApiResponse LivePromotions(string? signature)
    {
        var campaigns = _campaigns.ToList();
        // The signature is a hash of the campaigns as sent, so it changes with any of them.
        var json = JsonSerializer.Serialize(new LivePromotions("", false, campaigns), BelbezaJson.Default.LivePromotions);
        var current = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
        return Ok(new LivePromotions(current, signature == current, campaigns), BelbezaJson.Default.LivePromotions);
    }

    /// <summary>Registers the sale as sent: line totals from quantity, price and discount, the
    /// sale discount on top, and payments that must add up to the total. A request id seen
    /// before gets the sale it made.</summary>
    private LocalApiResponse CreateSale(string body)
    {
        SaleInput input;
        try { input = JsonSerializer.Deserialize(body, BelbezaJson.Default.SaleInput)!; }
        catch (JsonException) { return Error(400, "invalid_body"); }
        if (_sales.FirstOrDefault(s => s.RequestId == input.RequestId) is { Sale: { } known }) return Ok(known, BelbezaJson.Default.Sale);

        var items = input.Items.Select((item, i) =>
        {
            long milli = (long)Math.Round(item.Quantity * 1000);
            long gross = (long)(((Int128)milli * item.UnitPriceCents + 500) / 1000);
            var description = _changes.FirstOrDefault(x => x.Row.Id == item.ProductId).Row?.Description ?? "";
            return new SaleItem(i + 1, item.ProductId, description, item.Quantity, item.UnitPriceCents,
                item.DiscountCents, gross - item.DiscountCents, PromotionId: item.PromotionId, Note: item.Note);
        }).ToList();
        long subtotal = items.Sum(l => l.TotalCents + l.DiscountCents);
        long discount = items.Sum(l => l.DiscountCents) + (input.DiscountCents ?? 0);
        long total = subtotal - discount;
        if (input.Payments.Sum(p => p.AmountCents ?? 0) != total) return Error(422, "payment_mismatch");

        var payments = input.Payments.Select(p => new SalePayment(p.Method, p.AmountCents ?? 0, p.ReceivedCents,
            p.ReceivedCents is { } received ? received - (p.AmountCents ?? 0) : 0, p.DueDate ?? "", p.PaymentMethodId)).ToList();
        var sale = new Sale(Guid.NewGuid().ToString(), _sales.Count + 1, "completed",
            DateTimeOffset.UtcNow.ToString("O", CultureInfo.InvariantCulture), input.CustomerId, null,
            subtotal, discount, total, items.Count, items, payments, null, null, null, null, 0,
            Counter: input.Counter ?? false, OfflineAt: input.OfflineAt);
        _sales.Add((input.RequestId, sale));
        return new LocalApiResponse(201, JsonSerializer.Serialize(sale, BelbezaJson.Default.Sale));
    }

    private static LocalApiResponse Ok<T>(T value, System.Text.Json.Serialization.Metadata.JsonTypeInfo<T> info) =>
        new(200, JsonSerializer.Serialize(value, info));

    private static LocalApiResponse Error(int status, string code) =>
        new(status, "{\"error\":\"" + code + "\"}");
}
