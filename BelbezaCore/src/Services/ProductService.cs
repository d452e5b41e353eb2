using Belbeza.Core.Api;
using Belbeza.Core.Data;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Services;

/// <summary>Catalogo operacional no canal Produtos (fora do ciclo de venda):
/// leitura local imediata + sincronia por cursor de revisao. Fonte unica para
/// Caixa, Vendas, Apresentacao e, depois, Scanner/PDV. A busca sempre sai do
/// SQLite local, nunca do hardware ou da rede a cada tecla.</summary>
public sealed class ProductService : IDisposable
{
    BelbezaApi _api;
    LocalDb _db;
    const string Collection = "products";
    readonly SemaphoreSlim _syncLock = new(1, 1);

    public ProductService(BelbezaApi api, LocalDb db)
    {
        _api = api;
        _db = db;
    }

    /// <summary>Busca local por prefixo de nome/codigo/GTIN (dedup no SQL).
    /// Lexico/sintatico (coluna Search) — nunca o hub nem a IA.</summary>
    public Task<List<LocalProduct>> SearchAsync(string query, bool onlyActive = false,
        int limit = 300, string? category = null, bool withPrice = false) =>
        _db.SearchProductsAsync(Money.NormalizeSearch(query), (query ?? "").Trim(),
            onlyActive, limit, category, withPrice);

    public Task<List<ProductCategorySync>> CategoriesAsync() => _db.CategoriesAsync();

    public async Task<bool> SyncCategoriesAsync(CancellationToken ct = default)
    {
        var rows = await _api.GetAsync("/sync/categories", BelbezaJson.Default.ListProductCategorySync, ct)
            .ConfigureAwait(false);
        var current = await _db.CategoriesAsync().ConfigureAwait(false);
        // Returns false when the server list matches the local one in order and content, which
        // avoids rewriting an unchanged table.
        if (current.SequenceEqual(rows)) return false;
        await _db.ReplaceCategoriesAsync(rows).ConfigureAwait(false);
        return true;
    }
    /// <summary>Todos os produtos ativos vendidos a granel (peso/volume) para a tela
    /// de venda por peso.</summary>
    public async Task<List<LocalProduct>> WeighedAsync() =>
        Comandeira.TileProducts(await _db.WeighedProductsAsync().ConfigureAwait(false));

    /// <summary>Caminho do scanner: resolve um codigo (EAN/GTIN/interno) no item
    /// completo ou null quando o SQLite ainda nao tem esse produto.</summary>
    public Task<LocalProduct?> ByCodeAsync(string code) =>
        _db.ProductByCodeAsync((code ?? "").Trim());

    public Task<List<LocalProduct>> ByIdsAsync(IReadOnlyCollection<string> ids) =>
        _db.ProductsByIdsAsync(ids);

    public Task<int> CountAsync() => _db.ProductCountAsync();

    /// <summary>Aplica as revisoes apos o cursor salvo. Novo dispositivo comeca
    /// do inicio e materializa o catalogo; dispositivo atrasado so recebe o delta.</summary>
    public async Task<int> SyncAsync(CancellationToken ct = default)
    {
        // Only one sync runs at a time, so two overlapping calls cannot read the same cursor and
        // apply the same pages twice.
        await _syncLock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // A device that has never synced starts from whatever this returns for a missing
            // cursor, which materialises the whole catalogue.
            var cursor = await _db.SyncCursorAsync(Collection).ConfigureAwait(false);
            var changed = 0;
            ProductSyncPage page;
            do
            {
                page = await _api
                    .GetAsync("/sync/products" + BelbezaApi.Query(("cursor", cursor)),
                        BelbezaJson.Default.ProductSyncPage, ct)
                    .ConfigureAwait(false);

                // The Search column is built from the description plus the code, normalised the
                // same way as the query in SearchAsync, so prefix matching agrees on both sides.
                var rows = page.Rows
                    .Where(r => !r.Deleted)
                    .Select(r => (Product: new LocalProduct(r.Id, r.Code, r.Gtin,
                            r.Description, r.PriceCents, r.Status == "active",
                            r.PhotoId, r.CategoryId, r.SoldByWeight, r.TareGrams,
                            r.Groupable),
                        Search: Money.NormalizeSearch(r.Description + " " + r.Code),
                        r.UpdatedAt))
                    .ToList();
                // Tombstoned rows are removed locally rather than stored, which is why they are
                // split from the upserts.
                var deletedIds = page.Rows.Where(r => r.Deleted).Select(r => r.Id).ToList();
                cursor = page.Cursor;
                // Changes and the new cursor go in one call, so an interrupted sync resumes after
                // the last applied page instead of skipping or repeating it.
                await _db.ApplyProductChangesAsync(rows, deletedIds, Collection, cursor)
                    .ConfigureAwait(false);
                // The count includes deletions, so a sync that only removed products still reports
                // work done.
                changed += page.Rows.Count;
            } while (page.More);
            return changed;
        }
        finally { _syncLock.Release(); }
    }

    public async Task<IReadOnlyList<ProductThumb>> ThumbsAsync(
        IReadOnlyList<string> ids, CancellationToken ct = default) =>
        (await _api.PostAsync("/sync/product-thumbs",
            new ThumbsRequest(ids), BelbezaJson.Default.ThumbsRequest,
            BelbezaJson.Default.ThumbsResponse, ct).ConfigureAwait(false)).Thumbs;

    public void Dispose() => _syncLock.Dispose();
}
