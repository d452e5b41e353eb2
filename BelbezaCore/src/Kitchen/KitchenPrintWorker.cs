using Belbeza.Core.Api;

namespace Belbeza.Core.Kitchen;

/// <summary>
/// Offline is true only when the cloud could not be reached mid-round. The counts are whatever
/// finished before that.
/// </summary>
public sealed record KitchenPrintRound(int Printed, int Failed, int Acked, string? LastError, bool Offline);

///<summary>
///The router side of the kitchen loop: claim what's due, print it through
///the configured sink, ack what printed. Pure — no UI, no printer, no clock
///of its own — so the loop is testable with a recording source, a recording
///sink and a frozen clock.
///
///The load-bearing rule lives here: a job is acked ONLY if its print
///answered. If the cloud can't be reached the round stops; an unconfirmed
///ticket is retried next round, never shown as printed.
///</summary>
public sealed class KitchenPrintWorker : IDisposable
{
    ///<summary>One claim round asks for at most this many jobs.</summary>
    public const int ClaimBatch = 10;

    ///<summary>How long a claimed job is held before another worker may take it.</summary>
    public const int LeaseSeconds = 60;

    /// <summary>
    /// Holds ids printed but not yet acked, with their print times. Guarded by locking itself,
    /// since Printed, Serialize and the round can touch it concurrently.
    /// </summary>
    readonly Dictionary<string, DateTimeOffset> _printed = new(StringComparer.Ordinal);
    readonly Func<DateTimeOffset> _now;
    readonly Action<string?>? _save;
    /// <summary>
    /// Allows one round at a time. A second caller does not queue behind it.
    /// </summary>
    readonly SemaphoreSlim _round = new(1, 1);
    /// <summary>
    /// Entries older than this are dropped on the next Remember, so an ack that never lands stops
    /// blocking a reprint after 13 hours.
    /// </summary>
    public static readonly TimeSpan PrintedKeep = TimeSpan.FromHours(13);

    ///<summary>
    ///`saved` is what <see cref="Serialize"/> last wrote — read it back at
    ///startup and the router knows what it already printed, instead of
    ///printing its whole backlog again.
    ///</summary>
    public KitchenPrintWorker(Func<DateTimeOffset>? now = null, string? saved = null, Action<string?>? save = null)
    {
        _now = now ?? (() => DateTimeOffset.UtcNow);
        _save = save;
        // Lines that are not exactly `id|digits` are skipped, so a damaged save loses only those
        // ids.
        foreach (var line in (saved ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries))
        {
            var p = line.Split('|');
            if (p.Length == 2 && long.TryParse(p[1], System.Globalization.NumberStyles.Integer,
                    System.Globalization.CultureInfo.InvariantCulture, out var ms))
                _printed[p[0]] = DateTimeOffset.FromUnixTimeMilliseconds(ms);
        }
    }

    ///<summary>
    ///Ids printed but not yet acked — acked on the next round. Only the ids:
    ///the serialised form is what carries the times (see <see cref="PrintedKeep"/>).
    ///</summary>
    public IReadOnlyCollection<string> Printed { get { lock (_printed) return _printed.Keys.ToList(); } }

    ///<summary>What to write down: `id|printedAtUnixMs` per line, for the boot after a `save`.</summary>
    public string Serialize()
    {
        lock (_printed)
            return string.Join('\n', _printed.Select(kv =>
                kv.Key + "|" + kv.Value.ToUnixTimeMilliseconds().ToString(System.Globalization.CultureInfo.InvariantCulture)));
    }

    void Remember(string id)
    {
        lock (_printed)
        {
            // Stamps now even for an id already present, which restarts its keep window.
            _printed[id] = _now();
            // Drop entries older than `PrintedKeep`.
            var cutoff = _now() - PrintedKeep;
            foreach (var key in _printed.Where(kv => kv.Value < cutoff).Select(kv => kv.Key).ToList())
                _printed.Remove(key);
        }
        // The save is written outside the lock, so a slow or re-entrant delegate cannot hold up
        // Printed or Serialize.
        _save?.Invoke(Serialize());   // after releasing the lock — delegate unknown
    }

    void Forget(string id)
    {
        bool removed;
        // Saves only when something was actually removed, so acking an id it never held costs no
        // write.
        lock (_printed) removed = _printed.Remove(id);
        if (removed) _save?.Invoke(Serialize());
    }

    bool AlreadyPrinted(string id) { lock (_printed) return _printed.ContainsKey(id); }

    ///<summary>
    ///One round: retry the pending acks, claim, print, then ack or report the
    ///failure. An unreachable cloud ends the round early, reported as offline;
    ///the leases just run out.
    ///</summary>
    public async Task<KitchenPrintRound> RunOnceAsync(IKitchenJobSource source, IKitchenPrinterSink sink, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentNullException.ThrowIfNull(sink);
        // A zero timeout means an overlapping call returns an all-zero, not-offline round at once
        // instead of waiting.
        if (!await _round.WaitAsync(0, ct).ConfigureAwait(false))
            return new(0, 0, 0, null, false);
        int printed = 0, failed = 0, acked = 0;
        string? error = null;
        try
        {
            // Retry the acks that failed last round FIRST — no printing needed.
            foreach (var id in Printed)
                if (await TryAckAsync(source, id, ct).ConfigureAwait(false)) acked++;

            // Pending acks are retried before claiming, so a job whose earlier ack failed is acked
            // rather than printed again.
            var jobs = await source.ClaimAsync(ClaimBatch, LeaseSeconds, ct).ConfigureAwait(false);

            foreach (var job in jobs)
            {
                // Ids already in the printed set are never sent to the sink twice.
                if (AlreadyPrinted(job.Id))          // claimed before our last ack landed
                {
                    if (await TryAckAsync(source, job.Id, ct).ConfigureAwait(false)) acked++;
                    continue;
                }
                var err = await sink.PrintAsync(job, ct).ConfigureAwait(false);
                if (err is null)
                {
                    printed++;
                    // Remembered before the ack, so if the ack fails or the process dies, the next
                    // round or boot still knows it printed.
                    Remember(job.Id);
                    if (await TryAckAsync(source, job.Id, ct).ConfigureAwait(false)) acked++;
                }
                else
                {
                    failed++;
                    error = err;
                    try
                    {
                        // The error text is cut to 400 characters, e.g. a 1000-character printer
                        // message is reported as its first 400.
                        await source.FailAsync(job.Id, err.Length > 400 ? err[..400] : err, ct).ConfigureAwait(false);
                    }
                    catch (ApiException e) when (e.Offline || e.Status == 404)
                    {
                        // the lease runs out and the job is claimed again
                    }
                }
            }
            return new(printed, failed, acked, error, false);
        }
        catch (ApiException e) when (e.Offline)
        {
            // Counts up to the failure are kept. Jobs claimed but not reached stay leased and come
            // back when the lease expires.
            return new(printed, failed, acked, error, true);
        }
        finally
        {
            _round.Release();
        }
    }

    /// <summary>
    /// Returns false on 404, offline or 5xx. Any other API status propagates and ends the round,
    /// and that error is not caught as offline.
    /// </summary>
    async Task<bool> TryAckAsync(IKitchenJobSource source, string id, CancellationToken ct)
    {
        try
        {
            await source.AckAsync(id, ct).ConfigureAwait(false);
            Forget(id);
            return true;
        }
        catch (ApiException e) when (e.Status == 404)
        {
            // 404 also clears the id, so it is not retried forever.
            Forget(id);   // the job is gone — nothing will ever retry this one
            return false;
        }
        catch (ApiException e) when (e.Offline || e.Status >= 500)
        {
            return false;   // offline or server trouble — retried next round
        }
    }

    public void Dispose() => _round.Dispose();
}
