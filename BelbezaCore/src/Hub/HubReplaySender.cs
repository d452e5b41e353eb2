using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;

namespace Belbeza.Core.Hub;

/// <summary>
/// O sender do diário: lê do SQLite (<see cref="HubDb.PendingEpochs"/> + <see
/// cref="HubDb.OpsAfter"/>), manda pra <see cref="IHubCloud.ReplayAsync"/> em lotes
/// por época e grava no diário o resultado de cada ofensa.
/// Falhas de rede, JSON, SQLite ou da nuvem fazem o loop retentar com backoff
/// (1s,2s,4s,… até 5min).
/// Três códigos viram alerta via <see cref="Stuck"/>, sem apagar nada:
/// <c>op_mismatch</c>, <c>epoch_mismatch</c> e <c>not_hub</c>.
/// </summary>
public sealed class HubReplaySender : IDisposable
{
    /// <summary>Teto de backoff entre tentativas.</summary>
    public static readonly TimeSpan MaxBackoff = TimeSpan.FromMinutes(5);

    /// <summary>Ociosidade: quanto o loop espera de pedido novo antes de tentar de novo.</summary>
    public static readonly TimeSpan Idle = TimeSpan.FromSeconds(30);

    /// <summary>Ofensas por lote enviado à nuvem.</summary>
    public const int BatchSize = 200;

    private readonly HubDb _db;
    private readonly IHubCloud _cloud;
    private readonly Func<DateTimeOffset> _now;
    private readonly SemaphoreSlim _wake = new(0, int.MaxValue);
    // Kick e o loop disputam para enviar; um lote por vez.
    private readonly SemaphoreSlim _sending = new(1, 1);
    private readonly CancellationTokenSource _stop = new();
    private readonly ConcurrentDictionary<(long Epoch, long Seq), HubReplayItem> _results = new();
    private Task? _loop;

    /// <summary>
    /// Resultado da nuvem para uma ofensa. É cache de processo; o SQLite
    /// continua sendo a fonte durável quando o processo reinicia.
    /// </summary>
    public HubReplayItem? Result(long epoch, long seq)
        => _results.GetValueOrDefault((epoch, seq));

    public HubReplaySender(HubDb db, IHubCloud cloud, Func<DateTimeOffset>? now = null)
    { _db = db; _cloud = cloud; _now = now ?? (() => DateTimeOffset.UtcNow); }

    /// <summary>Falhas consecutivas desde o último sucesso — zera num sucesso.</summary>
    public int Failures { get; private set; }

    /// <summary>Último código de alerta — null depois de uma passada sem erro.</summary>
    public string? StuckCode { get; private set; }

    /// <summary>Último sucesso de replay.</summary>
    public DateTimeOffset? LastSuccessAt { get; private set; }

    /// <summary>A última falha foi de rede: <see cref="Api.ApiException"/> offline ou <see cref="HttpRequestException"/>.</summary>
    public bool LastFailureOffline { get; private set; }

    /// <summary>
    /// A passada falhou com <c>op_mismatch</c>, <c>epoch_mismatch</c> ou <c>not_hub</c>.
    /// Disparado a cada passada que falha com esse código.
    /// </summary>
    public event EventHandler<string>? Stuck;

    /// <summary>A nuvem rejeitou uma ofensa; o diário já foi marcado.</summary>
    public event EventHandler<HubOp>? Rejected;

    /// <summary>Uma passada marcou ofensas no diário; o argumento é quantas.</summary>
    public event EventHandler<int>? Sent;

    /// <summary>Backoff pra <paramref name="failures"/> falhas seguidas: 1s,2s,4s,…, teto <see cref="MaxBackoff"/>.</summary>
    public static TimeSpan Backoff(int failures)
        => failures <= 0 ? TimeSpan.Zero
            : TimeSpan.FromSeconds(Math.Min(MaxBackoff.TotalSeconds, Math.Pow(2, Math.Min(failures - 1, 20))));

    /// <summary>Até onde a nuvem aplicou esta época — 0 se nada foi registrado.</summary>
    public long AppliedThrough(long epoch)
        => long.TryParse(_db.Meta(MetaKey(epoch)), CultureInfo.InvariantCulture, out var seq) ? seq : 0;

    private static string MetaKey(long epoch)
        => "replay.through." + epoch.ToString(CultureInfo.InvariantCulture);

    /// <summary>Liga o loop.</summary>
    public void Start() => _loop ??= Task.Run(LoopAsync);

    /// <summary>Acorda o loop: chame ao gravar uma ofensa.</summary>
    public void Kick() => _wake.Release();

    private async Task LoopAsync()
    {
        while (!_stop.IsCancellationRequested)
        {
            try
            {
                await SendPendingAsync(_stop.Token).ConfigureAwait(false);
                StuckCode = null;
                LastFailureOffline = false;
            }
            catch (Api.ApiException e) when (e.Code is "op_mismatch" or "epoch_mismatch" or "not_hub")
            {
                // These codes are raised again on every pass that fails with them; nothing is
                // deleted, and the backoff keeps growing.
                StuckCode = e.Code;
                LastFailureOffline = false;
                Stuck?.Invoke(this, e.Code);
            }
            catch (Exception e) when (e is Api.ApiException or System.Text.Json.JsonException or System.Net.Http.HttpRequestException
                                          or Microsoft.Data.Sqlite.SqliteException or InvalidOperationException)
            {
                // Failures is not reset here; it was already incremented inside SendPendingAsync
                // when the cloud call or the no-progress check threw.
                LastFailureOffline = e is Api.ApiException { Offline: true } or HttpRequestException;
            }
            catch (OperationCanceledException) { break; }

            // After a failure the wait is the backoff; with no failures, the loop waits for Kick
            // or for Idle, 30s, whichever comes first.
            var backoff = Failures > 0 ? Backoff(Failures) : Idle;
            try
            {
                if (Failures > 0)
                    await Task.Delay(backoff, _stop.Token).ConfigureAwait(false);
                else
                    await _wake.WaitAsync(backoff, _stop.Token).ConfigureAwait(false);
                // Drena as liberações acumuladas: uma passada cobre todas.
                while (_wake.CurrentCount > 0)
                    await _wake.WaitAsync(_stop.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException) { break; }
        }
    }

    /// <summary>
    /// Uma passada: lotes de até <see cref="BatchSize"/> por época com pendência, pela
    /// ordem do diário.
    /// </summary>
    public async Task<int> SendPendingAsync(CancellationToken ct = default)
    {
        // Kick can start a direct call while the loop is sending; the semaphore keeps the two from
        // reading the same mark and sending overlapping batches.
        await _sending.WaitAsync(ct).ConfigureAwait(false);   // ordem do diário entre envios concorrentes
        try
        {
            var sent = 0;
            foreach (var epoch in _db.PendingEpochs())
            {
                while (true)
                {
                    var applied = AppliedThrough(epoch);
                    var batch = _db.OpsAfter(epoch, applied, BatchSize);
                    // An empty batch means everything after the stored mark is done, so the epoch
                    // is marked applied through that mark and the next epoch starts.
                    if (batch.Count == 0) { _db.MarkAppliedThrough(epoch, applied, _now().ToUnixTimeMilliseconds()); break; }

                    HubReplayResult result;
                    try
                    {
                        result = await _cloud.ReplayAsync(
                            new HubReplayRequest(epoch, batch.Select(ToReplay).ToList()), ct).ConfigureAwait(false);
                    }
                    catch
                    { Failures++; throw; }             // pro backoff do loop
                    Failures = 0;
                    LastSuccessAt = _now();
                    var now = _now().ToUnixTimeMilliseconds();
                    // The whole range is marked as sent before the results are read, so operations
                    // the cloud left out of Results are still recorded as sent.
                    _db.MarkSent(epoch, batch[0].Seq, batch[^1].Seq, now);
                    foreach (var item in result.Results ?? [])
                    {
                        var batchOp = batch.FirstOrDefault(o => o.Seq == item.Seq);
                        if (batchOp is null) continue; // item de outra época/seq não pode reescrever o diário

                        // The cache is cleared whole once it passes 2000 entries, so Result may
                        // return null for an operation already answered; the journal still holds
                        // the outcome.
                        if (_results.Count > 2000)
                            _results.Clear();
                        _results[(epoch, item.Seq)] = item;
                        // A duplicate whose first delivery was rejected stays rejected in the
                        // journal; any status the sender does not know is stored as applied.
                        var status = item.Status == "duplicate" && item.OriginalStatus == "rejected"
                            ? "rejected"
                            : item.Status is "applied" or "duplicate" or "rejected" ? item.Status : "applied";
                        _db.MarkOp(epoch, item.Seq, status, item.Code, item.Response?.GetRawText(), now);
                        sent++;
                        if (status == "rejected")
                            Rejected?.Invoke(this, batchOp with { Status = status, Code = item.Code, Response = item.Response?.GetRawText() });
                    }
                    var next = result.AppliedThrough;
                    var highest = batch[^1].Seq;
                    // The cloud's mark is capped at the last sequence of this batch, so a reply
                    // claiming more can never skip operations not yet sent. Example: batch
                    // 101..300 and the cloud replies 350, so 300 is stored.
                    var confirmed = Math.Min(next, highest);
                    _db.MarkAppliedThrough(epoch, confirmed, now);
                    // The mark is also kept in the meta table, so after a restart AppliedThrough
                    // resumes from the confirmed sequence instead of from 0.
                    _db.SetMeta(MetaKey(epoch), confirmed.ToString(CultureInfo.InvariantCulture));
                    // A pass where the cloud confirmed nothing past the stored mark counts as a
                    // failure, so the loop backs off instead of resending the same batch in a
                    // tight loop; the meta has already been rewritten with the same value.
                    if (confirmed == applied) { Failures++; throw new InvalidOperationException("replay sem avanço"); }
                    // The epoch ends only when a short batch was fully confirmed; a full batch of
                    // 200 may have more behind it, so the loop queries again from the new mark.
                    if (batch.Count < BatchSize && confirmed >= batch[^1].Seq) break;
                }
            }
            if (sent > 0)   // só avisa quando algo foi marcado no diário
                Sent?.Invoke(this, sent);
            return sent;
        }
        finally { _sending.Release(); }
    }

    /// <summary>
    /// <c>Body</c> como <c>JsonElement</c> clonado, <c>At</c> em ISO. O clone sobrevive
    /// ao <c>Dispose</c> do <c>JsonDocument</c>.
    /// </summary>
    private static HubReplayOp ToReplay(HubOp op)
    {
        // Body is parsed as JSON; an invalid body throws JsonException, which the loop treats as a
        // failure to retry.
        using var doc = JsonDocument.Parse(op.Body);
        return new HubReplayOp(
            op.Seq, op.OpId, HubTablesEngine.Iso(DateTimeOffset.FromUnixTimeMilliseconds(op.At)),
            op.UserId, op.DeviceId, op.Method, op.Path, doc.RootElement.Clone());
    }
    /// <summary>Desliga o loop (espera até 3s).</summary>
    public void Dispose()
    {
        _stop.Cancel();
        // Waits at most 3s; if the loop has not ended by then, the handles below are disposed
        // anyway.
        try { _loop?.Wait(TimeSpan.FromSeconds(3)); } catch (AggregateException) { /* cancelado */ }
        _stop.Dispose();
        _wake.Dispose();
        _sending.Dispose();
    }
}
