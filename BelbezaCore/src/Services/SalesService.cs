using System.Text.Json;
using Belbeza.Core.Api;
using Belbeza.Core.Data;

namespace Belbeza.Core.Services;

/// <summary>
/// Registers sales with one <c>POST /sales</c>. On a transport failure the sale is queued in a local
/// outbox and replayed later, in order, for the operator who queued it.
/// </summary>
public sealed class SalesService : IDisposable
{
    /// <summary>Fires when the outbox changes (enqueue, flush, discard).</summary>
    public event EventHandler? OutboxChanged;

    /// <summary>
    /// Shared client for every call here, including the outbox replay.
    /// </summary>
    private BelbezaApi api;
    private LocalDb db;
    /// <summary>
    /// Read at queue time to stamp the outbox row, and again before and during each flush pass. A
    /// null result means no operator is active, and FlushAsync then sends nothing.
    /// </summary>
    private Func<string?> currentOperator;
    /// <summary>
    /// One permit, so two flush passes never read the same pending chain at once. Otherwise both
    /// could post a row before either deletes it.
    /// </summary>
    private readonly SemaphoreSlim _flushLock = new(1, 1);

    public SalesService(BelbezaApi api, LocalDb db, Func<string?> currentOperator)
    {
        this.api = api;
        this.db = db;
        this.currentOperator = currentOperator;
    }

    /// <summary>Registers a sale; on a transport failure queues it with a fresh client id.</summary>
    /// <param name="input">The sale sent.</param>
    /// <param name="summary">Label for the outbox row.</param>
    /// <param name="totalCents">Sale total for the outbox row.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The registered sale, or the sale as queued under its new client id.</returns>
    /// <remarks>
    /// Sales paid on credit are never queued. Non-transient failures propagate to the caller.
    /// </remarks>
    public async Task<SaleOutcome> CreateAsync(SaleInput input, string summary, long totalCents, CancellationToken ct = default)
    {
        // All over an empty payment list is true, so a sale with no payments can still be queued.
        bool queueable = input.Payments.All(p => p.Method != "credit");
        try
        {
            // Continuations run without the caller's context, so later code, including event
            // handlers, may run on a pool thread.
            return new SaleOutcome.Done(await PostAsync(input, ct).ConfigureAwait(false));
        }
        catch (ApiException e) when (queueable && IsTransient(e))
        {
            // A fresh id replaces any RequestId the input carried. The stored payload and the
            // outbox key share it, so later deletes and error stamps address this row.
            string rid = Guid.NewGuid().ToString();
            // The with-expression builds a copy, and the caller's input keeps its own RequestId.
            SaleInput queued = input with { RequestId = rid };
            // The total, item count and summary are display data for the outbox list. The
            // timestamp is UTC Unix milliseconds. The operator active now is stored with the row,
            // and FlushAsync only asks for pending rows of the active operator.
            await db.SaveOutboxAsync(new OutboxSale(rid,
                JsonSerializer.Serialize(queued, BelbezaJson.Default.SaleInput), totalCents, queued.Items.Count, summary,
                DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), null, currentOperator())).ConfigureAwait(false);
            // Raised only after the save completes, so handlers that re-read the outbox see the
            // new row.
            OutboxChanged?.Invoke(this, EventArgs.Empty);
            // The caller gets the queued copy under the new id, not a server-side Sale.
            return new SaleOutcome.Queued(queued);
        }
    }

    /// <summary>
    /// CreateAsync and FlushAsync share this one POST, so a replay hits the same endpoint with the
    /// same body shape.
    /// </summary>
    private Task<Sale> PostAsync(SaleInput input, CancellationToken ct) =>
        api.PostAsync("/sales", input, BelbezaJson.Default.SaleInput, BelbezaJson.Default.Sale, ct);

    /// <summary>Emits the NFC-e for a sale.</summary>
    /// <param name="saleId">Sale to emit the NFC-e for.</param>
    /// <param name="consumerDocument">Consumer CPF/CNPJ, or null.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The NFC-e id and current state.</returns>
    public Task<NfceSummary> EmitNfceAsync(string saleId, string? consumerDocument = null, CancellationToken ct = default) =>
        api.PostAsync($"/sales/{saleId}/nfce", new NfceEmitInput(Guid.NewGuid().ToString(), consumerDocument),
            BelbezaJson.Default.NfceEmitInput, BelbezaJson.Default.NfceSummary, ct);

    /// <summary>Reads the current NFC-e state of a sale.</summary>
    /// <param name="saleId">The sale id.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The NFC-e id and current state.</returns>
    public Task<NfceSummary> RefreshNfceAsync(string saleId, CancellationToken ct = default) =>
        api.GetAsync($"/sales/{saleId}/nfce", BelbezaJson.Default.NfceSummary, ct);

    /// <summary>The DANFE of an NFC-e.</summary>
    /// <param name="nfceId">NFC-e id (from <see cref="EmitNfceAsync"/>).</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The parsed DANFE-NFC-e.</returns>
    public Task<Danfe> GetDanfeAsync(string nfceId, CancellationToken ct = default) =>
        api.GetAsync($"/nfce/{nfceId}/danfe", BelbezaJson.Default.Danfe, ct);

    /// <summary>Asks the server to resend an NFC-e.</summary>
    public Task<NfceSummary> ResendNfceAsync(string nfceId, CancellationToken ct = default) =>
        api.PostAsync($"/nfce/{nfceId}/resend", new EmptyInput(), BelbezaJson.Default.EmptyInput,
            BelbezaJson.Default.NfceSummary, ct);

    /// <summary>Cached payment methods.</summary>
    public Task<List<PaymentMethodConfig>> PaymentMethodsAsync() => db.PaymentMethodsAsync();

    /// <summary>Refreshes the cached payment methods from the API.</summary>
    /// <returns><c>true</c> when the cache changed.</returns>
    public async Task<bool> SyncPaymentMethodsAsync(CancellationToken ct = default)
    {
        // The fetch runs first, so a failed GET leaves the cache untouched.
        var rows = await api.GetAsync("/payment-methods", BelbezaJson.Default.ListPaymentMethodConfig, ct).ConfigureAwait(false);
        var cached = await db.PaymentMethodsAsync().ConfigureAwait(false);
        // SequenceEqual uses the element type's Equals and respects order. A reordered list counts
        // as a change and is rewritten.
        if (cached.SequenceEqual(rows)) return false;
        await db.ReplacePaymentMethodsAsync(rows).ConfigureAwait(false);
        return true;
    }

    /// <summary>Every queued sale in the outbox.</summary>
    public Task<List<OutboxSale>> QueuedAsync() => db.OutboxAsync();

    /// <summary>Number of pending outbox rows.</summary>
    public Task<int> PendingCountAsync() => db.PendingOutboxCountAsync();

    /// <summary>Number of all queued outbox rows.</summary>
    public Task<int> QueuedCountAsync() => db.OutboxCountAsync();

    /// <summary>
    /// A failure worth replaying later: transport loss, a 5xx, auth, throttling or a device block.
    /// </summary>
    public static bool IsTransient(ApiException e)
    {
        ArgumentNullException.ThrowIfNull(e);
        // For example, 503, 401 and 429 are transient. 400 and 403 are transient only when their
        // code matches below.
        if (e.Offline || e.Status >= 500 || e.Status is 401 or 429) return true;
        // Codes match exactly and case-sensitively.
        return e.Code is "operator_required" or "unauthenticated"
            or "device_blocked" or "device_clock" or "tls";
    }

    /// <summary>
    /// Replays the active operator's queued sales in order. Stops at the first transient failure so the
    /// order is kept; a hard rejection stamps the row with its error and goes on.
    /// </summary>
    /// <param name="ct">Cancels a network round trip.</param>
    /// <returns>Entries sent this pass.</returns>
    /// <remarks>If the operator changes during the pass, the pass stops.</remarks>
    public async Task<int> FlushAsync(CancellationToken ct = default)
    {
        var op = currentOperator();
        if (op is null) return 0;
        // The wait sits outside the try. A cancelled wait throws before any permit is taken, so
        // finally never releases one it does not hold.
        await _flushLock.WaitAsync(ct).ConfigureAwait(false);
        int sent = 0;
        try
        {
            // Loaded under the lock, so this pass sees rows the previous pass already deleted.
            var chain = await db.PendingOutboxAsync(op).ConfigureAwait(false);
            foreach (var row in chain)
            {
                // A mid-pass operator switch stops here. Rows already sent stay sent, and the rest
                // wait for their operator's next pass.
                if (currentOperator() != op) break;
                // Only ApiException is caught. Any other exception, such as a bad payload, ends
                // the pass and propagates after finally releases the lock.
                try
                {
                    var input = JsonSerializer.Deserialize(row.Payload, BelbezaJson.Default.SaleInput)!;
                    await PostAsync(input, ct).ConfigureAwait(false);
                    // Deleted only after the post succeeds, so no row leaves the outbox unsent.
                    await db.DeleteOutboxAsync(row.RequestId).ConfigureAwait(false);
                    sent++;
                }
                catch (ApiException e)
                {
                    if (IsTransient(e)) break; // keep the order for the next pass
                    // The row stays in the outbox with the message. RetryAsync clears it before
                    // another pass.
                    await db.SetOutboxErrorAsync(row.RequestId, e.Message).ConfigureAwait(false);
                }
            }
            // Counts only rows that were posted and then deleted.
            return sent;
        }
        finally
        {
            // Released before the event fires, so a handler that starts another flush does not
            // wait on this pass.
            _flushLock.Release();
            // Fires on every pass, even one that sent nothing or threw.
            OutboxChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>Clears a queued sale's error and flushes the outbox again.</summary>
    public async Task<int> RetryAsync(string requestId)
    {
        // The error is cleared first so the row can be picked up by the flush below. That flush
        // runs without a cancellation token.
        await db.SetOutboxErrorAsync(requestId, null).ConfigureAwait(false);
        return await FlushAsync().ConfigureAwait(false);
    }

    /// <summary>Discards a queued sale without sending it.</summary>
    public async Task DiscardAsync(string requestId)
    {
        // Deleted without posting, so the sale is never registered.
        await db.DeleteOutboxAsync(requestId).ConfigureAwait(false);
        OutboxChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>One page of sales matching the filter.</summary>
    /// <param name="filter">The list filter.</param>
    /// <param name="cursor">Continue cursor from the last page; null for the first.</param>
    /// <param name="ct">Cancels a network round trip.</param>
    /// <returns>One page of summaries.</returns>
    public Task<SalePage> ListAsync(Sales.SaleListFilter filter, string? cursor, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(filter);
        // The cursor goes through the filter's query builder, so the first page uses null.
        return api.GetAsync($"/sales{filter.ToQuery(cursor, null)}", BelbezaJson.Default.SalePage, ct);
    }

    /// <summary>Reads one sale.</summary>
    /// <param name="id">The sale id.</param>
    /// <param name="ct">Cancels a network round trip.</param>
    /// <returns>The sale graph.</returns>
    public Task<Sale> GetAsync(string id, CancellationToken ct = default) =>
        api.GetAsync($"/sales/{id}", BelbezaJson.Default.Sale, ct);

    /// <summary>Cancels a sale.</summary>
    /// <param name="id">The sale id.</param>
    /// <param name="reason">The cancellation reason.</param>
    /// <param name="refundCash">Refund the cash share.</param>
    /// <param name="ct">Cancels a network round trip.</param>
    /// <returns>The cancellation result.</returns>
    public Task<SaleCancelResult> CancelAsync(string id, string reason, bool refundCash, CancellationToken ct = default) =>
        api.PostAsync($"/sales/{id}/cancel", new SaleCancelInput(reason, refundCash),
            BelbezaJson.Default.SaleCancelInput, BelbezaJson.Default.SaleCancelResult, ct);

    /// <summary>Reads the sale settings.</summary>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The current settings.</returns>
    public Task<SaleSettings> SettingsAsync(CancellationToken ct = default) =>
        api.GetAsync("/sales/settings", BelbezaJson.Default.SaleSettings, ct);

    /// <summary>Saves the sale settings.</summary>
    /// <param name="settings">The new settings.</param>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The stored settings.</returns>
    public Task<SaleSettings> SaveSettingsAsync(SaleSettings settings, CancellationToken ct = default) =>
        api.PutAsync("/sales/settings", settings, BelbezaJson.Default.SaleSettings, BelbezaJson.Default.SaleSettings, ct);

    /// <summary>The waiters selectable on a sale.</summary>
    /// <param name="ct">Cancels the request.</param>
    /// <returns>The waiters.</returns>
    public Task<List<SaleWaiter>> WaitersAsync(CancellationToken ct = default) =>
        api.GetAsync("/sales/waiters", BelbezaJson.Default.ListSaleWaiter, ct);

    /// <summary>Customers for the picker — q filters, cursor pages.</summary>
    /// <param name="q">Search text; null for all.</param>
    /// <param name="cursor">Continue cursor from the last page; null for the first.</param>
    /// <param name="ct">Cancels a network round trip.</param>
    /// <returns>One page of customers.</returns>
    public Task<CustomerPickerPage>
        PickCustomersAsync(string? q, string? cursor, CancellationToken ct = default) =>
        api.GetAsync($"/customers/picker{BelbezaApi.Query(("q", q), ("cursor", cursor))}",
            BelbezaJson.Default.CustomerPickerPage, ct);

    /// <summary>A customer's credit statement.</summary>
    /// <param name="customerId">Customer id.</param>
    /// <param name="ct">Cancels a network round trip.</param>
    /// <returns>The credit statement.</returns>
    public Task<CustomerCredit>
        CreditAsync(string customerId, CancellationToken ct = default) =>
        api.GetAsync($"/finance/credit/{customerId}", BelbezaJson.Default.CustomerCredit, ct);

    /// <summary>
    /// After this, FlushAsync throws ObjectDisposedException when it waits on the lock.
    /// </summary>
    public void Dispose() => _flushLock.Dispose();
}
