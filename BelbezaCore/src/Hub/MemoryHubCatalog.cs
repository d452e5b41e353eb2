using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Hub;

/// <summary>Catálogo em memória para hosts/testes embarcados e Hub local.</summary>
public sealed class MemoryHubCatalog : IHubCatalog
{
    /// <summary>Catálogo ativo em <see cref="PizzaAsync"/> (troque livremente: <c>cat.Pizza = outro</c>).</summary>
    public PizzaCatalog? Pizza { get; set; }
    /// <summary>
    /// The task is already completed, so cancellation is never observed; whatever Pizza holds at
    /// call time is returned, including null.
    /// </summary>
    public Task<PizzaCatalog?> PizzaAsync(CancellationToken ct = default) =>
        Task.FromResult<PizzaCatalog?>(Pizza);
    /// <summary>
    /// Acai, Sorvete and Burger follow the same pattern as Pizza: settable catalogs returned as is,
    /// null meaning none is configured.
    /// </summary>
    public PizzaCatalog? Acai { get; set; }
    public Task<PizzaCatalog?> AcaiAsync(CancellationToken ct = default) =>
        Task.FromResult<PizzaCatalog?>(Acai);
    public PizzaCatalog? Sorvete { get; set; }
    public Task<PizzaCatalog?> SorveteAsync(CancellationToken ct = default) =>
        Task.FromResult<PizzaCatalog?>(Sorvete);
    public PizzaCatalog? Burger { get; set; }
    public Task<PizzaCatalog?> BurgerAsync(CancellationToken ct = default) =>
        Task.FromResult<PizzaCatalog?>(Burger);

    /// <summary>Leitura única e coerente do cardápio do cliente (vitrine por fio).</summary>
    public Task<HubCatalogView> ViewAsync(IReadOnlyCollection<string> productIds, CancellationToken ct = default) =>
        Task.FromResult(new HubCatalogView(Products, CategoryParents, Promotions,
            CategoryNames, null, null, null, null));

    /// <summary>Produtos comuns indexados pelo id (SKU).</summary>
    public Dictionary<string, HubProduct> Products { get; } = new(StringComparer.Ordinal);

    /// <summary>Produto -> categoria (id da categoria).</summary>
    public Dictionary<string, string> CategoryParents { get; } = new(StringComparer.Ordinal);

    /// <summary>Promoções configuradas (pontuais e recorrentes).</summary>
    public PromotionBook Promotions { get; set; } = PromotionBook.Empty;

    /// <summary>Categoria → nome (<c>config.categorias</c>).</summary>
    public Dictionary<string, string> CategoryNames { get; } = new(StringComparer.Ordinal);

    /// <summary>
    /// PaymentMethodsAsync hands this list out without a null check, so callers receive null while
    /// it is unset.
    /// </summary>
    public List<PaymentMethodConfig>? PaymentMethods { get; set; }

    public Task<IReadOnlyList<PaymentMethodConfig>> PaymentMethodsAsync(CancellationToken ct = default) =>
        Task.FromResult<IReadOnlyList<PaymentMethodConfig>>(PaymentMethods!);

    /// <summary>
    /// Only products sold by weight are listed, ordered by description and then by id with
    /// ordinal comparison, so equal descriptions still give a stable order.
    /// </summary>
    public Task<IReadOnlyList<HubProduct>> WeighedProductsAsync(CancellationToken ct = default) =>
        Task.FromResult<IReadOnlyList<HubProduct>>(Products.Values
            .Where(p => p.SoldByWeight).OrderBy(p => p.Description, StringComparer.Ordinal)
            .ThenBy(p => p.Id, StringComparer.Ordinal).ToList());
}
