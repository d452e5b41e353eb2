using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Belbeza.Core.Kitchen.Network;
using Belbeza.Core.Printing;

namespace Belbeza.Desktop.Services.Printing;

/// <summary>
/// A impressora de cupom na rede da loja: a varredura das redes deste computador pela porta 9100, o
/// que cada uma diz de si (SNMP e ESC/POS) e o MAC visto pela tabela ARP.
/// </summary>
public static class NetworkPrinters
{
    /// <summary>Uma rede deste computador: o próprio endereço e a faixa varrida (como números).</summary>
    public sealed record Range(IPAddress Self, uint From, uint To);

    /// <summary>Uma impressora que respondeu: o endereço, o MAC, o que ela diz de si e o modelo casado.</summary>
    public sealed record Result(IPAddress Address, string? Mac, string? Description, bool Office, PrinterModel? Model);

    private static readonly TimeSpan Answer = TimeSpan.FromMilliseconds(800);

    /// <summary>As faixas que a varredura percorre: a rede de cada placa, nunca maior que uma /24.</summary>
    public static IReadOnlyList<Range> Ranges() => [.. NetPrinterAddress.LocalInterfaces().Select(i =>
    {
        var hosts = NetPrinterAddress.ScanHosts([i], 24);
        return new Range(i.Address, hosts.Count > 0 ? NetPrinterAddress.ToUInt(hosts[0]) : 0,
            hosts.Count > 0 ? NetPrinterAddress.ToUInt(hosts[^1]) : 0);
    })];

    /// <summary>Varre as redes deste computador pela porta 9100 e identifica quem abriu.</summary>
    public static async Task<List<Result>> ScanAsync(IProgress<double>? progress, CancellationToken ct)
        => [.. (await FindAsync(progress, ct).ConfigureAwait(false)).Select(ToResult)];

    /// <summary>A varredura como o núcleo a entrega (a central guarda estes achados na lista das de rede).</summary>
    internal static Task<List<NetPrinterFound>> FindAsync(IProgress<double>? progress, CancellationToken ct)
    {
        var targets = NetPrinterAddress.ScanHosts(NetPrinterAddress.LocalInterfaces(), 24)
            .Select(ip => new IPEndPoint(ip, NetPrinterAddress.DefaultPort)).ToList();
        return NetPrinterScanner.ScanAsync(targets, TcpNetPrinterTransport.Instance, ArpTable.Windows,
            new NetScanOptions(), SnmpDescriptionAsync, progress, ct);
    }

    /// <summary>Uma impressora pelo IP digitado: o mesmo que a varredura diria dela.</summary>
    public static async Task<Result> DescribeAsync(IPAddress ip, CancellationToken ct)
    {
        var found = await NetPrinterScanner.IdentifyAsync(new IPEndPoint(ip, NetPrinterAddress.DefaultPort),
            TcpNetPrinterTransport.Instance, ArpTable.Windows.Snapshot(), new NetScanOptions(), SnmpDescriptionAsync, ct).ConfigureAwait(false);
        return ToResult(found);
    }

    private static Result ToResult(NetPrinterFound f) => new(f.Endpoint.Address, f.Mac, f.Description, f.Office,
        f.Office ? null : PrinterModels.Match(null, null, f.Description));

    /// <summary>Só os IPs da rede interna: impressora pela internet não é aceita.</summary>
    public static bool IsLocal(IPAddress ip) => NetPrinterAddress.IsPrivate(ip);

    public static Task<bool> IsOpenAsync(IPAddress ip, int port, TimeSpan timeout, CancellationToken ct)
        => TcpNetPrinterTransport.Instance.IsOpenAsync(new IPEndPoint(ip, port), timeout, ct);

    /// <summary>
    /// Pergunta à impressora, pela porta 9100, o fabricante e o modelo (<c>GS I 66</c> e <c>GS I 67</c>)
    /// e casa a resposta com o catálogo; null se ela não responde ou não é de nenhum modelo conhecido.
    /// </summary>
    public static async Task<PrinterModel?> IdentifyAsync(IPAddress ip, CancellationToken ct)
    {
        using var client = new TcpClient(ip.AddressFamily);
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        cts.CancelAfter(PrinterPresence.TcpTimeout);
        try
        {
            await client.ConnectAsync(ip, NetPrinterAddress.DefaultPort, cts.Token).ConfigureAwait(false);
            var stream = client.GetStream();
            var text = new StringBuilder();
            foreach (byte n in new byte[] { 0x42, 0x43 })
                text.Append(' ').Append(await AskAsync(stream, n, ct).ConfigureAwait(false));
            var said = text.ToString().Trim();
            return said.Length == 0 ? null : PrinterModels.Match(null, null, said);
        }
        catch (Exception e) when (e is SocketException or IOException || (e is OperationCanceledException && !ct.IsCancellationRequested))
        {
            return null;
        }
    }

    /// <summary>Uma resposta de <c>GS I n</c>: <c>_texto\0</c>; vazio quando ela não responde a tempo.</summary>
    private static async Task<string> AskAsync(NetworkStream stream, byte n, CancellationToken ct)
    {
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        cts.CancelAfter(Answer);
        await stream.WriteAsync(new byte[] { 0x1D, 0x49, n }, cts.Token).ConfigureAwait(false);
        var reply = new List<byte>();
        var chunk = new byte[80];
        try
        {
            while (reply.Count < 80 && !reply.Contains(0))
            {
                var got = await stream.ReadAsync(chunk, cts.Token).ConfigureAwait(false);
                if (got <= 0) break;
                reply.AddRange(chunk.AsSpan(0, got).ToArray());
            }
        }
        catch (OperationCanceledException) when (!ct.IsCancellationRequested) { }
        var end = reply.IndexOf(0);
        var bytes = end >= 0 ? reply.Take(end) : reply;
        return Encoding.Latin1.GetString([.. bytes.SkipWhile(b => b == 0x5F)]).Trim();
    }

    /// <summary>
    /// O <c>sysDescr</c> da impressora pelo SNMP v1 (comunidade <c>public</c>), que diz o que ela é: é
    /// por ele que a de escritório fica de fora. Vazio quando ela não responde.
    /// </summary>
    public static async Task<string> SnmpDescriptionAsync(IPAddress ip, CancellationToken ct)
    {
        using var udp = new UdpClient(ip.AddressFamily);
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        cts.CancelAfter(Answer);
        try
        {
            await udp.SendAsync(SysDescrRequest, new IPEndPoint(ip, 161), cts.Token).ConfigureAwait(false);
            var reply = await udp.ReceiveAsync(cts.Token).ConfigureAwait(false);
            return SysDescr(reply.Buffer) ?? "";
        }
        catch (Exception e) when (e is SocketException || (e is OperationCanceledException && !ct.IsCancellationRequested))
        {
            return "";
        }
    }

    /// <summary>O OID 1.3.6.1.2.1.1.1.0 (sysDescr.0), já codificado.</summary>
    private static readonly byte[] SysDescrOid = [0x06, 0x08, 0x2B, 0x06, 0x01, 0x02, 0x01, 0x01, 0x01, 0x00];

    /// <summary>GetRequest v1, comunidade "public", pedido 1, pelo sysDescr.0.</summary>
    private static readonly byte[] SysDescrRequest =
    [
        0x30, 0x26, 0x02, 0x01, 0x00, 0x04, 0x06, (byte)'p', (byte)'u', (byte)'b', (byte)'l', (byte)'i', (byte)'c',
        0xA0, 0x19, 0x02, 0x01, 0x01, 0x02, 0x01, 0x00, 0x02, 0x01, 0x00,
        0x30, 0x0E, 0x30, 0x0C, .. SysDescrOid, 0x05, 0x00,
    ];

    /// <summary>O texto que segue o OID na resposta, null se ela não traz um.</summary>
    private static string? SysDescr(byte[] reply)
    {
        var at = reply.AsSpan().IndexOf(SysDescrOid);
        if (at < 0) return null;
        var i = at + SysDescrOid.Length;
        if (i + 2 > reply.Length || reply[i] != 0x04) return null;
        int length = reply[i + 1];
        i += 2;
        // Forma longa: 0x81 nn ou 0x82 nn nn.
        if (length > 0x80)
        {
            var count = length - 0x80;
            if (count > 2 || i + count > reply.Length) return null;
            length = 0;
            for (var k = 0; k < count; k++) length = (length << 8) | reply[i++];
        }
        return i + length > reply.Length ? null : Encoding.UTF8.GetString(reply, i, length).Trim('\0', ' ');
    }
}
