using System.Text.Json;
using Belbeza.Core.Api;
using Belbeza.Core.Data;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Services;

/// <summary>
/// The locally cached observation catalog used by composable products.  One
/// document drives both itemized pickers and counted quantity steppers; this
/// class revalidates it against the server by version.
/// </summary>
public sealed class ObservationService : IDisposable
{
    private readonly LocalDb _db;
    private readonly Func<string?, CancellationToken, Task<ObservationSync>> _fetch;
    private readonly SemaphoreSlim _lock = new(1, 1);
    /// <summary>
    /// Set after the first load attempt even when the cache was empty or unreadable, so later
    /// LoadAsync calls never hit the database again.
    /// </summary>
    private bool _loaded;

    public ObservationService(BelbezaApi api, LocalDb db)
        : this(db, (version, ct) => api.GetAsync(SyncPath(version), BelbezaJson.Default.ObservationSync, ct))
    {
        ArgumentNullException.ThrowIfNull(api);
    }

    /// <summary>
    /// The fetch delegate takes the current version, or null, so tests can supply responses without
    /// an BelbezaApi.
    /// </summary>
    public ObservationService(LocalDb db, Func<string?, CancellationToken, Task<ObservationSync>> fetch)
    {
        _db = db;
        _fetch = fetch;
    }

    /// <summary>
    /// An empty or null version produces the bare path, which requests a full catalog.
    /// </summary>
    public static string SyncPath(string? version) =>
        version is { Length: > 0 }
            ? "/sync/observations?version=" + Uri.EscapeDataString(version)
            : "/sync/observations";

    public ObservationCatalog? Catalog { get; private set; }

    public event EventHandler? Changed;

    public async Task<ObservationCatalog?> LoadAsync()
    {
        if (_loaded)
            return Catalog;

        try
        {
            if (await _db.ObservationsAsync().ConfigureAwait(false) is { } json)
                Catalog = Parse(json);
        }
        catch (Exception ex) when (ex is JsonException or Microsoft.Data.Sqlite.SqliteException)
        {
            Catalog = null;
        }

        _loaded = true;
        return Catalog;
    }

    internal static ObservationCatalog? Parse(string json) =>
        JsonSerializer.Deserialize<ObservationCatalog>(json, BelbezaJson.Default.ObservationCatalog);

    /// <summary>
    /// Revalidates the active catalog.  An expected module absence clears stale
    /// cache and returns true only when the visible catalog changed.  Transport
    /// and server faults leave the last good cache untouched.
    /// </summary>
    public async Task<bool> SyncAsync(CancellationToken ct = default)
    {
        await _lock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            await LoadAsync().ConfigureAwait(false);
            // The load must finish first so the request carries the cached version and the server
            // can answer not-modified.
            var result = await _fetch(Catalog?.Version, ct).ConfigureAwait(false);

            if (!result.Active)
            {
                // With nothing cached, the inactive module changes nothing visible, so no event
                // fires and no delete is issued.
                if (Catalog is null)
                    return false;

                await _db.DeleteObservationsAsync().ConfigureAwait(false);
                Catalog = null;
                Changed?.Invoke(this, EventArgs.Empty);
                return true;
            }

            // A not-modified reply is trusted only while a catalog is in memory. Without one, the
            // reply's own fields are used to rebuild it.
            if (result.NotModified && Catalog is not null)
                return false;

            var next = new ObservationCatalog(
                result.Version,
                result.Categories ?? Array.Empty<ObservationCategoryOptions>());

            // A new body with the same version as the current one is not stored again and does not
            // raise Changed.
            if (Catalog is not null && Catalog.Version == next.Version)
                return false;

            await _db.SaveObservationsAsync(
                next.Version,
                JsonSerializer.Serialize(next, BelbezaJson.Default.ObservationCatalog)).ConfigureAwait(false);

            // The catalog is persisted before it is swapped in memory. If the save throws, the old
            // catalog stays active.
            Catalog = next;
            Changed?.Invoke(this, EventArgs.Empty);
            return true;
        }
        finally
        {
            _lock.Release();
        }
    }

    public IReadOnlyList<ObservationOptionRef> OptionsFor(
        string? categoryId,
        IReadOnlyDictionary<string, string> parents)
    {
        ArgumentNullException.ThrowIfNull(parents);
        return Observations.OptionsFor(Catalog, categoryId, id => parents.GetValueOrDefault(id));
    }

    /// <summary>Back-office preview uses the draft catalog without touching POS storage.</summary>
    public void UseForPreview(ObservationCatalog catalog)
    {
        Catalog = catalog;
        // Marks the catalog as loaded so a later LoadAsync does not overwrite the preview with the
        // stored catalog.
        _loaded = true;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    public void Dispose() => _lock.Dispose();
}
