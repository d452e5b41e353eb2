/*
 * Runs the kitchen print worker and loop against an in-memory job source and a loopback TCP
 * listener acting as the printer. Jobs remembers which ids were acked or failed, and each claim
 * returns only the others, so a job comes back round after round until one of those happens.
 * FakePrinter accepts one connection per ticket and decodes the ESC/POS bytes it received back
 * into text lines. The tests cover a printed job being acked, a printer that does not answer
 * failing its job or passing it to a fallback, and a print whose ack threw being acked on a later
 * round without printing again.
 */
using System.Net;
using System.Net.Sockets;
using Belbeza.Core.Api;
using Belbeza.Core.Kitchen;
using Belbeza.Core.Kitchen.Network;
using Belbeza.Core.Printing;

namespace BelbezaCore.Tests;

public class KitchenPrintTests
{
    /// <summary>
    /// One fixed clock is passed to the worker, the sink and the registry, so every time they stamp
    /// comes from the same value.
    /// </summary>
    static readonly DateTimeOffset At = new(2026, 12, 14, 15, 0, 0, TimeSpan.Zero);

    [Fact]
    public async Task The_loop_prints_a_claimed_job_on_the_network_printer_and_acks_it()
    {
        using var printer = new FakePrinter();
        using var registry = Registry();
        var entry = registry.Upsert("Cozinha", null, printer.Endpoint);
        var source = new Jobs(Job("job-1", entry.LocalKey));
        using var loop = new KitchenPrintLoop(new KitchenPrintWorker(() => At), () => source, new NetPrinterSink(registry, () => At));
        var printed = new TaskCompletionSource<KitchenPrintRound>();
        // Round is raised after each pass; only a pass that printed completes the task, so empty
        // passes before the job is claimed are ignored.
        loop.Round += (_, r) => { if (r.Printed > 0) printed.TrySetResult(r); };
        using var stop = new CancellationTokenSource(TimeSpan.FromSeconds(20));

        var run = loop.RunAsync(stop.Token);
        var text = await printer.ReadAsync(stop.Token);
        var round = await printed.Task.WaitAsync(stop.Token);
        stop.Cancel();
        await run;

        Assert.Contains("CHAPA", text);
        Assert.Contains("#7", text);
        Assert.Contains("MESA 12", text);
        Assert.Contains("2x  X-BURGUER", text);
        Assert.Equal(new KitchenPrintRound(1, 0, 1, null, false), round);
        Assert.Equal(["job-1"], source.Acked);
        Assert.True(registry.Find(entry.LocalKey)!.Online);
    }

    [Fact]
    public async Task A_printer_that_does_not_answer_fails_the_job_unless_its_fallback_prints_it()
    {
        using var fallbackPrinter = new FakePrinter();
        using var registry = Registry();
        // ClosedPort returns a loopback port nothing listens on, so the connect fails and the
        // registry marks this printer offline.
        var dead = registry.Upsert("Bar", null, ClosedPort());
        var fallback = registry.Upsert("Cozinha", null, fallbackPrinter.Endpoint);
        var worker = new KitchenPrintWorker(() => At);
        var sink = new NetPrinterSink(registry, () => At);

        var alone = new Jobs(Job("job-1", dead.LocalKey));
        var failed = await worker.RunOnceAsync(alone, sink);

        Assert.Equal((0, 1), (failed.Printed, failed.Failed));
        // The reason sent to FailAsync names the printer, "Bar", taken from its registry entry.
        Assert.Contains("Bar", Assert.Single(alone.Failed).Reason);
        Assert.Empty(alone.Acked);
        Assert.False(registry.Find(dead.LocalKey)!.Online);

        // A new job id is used because Jobs never hands out job-1 again once it has failed.
        registry.SetFallback(dead.LocalKey, fallback.LocalKey);
        var covered = new Jobs(Job("job-2", dead.LocalKey));
        var round = await worker.RunOnceAsync(covered, sink);

        Assert.Equal((1, 0), (round.Printed, round.Failed));
        Assert.Contains("CHAPA", await fallbackPrinter.ReadAsync(default));
        Assert.Equal(["job-2"], covered.Acked);
    }

    [Fact]
    public async Task A_printed_job_whose_ack_did_not_land_is_acked_next_round_and_not_printed_again()
    {
        using var printer = new FakePrinter();
        using var registry = Registry();
        var entry = registry.Upsert("Cozinha", null, printer.Endpoint);
        string? saved = null;
        // The third argument receives the worker's state as a string, and the second argument of a
        // new worker reads it back; this carries the printed-but-not-acked job across the
        // simulated restart.
        var worker = new KitchenPrintWorker(() => At, null, s => saved = s);
        // With Offline set, AckAsync throws ApiException, so the first round prints the ticket but
        // cannot ack it.
        var source = new Jobs(Job("job-1", entry.LocalKey)) { Offline = true };

        var first = await worker.RunOnceAsync(source, new NetPrinterSink(registry, () => At));
        // Accepting and reading this connection empties the listener's queue, so Called afterwards
        // sees only connections made later.
        await printer.ReadAsync(default);
        // The program restarts: the new worker reads back what the old one saved.
        source.Offline = false;
        var second = await new KitchenPrintWorker(() => At, saved).RunOnceAsync(source, new NetPrinterSink(registry, () => At));

        Assert.Equal(new KitchenPrintRound(1, 0, 0, null, false), first);
        Assert.Equal(0, second.Printed);
        Assert.Equal(["job-1"], source.Acked);
        // Called is the listener's Pending flag: false means the second round opened no new
        // connection, so the ticket was not sent again.
        Assert.False(printer.Called);
    }

    static NetPrinterRegistry Registry() =>
        new(new MemoryNetPrinterStore(), rescanHosts: () => [], now: () => At);

    static IPEndPoint ClosedPort()
    {
        // Binding port 0 makes the system pick a free port; stopping the listener right away
        // leaves that port closed.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        var ep = (IPEndPoint)l.LocalEndpoint;
        l.Stop();
        return ep;
    }

    /// <summary>
    /// The ticket is for sector "Chapa", order 7, table "Mesa 12", two "X-Burguer"; the first test
    /// expects these upper-cased as "CHAPA", "#7", "MESA 12" and "2x  X-BURGUER".
    /// </summary>
    static KitchenPrintJob Job(string id, string localKey) => new(
        id, "order-1", "grill", "printer-1", "hub-1", localKey, "order", 1, 0, At.AddMinutes(1), At,
        new KitchenTicketPayload("order", "order-1", 7, "table", "Mesa 12", 12, "Ana", At, At.AddMinutes(15), 15,
            new KitchenTicketSector("grill", "Chapa", "kitchen"), new KitchenTicketPrinter("printer-1", "Cozinha", 80),
            [new KitchenTicketItem("item-1", 2, "X-Burguer", "sem cebola", null, null)]));

    /// <summary>A job is claimed again until it is acked or failed; Offline makes acks fail as offline.</summary>
    sealed class Jobs(params KitchenPrintJob[] jobs) : IKitchenJobSource
    {
        public bool Offline { get; set; }
        public List<string> Acked { get; } = [];
        public List<(string Id, string Reason)> Failed { get; } = [];

        /// <summary>
        /// Acked and failed ids are filtered out and at most max jobs are returned; the lease
        /// length is not used.
        /// </summary>
        public Task<IReadOnlyList<KitchenPrintJob>> ClaimAsync(int max, int leaseSeconds, CancellationToken ct = default) =>
            Task.FromResult<IReadOnlyList<KitchenPrintJob>>(jobs
                .Where(j => !Acked.Contains(j.Id) && Failed.All(f => f.Id != j.Id)).Take(max).ToList());

        public Task<string> AckAsync(string jobId, CancellationToken ct = default)
        {
            if (Offline) throw new ApiException("offline", "Sem conexão.");
            Acked.Add(jobId);
            return Task.FromResult("printed");
        }

        public Task<string> FailAsync(string jobId, string reason, CancellationToken ct = default)
        {
            Failed.Add((jobId, reason));
            return Task.FromResult("pending");
        }
    }
}

/// <summary>A TCP listener on 127.0.0.1 standing in for a network printer: it keeps what one connection sent.</summary>
internal sealed class FakePrinter : IDisposable
{
    /// <summary>
    /// Port 0 lets the system choose a free port; Endpoint reads the chosen one after Start.
    /// </summary>
    readonly TcpListener _listener = new(IPAddress.Loopback, 0);
    public FakePrinter() => _listener.Start();
    public IPEndPoint Endpoint => (IPEndPoint)_listener.LocalEndpoint;
    public bool Called => _listener.Pending();

    /// <summary>The lines of the next ticket, read back from its ESC/POS bytes.</summary>
    public async Task<string> ReadAsync(CancellationToken ct)
    {
        // CopyToAsync runs until the sender closes its side, so ReadAsync returns only once the
        // whole ticket has arrived.
        using var client = await _listener.AcceptTcpClientAsync(ct);
        using var data = new MemoryStream();
        await client.GetStream().CopyToAsync(data, ct);
        // The decoded lines are joined with newlines so tests can search the ticket with Contains.
        return string.Join("\n", EscPosPreview.Decode(data.ToArray()).Select(l => l.Text));
    }

    public void Dispose() => _listener.Stop();
}
