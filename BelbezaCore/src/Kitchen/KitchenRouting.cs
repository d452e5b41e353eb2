namespace Belbeza.Core.Kitchen;

/// <summary>
/// Product→sector routing. Pure tables + maths, no IO.
/// </summary>
public sealed class KitchenRouting
{
    /// <param name="sectors">id → (printOrder, displayName) for every ACTIVE sector.</param>
    /// <param name="productSectors">specific routes, productId → sectorIds.</param>
    /// <param name="categorySectors">catch-all per category, categoryId → sectorIds.</param>
    /// <param name="defaultSectorId">sector of last resort.</param>
    /// <param name="productPrep">per-product override; null → <paramref name="defaultPrep"/>.</param>
    /// <param name="defaultPrep">admin default prep minutes; null → 15.</param>
    public KitchenRouting(
        IReadOnlyDictionary<string, (int PrintOrder, string Name)> sectors,
        IReadOnlyDictionary<string, IReadOnlyCollection<string>> productSectors,
        IReadOnlyDictionary<string, IReadOnlyCollection<string>> categorySectors,
        string defaultSectorId,
        IReadOnlyDictionary<string, int?> productPrep,
        int? defaultPrep)
    {
        Sectors = sectors;
        ProductSectors = productSectors;
        CategorySectors = categorySectors;
        DefaultSectorId = defaultSectorId;
        ProductPrep = productPrep;
        DefaultPrep = defaultPrep;
    }

    public IReadOnlyDictionary<string, (int PrintOrder, string Name)> Sectors { get; }
    public IReadOnlyDictionary<string, IReadOnlyCollection<string>> ProductSectors { get; }
    public IReadOnlyDictionary<string, IReadOnlyCollection<string>> CategorySectors { get; }
    public string DefaultSectorId { get; }
    public IReadOnlyDictionary<string, int?> ProductPrep { get; }
    public int? DefaultPrep { get; }

    /// <summary>Specific product route wins, else the category catch-all
    /// (the product's own category, then its parent), else the default
    /// sector if it is active. Prep: per-product override, else the default,
    /// else 15 min.</summary>
    public (IReadOnlyList<string> SectorIds, int PrepMinutes) Route(string productId, string? categoryId, string? parentCategoryId)
    {
        // An explicit null in ProductPrep falls through to the default. An explicit 0 is kept as 0
        // minutes.
        var prep = ProductPrep.GetValueOrDefault(productId) is { } p ? p : DefaultPrep ?? 15;
        var routed = ActiveSectors(ProductSectors.GetValueOrDefault(productId));
        // Falls through whenever the specific route has no active sector, not only when it is
        // absent.
        if (routed.Count == 0 && categoryId is not null) routed = ActiveSectors(CategorySectors.GetValueOrDefault(categoryId));
        if (routed.Count == 0 && parentCategoryId is not null) routed = ActiveSectors(CategorySectors.GetValueOrDefault(parentCategoryId));
        // The default sector is used only if it is active. Otherwise the route is empty.
        if (routed.Count == 0 && DefaultSectorId is not null && Sectors.ContainsKey(DefaultSectorId)) routed = new() { DefaultSectorId };
        return (Order(routed), prep);
    }

    /// <summary>
    /// Drops inactive or unknown sectors and duplicates, so a route listing only inactive sectors
    /// counts as empty.
    /// </summary>
    List<string> ActiveSectors(IReadOnlyCollection<string>? ids) =>
        ids is null ? [] : ids.Where(Sectors.ContainsKey).Distinct(StringComparer.Ordinal).ToList();

    ///<summary>printOrder asc, name asc, id asc (all ordinal).</summary>
    public IReadOnlyList<string> Order(IEnumerable<string> ids) =>
        ids.OrderBy(id => Sectors.TryGetValue(id, out var o) ? o.PrintOrder : int.MaxValue)
           .ThenBy(id => Sectors.TryGetValue(id, out var o) ? o.Name : "", StringComparer.Ordinal)
           .ThenBy(id => id, StringComparer.Ordinal)
           .ToList();
}
