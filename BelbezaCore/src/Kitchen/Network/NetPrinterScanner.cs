using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;

namespace Belbeza.Core.Kitchen.Network;

/// <summary>Opções do scan — tudo com teto, pra rede do cliente ficar em paz.</summary>
public sealed record NetScanOptions(
    int Concurrency = 48,
    int ConnectTimeoutMs = 350,
    int MaxPerSecond = 150,
    bool Identify = true,
    int IdentifyTimeoutMs = 800);

/// <summary>Uma impressora achada: IP:porta, MAC da tabela ARP e o que ela diz de si.</summary>
public sealed record NetPrinterFound(
    IPEndPoint Endpoint,
    string? Mac,
    bool? EscPos,
    string? Description,
    bool Office)
{
    /// <summary>Chave da impressora (MAC + endereço + porta).</summary>
    public string Key => NetPrinterAddress.Key(Mac, Endpoint.Address, Endpoint.Port);
}

/// <summary>
/// Caçada de impressora térmica na LAN: sondagem TCP em lote controlado pelos alvos,
/// identificação por ESC/POS na porta aberta + descrição opcional pra detectar impressora de escritório,
/// e o MAC de cada host aberto por um único batch ARP depois do scan.
/// </summary>
public static class NetPrinterScanner
{
    /// <summary>
    /// Matched against the description uppercased and padded with a space on each side, so " OKI "
    /// and " HP " also hit at the very start or end of the text, and only as whole words.
    /// </summary>
    static readonly string[] OfficeHints =
        ["LASERJET", "DESKJET", "OFFICEJET", "BROTHER", "CANON", "LEXMARK", "RICOH", "KYOCERA",
         "XEROX", "SAMSUNG", " OKI ", "KONICA", "SHARP", "INKJET", "ECOTANK", "EPSON L", "EPSON WF",
         "MFP", " HP "];

    /// <summary>A descrição tem cara de impressora de escritório?</summary>
    public static bool LooksOffice(string? description) =>
        !string.IsNullOrWhiteSpace(description)
        && OfficeHints.Any(h => (" " + description!.ToUpperInvariant() + " ").Contains(h, StringComparison.Ordinal));

    /// <summary>
    /// Probes every distinct target under both a concurrency cap and a rate cap, then identifies
    /// the open ones one at a time, in address then port order.
    /// </summary>
    public static async Task<List<NetPrinterFound>> ScanAsync(
        IReadOnlyList<IPEndPoint> targets, INetPrinterTransport transport, IArpLookup arp,
        NetScanOptions? options = null,
        Func<IPAddress, CancellationToken, Task<string>>? describe = null,
        IProgress<double>? progress = null, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(targets);
        ArgumentNullException.ThrowIfNull(transport);
        ArgumentNullException.ThrowIfNull(arp);
        var o = options ?? new NetScanOptions();

        var open = new ConcurrentBag<IPEndPoint>();
        var done = 0;
        // Option values are clamped, so zero or negative settings still give at least one slot,
        // one probe per second and a 50 ms timeout.
        using var gate = new SemaphoreSlim(Math.Clamp(o.Concurrency, 1, 256));
        var pace = new Pacer(Math.Clamp(o.MaxPerSecond, 1, 1000));
        var timeout = TimeSpan.FromMilliseconds(Math.Clamp(o.ConnectTimeoutMs, 50, 5000));

        var tasks = new List<Task>(targets.Count);
        // Duplicate endpoints are probed once, but progress still divides by the full count, so
        // with duplicates it ends below 1.0.
        foreach (var ep in targets.Distinct())
        {
            // The slot is taken before the task starts and released in its finally, so at most
            // Concurrency probes are in flight even when a probe throws.
            await gate.WaitAsync(ct).ConfigureAwait(false);
            await pace.WaitAsync(ct).ConfigureAwait(false);
            tasks.Add(Task.Run(async () =>
            {
                try { if (await transport.IsOpenAsync(ep, timeout, ct).ConfigureAwait(false)) open.Add(ep); }
                finally { gate.Release(); progress?.Report(Interlocked.Increment(ref done) / (double)Math.Max(1, targets.Count)); }
            }, ct));
        }
        // A probe that throws makes WhenAll throw here, and the scan returns no result at all.
        await Task.WhenAll(tasks).ConfigureAwait(false);

        // Taken once after all probes, since connecting to a host is what puts its MAC in the ARP
        // table.
        var table = arp.Snapshot(); // batch único, depois do scan: os abertos recém-vistos já estão
        var found = new List<NetPrinterFound>();
        foreach (var ep in open.OrderBy(e => NetPrinterAddress.ToUInt(e.Address)).ThenBy(e => e.Port))
            found.Add(await IdentifyAsync(ep, transport, table, o, describe, ct).ConfigureAwait(false));
        return found;
    }

    /// <summary>Identifica uma impressora já conhecida (ex.: 1 IP digitado).</summary>
    public static async Task<NetPrinterFound> IdentifyAsync(
        IPEndPoint ep, INetPrinterTransport transport, IReadOnlyDictionary<string, string> arp,
        NetScanOptions? options = null,
        Func<IPAddress, CancellationToken, Task<string>>? describe = null,
        CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(ep);
        ArgumentNullException.ThrowIfNull(transport);
        ArgumentNullException.ThrowIfNull(arp);
        var o = options ?? new NetScanOptions();
        string? desc = null;
        if (describe is not null)
            try { desc = await describe(ep.Address, ct).ConfigureAwait(false); }
            catch (Exception ex) when (ex is System.IO.IOException or System.Net.Sockets.SocketException or TimeoutException)
            { desc = null; }
        // An office printer is not sent ESC/POS bytes, so its EscPos stays null, the same as when
        // Identify is off.
        var office = LooksOffice(desc);
        bool? esc = o.Identify && !office
            ? await transport.EscPosStatusAsync(ep,
                TimeSpan.FromMilliseconds(Math.Clamp(o.IdentifyTimeoutMs, 100, 5000)), ct).ConfigureAwait(false)
            : null;
        // The lookup is by the address text, so the table keys must use the same
        // IPAddress.ToString form; a missing entry leaves Mac null.
        arp.TryGetValue(ep.Address.ToString(), out var mac);
        return new NetPrinterFound(ep, mac, esc,
            string.IsNullOrWhiteSpace(desc) ? null : desc.Trim(), office);
    }

    /// <summary>Mínimo intervalo entre tarefas — teto de conexões/s na rede do cliente.</summary>
    sealed class Pacer(int perSecond)
    {
        readonly long _interval = Stopwatch.Frequency / perSecond;
        readonly object _lock = new();
        long _next = Stopwatch.GetTimestamp();
        public Task WaitAsync(CancellationToken ct)
        {
            long wait;
            lock (_lock)
            {
                var now = Stopwatch.GetTimestamp();
                // After an idle gap the schedule restarts from now instead of letting a burst of
                // backlogged probes through at once.
                if (_next < now) _next = now;
                wait = _next - now;
                // Example: at 150 per second the slots are Frequency/150 ticks apart, about 6.7
                // ms.
                _next += _interval;
            }
            return wait > 0
                ? Task.Delay(TimeSpan.FromSeconds((double)wait / Stopwatch.Frequency), ct)
                : Task.CompletedTask;
        }
    }
}
