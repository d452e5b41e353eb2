using System.Net.Http;
using System.Text.Json;
using Belbeza.Core.Api;
using Belbeza.Core.Data;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Services;

/// <summary>
/// Owns the cached catalog of one composed product line and translates the
/// device API into model-level calls.  Offline-first: the cached catalog is
/// used when the server cannot be reached.
/// </summary>
public sealed class PizzaService : IDisposable
{
    private readonly BelbezaApi _api;
    private readonly LocalDb _db;
    private readonly SemaphoreSlim _lock = new(1, 1);

    public PizzaService(BelbezaApi api, LocalDb db, ComposedLine? line = null)
    {
        _api = api;
        _db = db;
        Line = line ?? ComposedLine.Pizza;
    }

    /// <summary>The orderable product this instance serves.</summary>
    public ComposedLine Line { get; }

    public PizzaCatalog? Catalog { get; private set; }

    public event EventHandler? Changed;

    /// <summary>Loads the cached catalog so the app starts instantly, before any sync.</summary>
    public async Task<PizzaCatalog?> LoadAsync()
    {
        // Only a non-null catalog short-circuits. An empty or unreadable cache is retried on every
        // call.
        if (Catalog is not null)
            return Catalog;

        try
        {
            if (await _db.MenuCatalogAsync(Line).ConfigureAwait(false) is { } cached)
                Catalog = Parse(cached.Payload);
        }
        catch (Exception ex) when (ex is System.Text.Json.JsonException or Microsoft.Data.Sqlite.SqliteException)
        {
            Catalog = null;
        }

        return Catalog;
    }

    internal static PizzaCatalog? Parse(string json) =>
        JsonSerializer.Deserialize<PizzaCatalog>(json, BelbezaJson.Default.PizzaCatalog);

    /// <summary>
    /// Revalidates the catalog with If-None-Match.  Returns <c>true</c> only when
    /// the catalog changed; a 304 or a transport fault leaves the cache untouched,
    /// which offline-first treats as "still good".
    /// </summary>
    public async Task<bool> SyncAsync(CancellationToken ct = default)
    {
        await _lock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            await LoadAsync().ConfigureAwait(false);
            // The stored row is read again to get the ETag, which Catalog itself does not carry.
            var cached = await _db.MenuCatalogAsync(Line).ConfigureAwait(false);

            DeviceResponse res;
            try
            {
                res = await _api.DeviceCallAsync(HttpMethod.Get, "/api/app" + Line.Api("catalog"), null,
                    ifNoneMatch: Catalog is null ? null : cached?.ETag, ct: ct).ConfigureAwait(false);
            }
            catch (ApiException ex) when (ex.Code == "module_inactive")
            {
                await _db.DeleteMenuCatalogAsync(Line).ConfigureAwait(false);
                var hadCatalog = Catalog is not null;
                Catalog = null;
                if (hadCatalog)
                    Changed?.Invoke(this, EventArgs.Empty);
                return hadCatalog;
            }

            // A 304 or an empty body both keep the current catalog. Other ApiExceptions propagate
            // with the cache untouched.
            if (res.Status == 304 || res.Body is null)
                return false;

            var catalog = Parse(res.Body) ?? throw new ApiException("invalid_response", "Resposta inesperada do servidor.", 0);
            // The body and ETag are saved even when the version is unchanged, so the next request
            // revalidates against the newest ETag.
            await _db.SaveMenuCatalogAsync(Line, res.Body, res.ETag).ConfigureAwait(false);

            // Change is judged by version only. A new body with the same version replaces Catalog
            // without raising Changed.
            var changed = Catalog?.Version != catalog.Version;
            Catalog = catalog;
            if (changed)
                Changed?.Invoke(this, EventArgs.Empty);
            return changed;
        }
        finally
        {
            _lock.Release();
        }
    }

    /// <summary>
    /// Back-office preview: swaps in a draft catalog without touching the cache
    /// or the network.  The draft is never persisted.
    /// </summary>
    public void UseForPreview(PizzaCatalog catalog)
    {
        // Unlike ObservationService, no loaded flag exists here. LoadAsync returns this draft
        // while it is set, since Catalog is non-null.
        Catalog = catalog;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The request type is chosen by line: açaí, then sorvete, then burger, with pizza as the
    /// fallback. Every branch parses the reply as a PizzaQuote.
    /// </summary>
    public Task<PizzaQuote> QuoteAsync(PizzaInput pizza, CancellationToken ct = default) =>
        Line.IsAcai
            ? _api.PostAsync(Line.Api("quote"), new AcaiQuoteRequest(pizza),
                BelbezaJson.Default.AcaiQuoteRequest, BelbezaJson.Default.PizzaQuote, ct)
            : Line.IsSorvete
                ? _api.PostAsync(Line.Api("quote"), new SorveteQuoteRequest(pizza),
                    BelbezaJson.Default.SorveteQuoteRequest, BelbezaJson.Default.PizzaQuote, ct)
                : Line.IsBurger
                    ? _api.PostAsync(Line.Api("quote"), new BurgerQuoteRequest(pizza),
                        BelbezaJson.Default.BurgerQuoteRequest, BelbezaJson.Default.PizzaQuote, ct)
                    : _api.PostAsync(Line.Api("quote"), new PizzaQuoteRequest(pizza, null),
                        BelbezaJson.Default.PizzaQuoteRequest, BelbezaJson.Default.PizzaQuote, ct);

    /// <summary>
    /// Combo quotes always use the pizza request shape, with the single-item slot left null,
    /// regardless of the line.
    /// </summary>
    public Task<PizzaComboQuote> QuoteAsync(PizzaComboInput combo, CancellationToken ct = default) =>
        _api.PostAsync(Line.Api("quote"), new PizzaQuoteRequest(null, combo),
            BelbezaJson.Default.PizzaQuoteRequest, BelbezaJson.Default.PizzaComboQuote, ct);

    public void Dispose() => _lock.Dispose();
}
