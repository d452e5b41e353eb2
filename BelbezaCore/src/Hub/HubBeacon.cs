using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

/// <summary>
/// Beacon UDP periódico que o hub emite na LAN: hub vivo + descoberta.
/// O payload carrega device, porta e pin SPKI, com timestamp e assinatura do device.
/// </summary>
public sealed record HubBeaconMessage(
    [property: JsonPropertyName("v")] int V,
    [property: JsonPropertyName("deviceId")] string DeviceId,
    [property: JsonPropertyName("port")] int Port,
    [property: JsonPropertyName("spki")] string Spki,
    [property: JsonPropertyName("epoch")] long Epoch,
    [property: JsonPropertyName("ts")] long Ts,
    [property: JsonPropertyName("sig")] string Sig);

/// <summary>Codificar/verificar do beacon UDP do hub.</summary>
public static class HubBeacon
{
    /// <summary>
    /// Part of the signed text; a receiver accepts only packets carrying this same version.
    /// </summary>
    public const int Version = 1;
    /// <summary>Janela de aceite do ts — simétrica. 30 s: o producer emite a cada 5 s.</summary>
    public const long MaxAgeMs = 30_000;

    /// <summary>Payload assinado — campos em linhas, sem ambiguidade de codificação JSON.</summary>
    public static string SigningPayload(string deviceId, int port, string spki, long epoch, long ts) =>
        string.Create(CultureInfo.InvariantCulture, $"belbeza-hub-beacon/{Version}\n{deviceId}\n{port}\n{spki}\n{epoch}\n{ts}");

    /// <summary>Datagrama pronto pra mandar: JSON com a assinatura do payload.</summary>
    public static byte[] Create(string deviceId, int port, string spki, long epoch, long ts, Func<string, string> sign)
    {
        ArgumentNullException.ThrowIfNull(sign);
        var sig = sign(SigningPayload(deviceId, port, spki, epoch, ts));
        return JsonSerializer.SerializeToUtf8Bytes(new HubBeaconMessage(Version, deviceId, port, spki, epoch, ts, sig), HubJson.Default.HubBeaconMessage);
    }

    /// <summary>Devolve a mensagem já autenticada ou null (formato/versão ruim, device estranho, pacote velho — anti-replay).</summary>
    public static HubBeaconMessage? Verify(ReadOnlySpan<byte> packet, string expectedDeviceId, string publicKeyB64, long nowMs)
    {
        // Empty and oversized datagrams are dropped before any parsing is attempted.
        if (packet.Length > 1024 || packet.Length == 0) return null;
        HubBeaconMessage? m;
        try { m = JsonSerializer.Deserialize<HubBeaconMessage>(packet, HubJson.Default.HubBeaconMessage); }
        catch (JsonException) { return null; }
        // Cheap field checks come before the signature check; ports below 1024 are refused.
        if (m is null || m.V != Version || m.DeviceId != expectedDeviceId || m.Sig is null || m.Spki is null || m.Port is < 1024 or > 65535)
            return null;
        // The window covers both directions: with MaxAgeMs at 30 000, a ts 20 s ahead of nowMs
        // passes and one 31 s behind fails.
        if (Math.Abs(nowMs - m.Ts) > MaxAgeMs) return null;
        // The signature is checked over text rebuilt from the parsed fields, so changing any field
        // makes the check fail.
        return HubDeviceAuthenticator.VerifySignature(publicKeyB64, SigningPayload(m.DeviceId, m.Port, m.Spki, m.Epoch, m.Ts), m.Sig) ? m : null;
    }
}

/// <summary>
/// Transmissão periódica: pacote pronto pra cada broadcast da LAN, a cada 5 s,
/// enquanto o serviço vive. Falha de rede é engolida — beacon nunca derruba o hub.
/// </summary>
public sealed class HubBeaconSender : IDisposable
{
    public static readonly TimeSpan Interval = TimeSpan.FromSeconds(5);

    private readonly Func<byte[]> _build;
    private readonly int _port;
    private readonly Func<IReadOnlyList<IPAddress>> _targets;
    private readonly UdpClient _udp;
    private readonly Timer _timer;
    private int _busy;

    public HubBeaconSender(Func<byte[]> build, int port = HubConstants.DefaultBeaconPort, Func<IReadOnlyList<IPAddress>>? targets = null)
    {
        _build = build;
        _port = port;
        _targets = targets ?? LanAddresses.Broadcasts;
        _udp = new UdpClient(AddressFamily.InterNetwork) { EnableBroadcast = true };
        // A due time of zero sends the first beacon immediately rather than after the first 5 s.
        _timer = new Timer(_ => Send(), null, TimeSpan.Zero, Interval);
    }

    private void Send()
    {
        // A tick that starts while the previous one is still sending returns at once, so sends
        // never pile up.
        if (Interlocked.Exchange(ref _busy, 1) == 1) return; // péssimo link atrasou — não empilha envios.
        try
        {
            var packet = _build();
            foreach (var addr in _targets())
            {
                try { _udp.Send(packet, packet.Length, new IPEndPoint(addr, _port)); }
                // Adaptador que some no meio do envio — passa na próxima rodada.
                catch (SocketException) { }
            }
        }
        // Disposed no meio do tick, chave corrompida, clock inválido — engole: um tick que morre deixa o periódico vivo.
        catch (Exception ex) when (ex is ObjectDisposedException or InvalidOperationException or CryptographicException) { }
        finally { Volatile.Write(ref _busy, 0); }
    }

    public void Dispose()
    {
        // The timer is disposed first; a tick already running may still reach the disposed client,
        // and the ObjectDisposedException that follows is swallowed in Send.
        _timer.Dispose();
        _udp.Dispose();
    }
}
