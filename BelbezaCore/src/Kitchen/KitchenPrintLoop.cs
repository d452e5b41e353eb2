using Belbeza.Core.Api;

namespace Belbeza.Core.Kitchen;

///<summary>
///What keeps the kitchen printing: one <see cref="KitchenPrintWorker"/> round
///now, then one every <see cref="Every"/>, or at once when <see cref="Kick"/>
///is called (a reprint, a printer just configured). The job source is asked
///for at every round — on the store PC the hub's own queue
///(<c>HubRuntime.KitchenJobs()</c>, null until the kitchen is loaded), on the
///other PCs the cloud's (<c>KitchenDeviceClient</c>); with none, the round is
///skipped. The caller that runs the program starts <see cref="RunAsync"/> and
///cancels it on the way out.
///</summary>
public sealed class KitchenPrintLoop(
    KitchenPrintWorker worker, Func<IKitchenJobSource?> source, IKitchenPrinterSink sink, TimeSpan? every = null) : IDisposable
{
    readonly SemaphoreSlim _wake = new(0, 1);

    ///<summary>The wait between rounds when nothing kicks the loop.</summary>
    public TimeSpan Every { get; } = every ?? TimeSpan.FromSeconds(5);

    ///<summary>Raised after every round that ran, with what it did.</summary>
    public event EventHandler<KitchenPrintRound>? Round;

    ///<summary>Runs the next round now instead of at the end of the wait.</summary>
    public void Kick()
    {
        // One pending wake is enough: kicks that come while one waits are the same round.
        try { _wake.Release(); }
        catch (SemaphoreFullException) { }
    }

    ///<summary>Rounds until <paramref name="ct"/> is cancelled.</summary>
    public async Task RunAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            if (source() is { } jobs)
            {
                KitchenPrintRound round;
                try { round = await worker.RunOnceAsync(jobs, sink, ct).ConfigureAwait(false); }
                // A refused call (an expired session, a device not allowed) ends this round only;
                // the next one tries again.
                catch (ApiException e) { round = new(0, 0, 0, e.Message, e.Offline); }
                catch (OperationCanceledException) when (ct.IsCancellationRequested) { return; }
                Round?.Invoke(this, round);
            }
            try { await _wake.WaitAsync(Every, ct).ConfigureAwait(false); }
            catch (OperationCanceledException) { return; }
        }
    }

    public void Dispose() => _wake.Dispose();
}
