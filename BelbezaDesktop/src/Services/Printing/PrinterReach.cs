using Belbeza.Core.Printing;

namespace Belbeza.Desktop.Services.Printing;

/// <summary>
/// Se a impressora escolhida pode ser alcançada agora, pela porta USB, pela porta serial, pela rede ou
/// pela fila do spooler, com a resposta guardada em memória.
/// </summary>
public sealed class PrinterReach
{
    private readonly IPrinterHost _host;
    private readonly PresenceCache _cache;

    /// <summary>Monta a verificação sobre o host e a memória dados.</summary>
    public PrinterReach(IPrinterHost host, PresenceCache cache) { _host = host; _cache = cache; }

    /// <summary>A instância compartilhada, sobre o host do Windows.</summary>
    public static PrinterReach Shared { get; } = new(new WindowsPrinterHost(), new PresenceCache());

    /// <summary>
    /// Se o alvo de impressão está alcançável, lido da memória ou medido de novo quando <paramref name="fresh"/>
    /// pede ou a memória não tem resposta.
    /// </summary>
    public Task<bool> OnlineAsync(PrinterTarget target, bool fresh = false, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(target);
        // The cache is keyed by LocalKey, so two targets mapping to the same key share one answer.
        // Task.Run keeps the synchronous USB, serial and spooler checks off the calling thread.
        return _cache.GetAsync(PrinterService.LocalKey(target), () => Task.Run(() => ProbeAsync(target, ct), ct), fresh);
    }

    /// <summary>A última resposta recebida, sem disparar uma nova medida.</summary>
    public bool? Last(PrinterTarget target)
        => target is null ? null : _cache.Last(PrinterService.LocalKey(target));

    /// <summary>Esquece a medição que já rodou, para a próxima pergunta ser respondida na hora.</summary>
    public void Expire() => _cache.Expire();

    /// <summary>A fila da impressora com exatamente esse nome, ou null se ela não estiver instalada.</summary>
    internal SpoolerPrinter? Queue(string name)
        => _host.Queues().FirstOrDefault(q => string.Equals(q.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Se a impressora dessa fila está alcançável agora.
    /// </summary>
    internal Task<bool> QueueOnlineAsync(SpoolerPrinter queue, CancellationToken ct = default)
        => PrinterPresence.QueueOnlineAsync(queue, _host, ct);

    /// <summary>
    /// O motivo pelo qual a impressora dessa fila está fora de linha, ou null se não houver um.
    /// </summary>
    internal string? OfflineReason(SpoolerPrinter queue) => PrinterPresence.OfflineReason(queue, _host);

    /// <summary>O contato em si, conforme onde a impressora está ligada.</summary>
    private async Task<bool> ProbeAsync(PrinterTarget target, CancellationToken ct)
    {
        switch (target.Link)
        {
            case PrinterLink.Usb:
                return _host.UsbPresent(target);
            case PrinterLink.Com:
                return _host.ComPresent(target);
            case PrinterLink.Network:
                {
                    // An address that does not parse to an IP is treated as offline without any
                    // network attempt.
                    var (ip, port) = PrinterService.ParseEndpoint(target.Address);
                    // Short-circuit: the connection is only attempted once the endpoint parsed.
                    return ip is not null && await _host.TcpOpenAsync(ip.ToString(), port, PrinterPresence.TcpTimeout, ct).ConfigureAwait(false);
                }
            // Every link other than USB, serial and network is looked up as a spooler queue by
            // name, so an uninstalled queue counts as offline.
            default:
                var queue = Queue(target.Address);
                return queue is not null && await PrinterPresence.QueueOnlineAsync(queue, _host, ct).ConfigureAwait(false);
        }
    }
}
