using System.ComponentModel;
using System.IO;
using Belbeza.Core.Api;
using Belbeza.Core.Hub;
using Belbeza.Core.Kitchen;
using Belbeza.Core.Kitchen.Network;
using Belbeza.Core.Printing;
using Belbeza.Core.Services;
using Belbeza.Desktop.Services.Printing;

namespace Belbeza.Desktop.Services;

/// <summary>
/// A impressão da cozinha neste computador. Roda o <see cref="KitchenPrintLoop"/> do núcleo: no
/// computador central sobre a fila da própria central, nos outros sobre a da loja
/// (<see cref="KitchenDeviceClient"/>); imprime nas impressoras de rede da central
/// (<see cref="NetPrinterSink"/>) e nas ligadas a este computador. Acorda quando um lançamento gera
/// pedidos, quando os aparelhos mudam e quando a tela mexe nas impressoras, e conta à loja, de tempos
/// em tempos, quais impressoras este computador tem.
/// </summary>
public sealed class KitchenPrintService : IDisposable
{
    private const string PrintedKey = "kitchen.printed";
    private static readonly TimeSpan SignalEvery = TimeSpan.FromMinutes(3);

    private readonly AppServices _s;
    private readonly KitchenPrintWorker _worker;
    private readonly CancellationTokenSource _stop = new();
    private readonly SemaphoreSlim _signaling = new(1, 1);
    private KitchenPrintLoop? _loop;
    private System.Threading.Timer? _signal;
    private KitchenDeviceClient? _device;
    private HubRuntime? _runtime;
    private int _discovering;
    private volatile IReadOnlyList<LocalKitchenPrinter> _local = [];

    public KitchenPrintService(AppServices services)
    {
        _s = services;
        _worker = new KitchenPrintWorker(null, services.Store.Get(PrintedKey), SavePrinted);
    }

    /// <summary>Quando algo que as telas mostram mudou: impressoras, ligações, a última rodada.</summary>
    public event EventHandler? Changed;

    /// <summary>Este computador é a central da loja (e tem as impressoras de rede).</summary>
    public bool IsHub => _s.Hub.Runtime is not null;

    /// <summary>As impressoras de rede da central; null fora dela.</summary>
    public NetPrinterRegistry? NetPrinters => _s.Hub.Runtime?.NetPrinters;

    /// <summary>Alguma impressora da loja tem setor (o que a tela de Impressoras viu por último).</summary>
    public bool StorePrintingLive { get; set; }

    /// <summary>
    /// Os pedidos da cozinha saem nas impressoras: na central pelo que ela mesma sabe, nos outros
    /// computadores pelo que a loja disse.
    /// </summary>
    public bool PrintingLive => _s.Hub.Runtime?.Engine is { KitchenLoaded: true } engine
        ? engine.KitchenPrintingLiveNow()
        : StorePrintingLive || PrintsSectors;

    /// <summary>As impressoras deste computador como a loja as conhece, com os setores de cada uma.</summary>
    public IReadOnlyList<KitchenDevicePrinterLink> Links { get; private set; } = [];

    /// <summary>A impressão está ligada nos ajustes da cozinha.</summary>
    public bool PrintEnabled { get; private set; } = true;

    public string? LastError { get; private set; }

    public DateTimeOffset? LastPrintedAt { get; private set; }

    /// <summary>As impressoras ligadas a este computador, da última olhada.</summary>
    public IReadOnlyList<LocalKitchenPrinter> Local() => _local;

    /// <summary>Começa a imprimir; sai no <see cref="Dispose"/>.</summary>
    public void Start()
    {
        if (_loop is not null) return;
        var loop = new KitchenPrintLoop(_worker, Source, new Sink(this));
        loop.Round += OnRound;
        _loop = loop;
        _s.Hub.Changed += OnHubChanged;
        _s.PropertyChanged += OnServicesChanged;
        OnHubChanged(null, EventArgs.Empty);
        _ = Task.Run(() => loop.RunAsync(_stop.Token));
        _signal = new System.Threading.Timer(_ => _ = SignalQuietAsync(), null, TimeSpan.FromSeconds(5), SignalEvery);
    }

    /// <summary>
    /// Roda a próxima rodada agora; com <paramref name="devices"/>, antes conta de novo à loja as
    /// impressoras daqui (uma mudança feita na tela vale na hora).
    /// </summary>
    public void Kick(bool devices)
    {
        if (devices)
            _ = Task.Run(async () =>
            {
                await SignalQuietAsync().ConfigureAwait(false);
                _loop?.Kick();
            });
        else
            _loop?.Kick();
    }

    /// <summary>Um aparelho entrou ou saiu: olha as impressoras de novo e conta à loja.</summary>
    public void DevicesChanged() => Kick(true);

    /// <summary>Conta à loja as impressoras ligadas a este computador e guarda o que ela responde.</summary>
    public async Task SignalAsync()
    {
        if (_s.Me?.HasModule("kitchen") != true) return;
        await _signaling.WaitAsync(_stop.Token).ConfigureAwait(false);
        try
        {
            var local = await ScanAsync().ConfigureAwait(false);
            var printers = local.Select(p => new KitchenDevicePrinter(p.LocalKey, p.Name, Kind(p.Printer.Target.Link),
                p.Printer.Target.LinkLabel, p.Printer.Model?.DisplayName ?? p.Printer.Description,
                p.InUse ? _s.Printer.Width : PrinterModel.Default80.PaperMm, Environment.MachineName,
                p.Printer.Connected && p.Printer.Ready)).ToList();
            var result = await Device().PrintersAsync(printers, _stop.Token).ConfigureAwait(false);
            Links = result.Printers;
            PrintEnabled = result.PrintEnabled;
        }
        finally { _signaling.Release(); }
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Se cada impressora deste computador responde agora, pela chave local.</summary>
    public async Task<IReadOnlyDictionary<string, bool>> LocalOnlineAsync()
    {
        var local = await ScanAsync().ConfigureAwait(false);
        var online = new Dictionary<string, bool>(StringComparer.Ordinal);
        foreach (var p in local)
            online[p.LocalKey] = p.Printer.Connected && p.Printer.Ready;
        return online;
    }

    /// <summary>
    /// Procura impressoras de rede (na central): as achadas entram na lista das de rede daqui para a
    /// loja confirmar. Null quando não rodou: fora da central, cancelada, ou outra busca em curso.
    /// </summary>
    public async Task<Discovery?> DiscoverAsync(IProgress<double>? progress, CancellationToken ct)
    {
        if (NetPrinters is not { } registry || Interlocked.Exchange(ref _discovering, 1) == 1) return null;
        try
        {
            var found = await NetworkPrinters.FindAsync(progress, ct).ConfigureAwait(false);
            registry.Discover(found);
            return new Discovery(found);
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            return null;
        }
        finally { Volatile.Write(ref _discovering, 0); }
    }

    /// <summary>O que a busca na rede achou.</summary>
    public sealed record Discovery(IReadOnlyList<NetPrinterFound> Found);

    /// <summary>Um ticket de teste da cozinha na impressora com essa chave (de rede ou deste computador).</summary>
    public async Task<string?> TestAsync(string? localKey, string? sectorName)
    {
        if (localKey is null) return "Impressora não encontrada.";
        if (_s.Hub.Runtime?.NetPrinterSink is { } net && NetPrinters?.Find(localKey) is not null)
            return await net.TestAsync(localKey, sectorName).ConfigureAwait(false);
        var local = (await ScanAsync().ConfigureAwait(false)).FirstOrDefault(p => p.LocalKey == localKey);
        if (local is null) return "Impressora não encontrada neste computador.";
        var at = DateTimeOffset.Now;
        var payload = KitchenTicketPayload.Test(sectorName, local.Name, PrinterModel.Default80.PaperMm,
            "Impressora " + local.Printer.Target.LinkLabel + " pronta para o setor.", at);
        return await PrinterService.SendAsync(local.Printer.Target,
            KitchenTicket.Build(payload, local.Printer.Model ?? PrinterModels.ElginI9, 1, at), "Cozinha").ConfigureAwait(false);
    }

    public void Dispose()
    {
        _stop.Cancel();
        _signal?.Dispose();
        _s.Hub.Changed -= OnHubChanged;
        _s.PropertyChanged -= OnServicesChanged;
        Attach(null);
        _loop?.Dispose();
        _worker.Dispose();
    }

    // ── Por dentro ───────────────────────────────────────────────────────

    /// <summary>A fila da rodada: a da central aqui, a da loja quando este computador tem impressora com setor.</summary>
    private IKitchenJobSource? Source()
    {
        // The store PC prints the store's queue whoever is signed in, or nobody: the hub loads the kitchen by the company's modules.
        if (_s.Hub.Runtime is { } runtime) return runtime.KitchenJobs();
        if (_s.Me?.HasModule("kitchen") != true) return null;
        return PrintsSectors ? Device() : null;
    }

    /// <summary>A impressão está ligada e alguma impressora deste computador tem setor.</summary>
    private bool PrintsSectors => PrintEnabled && Links.Any(l => l.SectorIds.Count > 0);

    private KitchenDeviceClient Device() => _device ??= new KitchenDeviceClient(_s.Api);

    private void OnRound(object? sender, KitchenPrintRound round)
    {
        if (round.Printed == 0 && round.Failed == 0 && round.LastError == LastError) return;
        if (round.Printed > 0) LastPrintedAt = DateTimeOffset.UtcNow;
        LastError = round.LastError;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private void OnHubChanged(object? sender, EventArgs e)
    {
        Attach(_s.Hub.Runtime);
        _loop?.Kick();
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private void OnServicesChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Me") Kick(true);
    }

    /// <summary>Na central, os pedidos que um lançamento gera e a lista das de rede acordam a impressão.</summary>
    private void Attach(HubRuntime? runtime)
    {
        lock (_stop)
            Swap(runtime);
    }

    private void Swap(HubRuntime? runtime)
    {
        if (ReferenceEquals(runtime, _runtime)) return;
        if (_runtime is { } old)
        {
            if (old.Engine is { } engine) engine.KitchenJobsQueued -= OnJobsQueued;
            if (old.NetPrinters is { } registry) registry.Changed -= OnRegistryChanged;
        }
        _runtime = runtime;
        if (runtime is not null)
        {
            if (runtime.Engine is { } engine) engine.KitchenJobsQueued += OnJobsQueued;
            if (runtime.NetPrinters is { } registry) registry.Changed += OnRegistryChanged;
        }
    }

    private void OnJobsQueued(object? sender, IReadOnlyList<KJobRow> jobs) => _loop?.Kick();

    private void OnRegistryChanged(object? sender, EventArgs e) => Changed?.Invoke(this, EventArgs.Empty);

    private async Task SignalQuietAsync()
    {
        try { await SignalAsync().ConfigureAwait(false); }
        catch (Exception e) when (e is ApiException or OperationCanceledException or ObjectDisposedException) { }
    }

    /// <summary>Olha as impressoras ligadas agora; a de cupom deste computador vai marcada.</summary>
    private async Task<IReadOnlyList<LocalKitchenPrinter>> ScanAsync()
    {
        var found = await PrinterService.ScanLocalAsync().ConfigureAwait(false);
        var receipt = _s.Printer.Target;
        IReadOnlyList<LocalKitchenPrinter> local = [.. found
            .Where(f => f.Target.Link != PrinterLink.Network)
            .Select(f => new LocalKitchenPrinter(PrinterService.LocalKey(f.Target), f, receipt is not null && f.Target.SameDevice(receipt)))
            .DistinctBy(p => p.LocalKey)];
        _local = local;
        return local;
    }

    private static string Kind(PrinterLink link) => link switch
    {
        PrinterLink.Usb => "usb",
        PrinterLink.Com => "serial",
        PrinterLink.Network => "network",
        _ => "spooler",
    };

    private void SavePrinted(string? saved)
    {
        try { _s.Store.Set((PrintedKey, saved)); }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or System.Security.Cryptography.CryptographicException)
        {
            App.Log(e);
        }
    }

    /// <summary>Onde o pedido sai: na impressora de rede da central, ou na ligada a este computador.</summary>
    private sealed class Sink(KitchenPrintService owner) : IKitchenPrinterSink
    {
        public async Task<string> PrintAsync(KitchenPrintJob job, CancellationToken ct = default)
        {
            if (owner._s.Hub.Runtime?.NetPrinterSink is { } net && net.Handles(job.LocalKey))
                return await net.PrintAsync(job, ct).ConfigureAwait(false);
            var local = owner._local.FirstOrDefault(p => p.LocalKey == job.LocalKey)
                ?? (await owner.ScanAsync().ConfigureAwait(false)).FirstOrDefault(p => p.LocalKey == job.LocalKey);
            if (local is null)
                return $"A impressora \"{job.Payload.Printer.Name}\" não está ligada a este computador.";
            var bytes = KitchenTicket.Build(job.Payload, local.Printer.Model ?? PrinterModels.ElginI9, job.Copies, DateTimeOffset.UtcNow);
            return await PrinterService.SendAsync(local.Printer.Target, bytes, "Cozinha").ConfigureAwait(false);
        }
    }
}
