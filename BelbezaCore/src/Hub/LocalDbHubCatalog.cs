/*
 * Answers hub catalog requests from this point's own local database: each method gets a LocalDb
 * from the factory, reads from it and maps the rows to hub types. Weighed products are filtered
 * again on SoldByWeight and ordered by description, then by id, using ordinal comparison.
 */
using System.Linq;
using Belbeza.Core.Api;
using Belbeza.Core.Data;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Hub;

/// <summary>Catálogo do próprio ponto, lido do LocalDb (modo anfitrião).</summary>
public sealed class LocalDbHubCatalog : IHubCatalog
{
    /// <summary>
    /// The factory is called on every request, and no LocalDb is kept between calls.
    /// </summary>
    private readonly Func<LocalDb> _db;
    public LocalDbHubCatalog(Func<LocalDb> db) => _db = db;

    /// <summary>
    /// That query returns a nullable struct, hence r.Value. A missing row returns null; otherwise
    /// the payload is parsed by PizzaService.Parse, as for the other menus.
    /// </summary>
    public async Task<PizzaCatalog?> PizzaAsync(CancellationToken ct = default)
        => (await _db().PizzaCatalogAsync().ConfigureAwait(false)) is var r && r is not null ? Services.PizzaService.Parse(r.Value.Payload) : null;

    public async Task<PizzaCatalog?> AcaiAsync(CancellationToken ct = default)
        => (await _db().MenuCatalogAsync(ComposedLine.Acai).ConfigureAwait(false)) is { } r ? Services.PizzaService.Parse(r.Payload) : null;

    public async Task<PizzaCatalog?> SorveteAsync(CancellationToken ct = default)
        => (await _db().MenuCatalogAsync(ComposedLine.Sorvete).ConfigureAwait(false)) is { } r ? Services.PizzaService.Parse(r.Payload) : null;

    public async Task<PizzaCatalog?> BurgerAsync(CancellationToken ct = default)
        => (await _db().MenuCatalogAsync(ComposedLine.Burger).ConfigureAwait(false)) is { } r ? Services.PizzaService.Parse(r.Payload) : null;

    public async Task<IReadOnlyList<PaymentMethodConfig>?> PaymentMethodsAsync(CancellationToken ct = default)
    {
        var l = await _db().PaymentMethodsAsync().ConfigureAwait(false);
        // An empty list is reported as null, the same as no data.
        return l.Count == 0 ? null : l;
    }

    // Só o que se pesa na balança.
    public async Task<IReadOnlyList<HubProduct>> WeighedProductsAsync(CancellationToken ct = default)
        => (await _db().WeighedProductsAsync().ConfigureAwait(false)).Where(p => p.SoldByWeight).Select(ToHub)
            .OrderBy(p => p.Description, StringComparer.Ordinal).ThenBy(p => p.Id, StringComparer.Ordinal).ToList();

    /// <summary>
    /// Used by both WeighedProductsAsync and ViewAsync; the weighing, code and photo fields are set
    /// after construction.
    /// </summary>
    private static HubProduct ToHub(LocalProduct p) => new(p.Id, p.Description, p.PriceCents, p.Active, p.CategoryId, p.Groupable)
    { SoldByWeight = p.SoldByWeight, TareGrams = p.TareGrams, Code = p.Code, PhotoId = p.PhotoId };

    public async Task<HubCatalogView> ViewAsync(IReadOnlyCollection<string> productIds, CancellationToken ct = default)
    {
        var local = _db();
        // An empty id set skips the query and gives an empty product map.
        var products = productIds.Count == 0
            ? new List<LocalProduct>()
            : await local.ProductsByIdsAsync(productIds).ConfigureAwait(false);
        var categories = await local.CategoriesAsync().ConfigureAwait(false);
        var book = new PromotionBook(await local.PromotionsAsync().ConfigureAwait(false));
        // Every map is keyed by id with ordinal comparison. Categories supply both the parent id
        // and the name, and a duplicate id makes ToDictionary throw.
        return new HubCatalogView(
            products.ToDictionary(p => p.Id, ToHub, StringComparer.Ordinal),
            categories.ToDictionary(c => c.Id, c => c.ParentId, StringComparer.Ordinal),
            book,
            categories.ToDictionary(c => c.Id, c => c.Name, StringComparer.Ordinal));
    }
}
