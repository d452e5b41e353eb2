using Belbeza.Core.Api;
using Belbeza.Core.Data;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Services;

/// <summary>Promocoes no cliente: a busca e o caixa leem o cache da assinatura
/// local sem rede, e a assinatura do snapshot viaja em cada venda para o backend
/// validar o desconto exibido (erro de preco nunca cobrado).</summary>
public sealed class PromotionService : IDisposable
{
    BelbezaApi _api;
    LocalDb _db;
    const string Collection = "promotions";
    readonly SemaphoreSlim _syncLock = new(1, 1);
    bool _loaded;

    public PromotionService(BelbezaApi api, LocalDb db)
    {
        _api = api;
        _db = db;
        Book = PromotionBook.Empty;
    }

    /// <summary>Snapshot vigente; trocado inteiro no refresh, nunca mutado.</summary>
    public PromotionBook Book { get; private set; }

    /// <summary>Disparado apos qualquer refresh (cache/live/CRUD) para as telas
    /// reprecificarem a comanda aberta e badgearem a busca.</summary>
    public event EventHandler? Changed;

    /// <summary>Carregamento unico do cache persistido, na inicializacao do app
    /// (antes do primeiro scan), para o caixa reprecificar imediatamente.</summary>
    public async Task EnsureLoadedAsync()
    {
        // This check runs without the lock so later calls skip the wait; the second check under
        // the lock stops two first callers from both loading.
        if (_loaded) return;
        await _syncLock.WaitAsync().ConfigureAwait(false);
        try
        {
            if (_loaded) return;
            var cached = await _db.PromotionsAsync().ConfigureAwait(false);
            Book = new PromotionBook(cached);
            _loaded = true;
        }
        finally { _syncLock.Release(); }
        // Raised after releasing the lock so handlers can call back into this service without
        // blocking on the semaphore.
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Pull barato por assinatura no foco da tela: sem mudanca o snapshot
    /// fica como esta; com mudanca o app troca o snapshot/cache.</summary>
    public async Task<bool> SyncAsync(CancellationToken ct = default)
    {
        // Called before taking the lock because EnsureLoadedAsync takes the same non-reentrant
        // semaphore and would deadlock inside it.
        await EnsureLoadedAsync().ConfigureAwait(false);
        await _syncLock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            var signature = await _db.SyncCursorAsync(Collection).ConfigureAwait(false);
            var live = await _api.GetAsync("/promotions/live" + BelbezaApi.Query(("signature", signature)),
                BelbezaJson.Default.LivePromotions, ct).ConfigureAwait(false);
            // A null signature means nothing has been stored yet, so the snapshot is written even
            // when the server reports it unchanged.
            if (live.Unchanged && signature is not null) return false;
            await _db.ReplacePromotionsAsync(live.Campaigns, live.Signature).ConfigureAwait(false);
            // The book is replaced as a whole object, never edited, so readers holding the old
            // snapshot see a consistent set.
            Book = new PromotionBook(live.Campaigns);
        }
        finally { _syncLock.Release(); }
        Changed?.Invoke(this, EventArgs.Empty);
        return true;
    }

    /// <summary>
    /// A status of "all" is sent as no filter at all.
    /// </summary>
    public Task<PromotionPage?> ListAsync(string? q, string? status, string? cursor,
        CancellationToken ct = default) =>
        _api.GetAsync("/promotions" + BelbezaApi.Query(
            ("q", q), ("status", status == "all" ? null : status), ("cursor", cursor)),
            BelbezaJson.Default.PromotionPage, ct);

    public Task<Promotion?> GetAsync(string id, CancellationToken ct = default) =>
        _api.GetAsync("/promotions/" + id, BelbezaJson.Default.Promotion, ct);

    public Task<Promotion?> CreateAsync(PromotionInput input, CancellationToken ct = default) =>
        AfterChange(_api.PostAsync("/promotions", input, BelbezaJson.Default.PromotionInput,
            BelbezaJson.Default.Promotion, ct));

    public Task<Promotion?> UpdateAsync(string id, PromotionUpdate input, CancellationToken ct = default) =>
        AfterChange(_api.PatchAsync("/promotions/" + id, input, BelbezaJson.Default.PromotionUpdate,
            BelbezaJson.Default.Promotion, ct));

    public Task<Promotion?> ActionAsync(string id, string action, CancellationToken ct = default) =>
        AfterChange(_api.PostAsync("/promotions/" + id + "/" + action, new EmptyInput(),
            BelbezaJson.Default.EmptyInput, BelbezaJson.Default.Promotion, ct));

    public Task<OkResult?> DeleteAsync(string id, CancellationToken ct = default) =>
        AfterChange(_api.DeleteAsync("/promotions/" + id, BelbezaJson.Default.OkResult, ct));

    /// <summary>Toda mutacao refresca logo a assinatura da unidade para todos os
    /// terminais reprecificarem na hora (sem TTL de cache no caixa). Falha do
    /// refresh nao mascara uma mutacao que ja deu certo: o proximo foco recupera.</summary>
    async Task<T?> AfterChange<T>(Task<T?> call)
    {
        var result = await call.ConfigureAwait(false);
        // Only ApiException is swallowed; any other failure of the refresh propagates even though
        // the mutation already succeeded.
        try { await SyncAsync().ConfigureAwait(false); }
        catch (ApiException) { }
        return result;
    }

    public void Dispose() => _syncLock.Dispose();
}
