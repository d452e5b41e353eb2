namespace Belbeza.Core.Hub;

using System.Net;
using System.Net.NetworkInformation;

/// <summary>
/// Endereços da rede local: quais são privados, quem pode falar com o hub e por onde o
/// próprio aparelho pode ser alcançado.
/// </summary>
public static class LanAddresses
{
    /// <summary>Privados e CGNAT: fora daqui, nunca vira origem aceita nem anunciada.</summary>
    static readonly (IPAddress Net, int Bits)[] Private =
    [
        (IPAddress.Parse("10.0.0.0"), 8),
        (IPAddress.Parse("172.16.0.0"), 12),
        (IPAddress.Parse("192.168.0.0"), 16),
        (IPAddress.Parse("100.64.0.0"), 10),
        (IPAddress.Parse("169.254.0.0"), 16),
        (IPAddress.Parse("fc00::"), 7), // ULA
    ];

    public static bool IsPrivate(IPAddress address)
    {
        if (address is null) throw new ArgumentNullException(nameof(address));
        var a = address.GetAddressBytes();
        foreach (var (net, bits) in Private)
        {
            // A prefix only applies to an address of its own family, so an IPv4 address is never
            // matched against the IPv6 ULA range.
            if (net.AddressFamily != address.AddressFamily) continue;
            if (InPrefix(a, net.GetAddressBytes(), bits)) return true;
        }
        return false;
    }

    /// <summary>Quem pode falar comigo: uma LAN privada ou o próprio aparelho.</summary>
    public static bool IsAllowedPeer(IPAddress? address)
    {
        if (address is null) return false;
        if (address.IsIPv4MappedToIPv6) address = address.MapToIPv4();
        return IPAddress.IsLoopback(address) || IsPrivate(address);
    }

    /// <summary>Forma única pra comparar e pra publicar (IPv6 sem o escopo de interface).</summary>
    public static string Canonical(IPAddress address)
    {
        if (address is null) throw new ArgumentNullException(nameof(address));
        // Só o IPv6 carrega escopo de interface; ele sai do endereço publicado.
        if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 && address.ScopeId != 0) address = new IPAddress(address.GetAddressBytes());
        return address.ToString().ToLowerInvariant();
    }

    /// <summary>Privados, sem repetição e sem escopo, com os IPv4 primeiro; no máximo 8.</summary>
    public static IReadOnlyList<IPAddress> Publishable(IEnumerable<IPAddress> addresses) =>
        [.. addresses
            .Where(IsPrivate)
            .Select(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 && a.ScopeId != 0 ? new IPAddress(a.GetAddressBytes()) : a)
            .DistinctBy(Canonical)
            .OrderBy(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork ? 0 : 1)
            .Take(8)];

    /// <summary>Endereços do próprio aparelho onde ele pode ser alcançado.</summary>
    public static IReadOnlyList<IPAddress> Local()
    {
        var list = new List<IPAddress>();
        foreach (var nic in Interfaces())
            list.AddRange(nic.GetIPProperties().UnicastAddresses.Select(u => u.Address));
        return Publishable(list);
    }

    /// <summary>
    /// Endereços de broadcast das redes IPv4 privadas em que o aparelho está, sem repetição.
    /// </summary>
    public static IReadOnlyList<IPAddress> Broadcasts()
    {
        var list = new List<IPAddress>();
        foreach (var nic in Interfaces())
            foreach (var unicast in nic.GetIPProperties().UnicastAddresses)
            {
                if (unicast.Address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork || !IsPrivate(unicast.Address)) continue;
                // An address with no IPv4 mask is skipped, because no broadcast address can be
                // derived from it.
                if (unicast.IPv4Mask is not { } mask) continue;
                var a = unicast.Address.GetAddressBytes();
                var m = mask.GetAddressBytes();
                var b = new byte[4];
                for (var i = 0; i < 4; i++) b[i] = (byte)(a[i] | ~m[i]);
                list.Add(new IPAddress(b));
            }
        return [.. list.DistinctBy(a => a.ToString())];
    }

    static IEnumerable<NetworkInterface> Interfaces()
    {
        // Loopback and tunnel interfaces are left out, so neither VPN addresses nor 127.x are ever
        // announced or used for broadcast.
        try { return NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel); }
        catch (NetworkInformationException) { return []; } // sem interfaces legíveis: vazio, quem chama trata
    }

    static bool InPrefix(byte[] address, byte[] net, int prefix)
    {
        // Addresses of different lengths, 4 bytes against 16, never match.
        if (address.Length != net.Length) return false;
        var full = prefix / 8;
        for (var i = 0; i < full; i++) if (address[i] != net[i]) return false;
        var rest = prefix % 8;
        if (rest == 0) return true;
        // This masks the leading bits of the partial byte. For a /12, full is 1 and rest is 4, so
        // the mask is 0xF0 on the second byte: 172.16 through 172.31 match.
        var mask = (byte)(0xff << (8 - rest));
        return (address[full] & mask) == (net[full] & mask);
    }
}
