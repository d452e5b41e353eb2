using System.Text.RegularExpressions;

namespace Belbeza.Core.Printing;

/// <summary>
/// Decide se um aparelho está ligado e plugado, sem depender da porta chamar <c>USB001</c>.
///
/// Um aparelho de USB/serial/Ethernet precisa estar na lista de aparelhos presentes do Windows
/// ou responder quando a porta é aberta. Abrir e fechar a porta nunca imprime nada.
/// </summary>
public static partial class PrinterPresence
{
    /// <summary>Tempo máximo para provar que um aparelho de rede responde (porta 9100).</summary>
    public static readonly TimeSpan TcpTimeout = TimeSpan.FromMilliseconds(1500);

    /// <summary>
    /// Portas do Windows por onde nenhum cupom sai de verdade: gravam cada "cupom" em arquivo,
    /// abrem um prompt para anexar fax, ou descartam tudo.
    /// </summary>
    private static readonly string[] VirtualPorts =
        ["PORTPROMPT:", "FILE:", "NUL:", "NUL", "SHRFAX:", "XPSPORT:", "PDF:", "ONENOTE:"];

    /// <summary>Palavras que diferenciam uma impressora virtual pelo nome e pelo driver.</summary>
    private static readonly string[] VirtualWords =
        ["pdf", "xps", "onenote", "fax", "document writer", "send to", "print to", "imagewriter"];

    [GeneratedRegex(@"^USB\d{3}$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
    private static partial Regex UsbPort();

    [GeneratedRegex(@"^COM\d+:?$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
    private static partial Regex ComPort();

    [GeneratedRegex(@"^LPT\d+:?$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
    private static partial Regex LptPort();

    /// <summary>Nomes de porta NE tratados como virtuais: <c>NE00:</c>.</summary>
    [GeneratedRegex(@"^NE\d{2}:$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
    private static partial Regex NePort();

    /// <summary>IP puro ou com o jeito Windows (<c>IP_10.0.0.50</c>); sufixo opcional (<c>…:9101</c>).</summary>
    [GeneratedRegex(@"^(?:IP_)?(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3})(?:[_:](\d+))?$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
    private static partial Regex IpPort();

    /// <summary>Uma fila às vezes divide a mesma impressora entre duas portas (USB + WSD): separados por vírgula.</summary>
    public static IReadOnlyList<string> Ports(string port) => (port ?? "")
        .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    /// <summary>
    /// Uma porta da fila classificada. <paramref name="ports"/> opcional dá o mapeamento de
    /// Standard TCP/IP Port (<c>192.168.0.50</c>); sem ele só o formato Windows é reconhecido.
    /// </summary>
    public static PrinterPortKind KindOf(string port, IPrinterPorts? ports = null)
    {
        // Null and blank ports fall back to Other, so callers never need to pre-check the string.
        var p = (port ?? "").Trim();
        if (p.Length == 0)
        {
            return PrinterPortKind.Other;
        }

        // Virtual is tested before the other kinds so a FILE: or NE00: port is never probed as
        // hardware; a port ending in .pdf or .xps is a file path.
        if (VirtualPorts.Contains(p, StringComparer.OrdinalIgnoreCase)
            || NePort().IsMatch(p)
            || p.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)
            || p.EndsWith(".xps", StringComparison.OrdinalIgnoreCase))
        {
            return PrinterPortKind.Virtual;
        }

        if (UsbPort().IsMatch(p))
        {
            return PrinterPortKind.Usb;
        }

        if (ComPort().IsMatch(p))
        {
            return PrinterPortKind.Serial;
        }

        if (LptPort().IsMatch(p))
        {
            return PrinterPortKind.Parallel;
        }

        // WSD é a impressora de rede que o Windows descobriu sozinho (rotina Network discovery).
        if (p.StartsWith("WSD", StringComparison.OrdinalIgnoreCase))
        {
            return PrinterPortKind.Wsd;
        }

        // The user mapping is consulted first, so a plain name like a host alias counts as TCP
        // even though it does not match the IP pattern.
        if (ports?.TcpPort(p) is not null || IpPort().IsMatch(p))
        {
            return PrinterPortKind.Tcp;
        }

        return PrinterPortKind.Other;
    }

    /// <summary>
    /// Fila virtual (PDF, XPS, OneNote, fax): nunca imprime cupom, mesmo o spooler tendo um
    /// nome qualquer (<c>Microsoft XPS Document Writer</c> joga o cupom em arquivo).
    /// Pela porta, só vale quando TODA porta da fila é virtual; nome e driver também contam.
    /// </summary>
    public static bool IsVirtual(SpoolerPrinter q)
    {
        ArgumentNullException.ThrowIfNull(q);

        var ports = Ports(q.Port);
        // A queue with no ports is not virtual by port; mixed queues such as USB001 plus FILE:
        // still count as real hardware.
        if (ports.Count > 0 && ports.All(p => KindOf(p) == PrinterPortKind.Virtual))
        {
            return true;
        }

        // Padding with spaces and lowercasing lets the ordinal search match words at either end of
        // the name or driver regardless of case.
        var words = $" {q.Name} {q.Driver} ".ToLowerInvariant();
        return VirtualWords.Any(w => words.Contains(w, StringComparison.Ordinal));
    }

    /// <summary>
    /// O Windows declara a fila offline (bit WORK_OFFLINE ou estado offline, driver indisponível
    /// ou servidor inacessível/desconhecido).
    /// </summary>
    public static bool SpoolerOffline(SpoolerPrinter q)
    {
        ArgumentNullException.ThrowIfNull(q);

        return (q.Attributes & SpoolerPrinter.AttributeWorkOffline) != 0
            || (q.Status & (SpoolerPrinter.StatusOffline | SpoolerPrinter.StatusNotAvailable
                | SpoolerPrinter.StatusServerOffline | SpoolerPrinter.StatusServerUnknown)) != 0;
    }

    /// <summary>Porta TCP na fila: o mapeamento do usuário ou o formato <c>IP_10.0.0.50</c>/<c>10.0.0.50</c> na porta 9100.</summary>
    public static (string Host, int Port)? TcpEndpoint(string port, IPrinterPorts? ports = null)
    {
        // The mapping wins over the parsed form, so a mapped port keeps its own TCP port instead
        // of 9100.
        if (ports?.TcpPort(port) is { } mapped)
        {
            return mapped;
        }

        var m = IpPort().Match(port.Trim());
        return m.Success && System.Net.IPAddress.TryParse(m.Groups[1].Value, out _)
            ? (m.Groups[1].Value, 9100)
            : null;
    }

    /// <summary>
    /// A impressora está ligada e acessível? Um aparelho que o Windows declara offline não está,
    /// por definição: o spooler tirou do ar porque não o achava.
    /// </summary>
    public static async Task<bool> QueueOnlineAsync(
        SpoolerPrinter q, IPrinterPorts ports, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(q);
        ArgumentNullException.ThrowIfNull(ports);

        // Virtual and spooler-offline queues are rejected before any probe, so no USB enumeration
        // or network connect happens for them.
        if (IsVirtual(q) || SpoolerOffline(q))
        {
            return false;
        }

        var candidates = Ports(q.Port);
        if (candidates.Count == 0)
        {
            return false;
        }

        // A lista de USB presentes pode ser enumerada uma vez para todas as portas da fila.
        IReadOnlyCollection<string>? usb = null;

        // Uma fila com USB + WSD diz a mesma impressora duas vezes: basta um endereço presente.
        foreach (var candidate in candidates)
        {
            switch (KindOf(candidate, ports))
            {
                case PrinterPortKind.Usb:
                    // Enumerated lazily and at most once, even if the queue lists several USB
                    // ports.
                    usb ??= ports.PresentUsbPorts();
                    if (usb.Contains(candidate.Trim(), StringComparer.OrdinalIgnoreCase))
                    {
                        return true;
                    }

                    break;

                case PrinterPortKind.Serial:
                    // The trailing colon is dropped so COM3: and COM3 name the same device.
                    if (ports.SerialPortPresent(candidate.Trim().TrimEnd(':')))
                    {
                        return true;
                    }

                    break;

                case PrinterPortKind.Tcp:
                {
                    // Sem IP não há rede pra sondar: esta porta não conta.
                    if (TcpEndpoint(candidate, ports) is { } t
                        && await ports.TcpOpenAsync(t.Host, t.Port, TcpTimeout, ct).ConfigureAwait(false))
                    {
                        return true;
                    }

                    break;
                }

                // A virtual port inside a mixed queue is skipped; it neither proves nor disproves
                // presence.
                case PrinterPortKind.Virtual:
                    break;

                // Returning true here ends the loop, so a later USB or TCP port in the same queue
                // is never probed.
                default:
                    // Paralela, WSD e afins não têm como ser sondadas sem arriscar imprimir.
                    // Deixa o Windows decidir: o spooler já marca offline o que não responde.
                    return true;
            }
        }

        return false;
    }

    /// <summary>Motivo para o modo offline, para virar explicação na tela.</summary>
    public static string? OfflineReason(SpoolerPrinter q, IPrinterPorts? ports = null)
    {
        ArgumentNullException.ThrowIfNull(q);

        if (IsVirtual(q))
        {
            return "Impressora virtual (PDF, XPS, OneNote ou Fax): não imprime cupom.";
        }

        // Checked before the port so the message names the Windows setting rather than the cable.
        if ((q.Attributes & SpoolerPrinter.AttributeWorkOffline) != 0)
        {
            return "O Windows está usando esta impressora offline.";
        }

        var candidates = Ports(q.Port);
        // Only the first port is described; with no ports, KindOf gets an empty string and the
        // generic message is used.
        var port = candidates.Count > 0 ? candidates[0] : "";
        return KindOf(port, ports) switch
        {
            PrinterPortKind.Usb when port.Length > 0 =>
                "Instalada no Windows, mas sem impressora plugada na " + port + ". Confira o cabo USB e se ela está ligada.",
            PrinterPortKind.Serial =>
                "Instalada no Windows, mas a porta " + port.TrimEnd(':') + " não existe agora. Confira o cabo.",
            PrinterPortKind.Tcp =>
                "Instalada no Windows, mas não respondeu na rede (" + port + "). Confira se está ligada e na mesma rede.",
            _ => "Instalada no Windows, mas desconectada.",
        };
    }

    /// <summary>Nome de porta USB: base (ou <c>USB</c>) + número com três dígitos.</summary>
    public static string UsbPortName(string baseName, int number)
        => (string.IsNullOrWhiteSpace(baseName) ? "USB" : baseName.Trim()) + number.ToString("D3", System.Globalization.CultureInfo.InvariantCulture);
}
