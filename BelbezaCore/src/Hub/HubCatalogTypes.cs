using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Hub;

// Core-level mirror of the catalog-relevant slice of the hub wire format
// (products + their parent-category chains + the hierarchical promotions).

/// <summary>
/// One row of the hub catalog.
/// </summary>
public sealed record HubProduct(
    string Id,
    string Description,
    long? PriceCents,
    bool Active,
    string CategoryId,
    bool Groupable,
    string? Kind = null,
    IReadOnlyList<HubComboItem>? ComboItems = null)
{
    // ── Scale SKU metadata ────────────────────────────────────────────────
    public bool SoldByWeight { get; init; }
    /// <summary>
    /// Tare weight in grams for a scale SKU. It is only set alongside SoldByWeight; the default of
    /// zero means no tare.
    /// </summary>
    public int TareGrams { get; init; }
    /// <summary>
    /// Optional product code, kept apart from Id. It is null when the hub row has none.
    /// </summary>
    public string? Code { get; init; }
    /// <summary>
    /// Optional photo reference. It is null when the product has no image.
    /// </summary>
    public string? PhotoId { get; init; }
}

/// <summary>
/// One component of a combo pack.
/// </summary>
public sealed record HubComboItem(
    string ProductId,
    string Description,
    decimal Quantity,
    int Position);

/// <summary>
/// What repricing + promotion matching need about a set of products and
/// their ancestry.
/// <paramref name="CategoryNames"/> is the CategoryId → Description map; it
/// may be null.
/// <paramref name="Pizza"/>/<paramref name="Acai"/>/<paramref name="Sorvete"/>/<paramref name="Burger"/> are
/// the per-kind menus; <see cref="Menu"/> picks the one a line belongs to.
/// </summary>
public sealed record HubCatalogView(
    IReadOnlyDictionary<string, HubProduct> Products,
    IReadOnlyDictionary<string, string> CategoryParents, PromotionBook Promotions,
    IReadOnlyDictionary<string, string>? CategoryNames = null,
    PizzaCatalog? Pizza = null, PizzaCatalog? Acai = null, PizzaCatalog? Sorvete = null,
    PizzaCatalog? Burger = null)
{
    /// <summary>
    /// Dispatch order matters: IsAcai is tested first, then IsSorvete, then IsBurger, and any line
    /// with none of these set falls back to Pizza. A line with several flags set resolves to the
    /// first match. Each chosen menu may be null when the view was built without it.
    /// </summary>
    public PizzaCatalog? Menu(ComposedLine line) => line.IsAcai ? Acai : line.IsSorvete ? Sorvete : line.IsBurger ? Burger : Pizza;
}

/// <summary>
/// Product + parent-category reads over the hub's own API.
/// </summary>
public interface IHubCatalog
{
    /// <summary>
    /// Products for the given ids plus the product→parent-category map and
    /// the hierarchical promotion tree.
    /// </summary>
    Task<HubCatalogView> ViewAsync(
        IReadOnlyCollection<string> productIds, CancellationToken ct = default);

    /// <summary>
    /// The store's pizza engine menu.
    /// </summary>
    Task<PizzaCatalog?> PizzaAsync(CancellationToken ct = default);

    /// <summary>
    /// The store's Açaí engine catalog; null by default.
    /// </summary>
    Task<PizzaCatalog?> AcaiAsync(CancellationToken ct = default) => Task.FromResult<PizzaCatalog?>(null);

    /// <summary>
    /// The store's Sorvete (ice-cream cup) engine catalog; null by default.
    /// </summary>
    Task<PizzaCatalog?> SorveteAsync(CancellationToken ct = default) => Task.FromResult<PizzaCatalog?>(null);

    /// <summary>
    /// The POS payment method list; null when not configured.
    /// </summary>
    Task<IReadOnlyList<PaymentMethodConfig>?> PaymentMethodsAsync(
        CancellationToken ct = default) => Task.FromResult<IReadOnlyList<PaymentMethodConfig>?>(null);

    /// <summary>
    /// Every product sold by weight; empty by default.
    /// </summary>
    Task<IReadOnlyList<HubProduct>> WeighedProductsAsync(
        CancellationToken ct = default) => Task.FromResult<IReadOnlyList<HubProduct>>([]);

    /// <summary>
    /// The menu a composed line edits against, dispatched by the line's kind
    /// to the split accessors.
    /// </summary>
    Task<PizzaCatalog?> MenuAsync(ComposedLine line, CancellationToken ct = default) =>
        line.IsAcai ? AcaiAsync(ct) : line.IsSorvete ? SorveteAsync(ct) : line.IsBurger ? BurgerAsync(ct) : PizzaAsync(ct);

    /// <summary>
    /// The store's Burger engine catalog; null by default.
    /// </summary>
    Task<PizzaCatalog?> BurgerAsync(CancellationToken ct = default) => Task.FromResult<PizzaCatalog?>(null);
}
