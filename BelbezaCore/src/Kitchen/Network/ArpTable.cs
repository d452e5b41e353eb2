using System.Net;
using System.Runtime.InteropServices;

namespace Belbeza.Core.Kitchen.Network;

/// <summary>
/// A tabela ARP do Windows (IP → MAC dos vizinhos já vistos), lida de uma vez pelo
/// <c>GetIpNetTable</c>. Só lê o que o sistema já sabe: não manda nada para a rede.
/// </summary>
public sealed class ArpTable : IArpLookup
{
    public static ArpTable Windows { get; } = new();

    ArpTable() { }

    /// <summary>
    /// IP (texto de <see cref="IPAddress.ToString"/>) → MAC normalizado. Entradas inválidas ou
    /// sem MAC ficam de fora; tabela vazia ou ilegível dá dicionário vazio.
    /// </summary>
    public IReadOnlyDictionary<string, string> Snapshot()
    {
        var result = new Dictionary<string, string>(StringComparer.Ordinal);
        var size = 0;
        var code = GetIpNetTable(IntPtr.Zero, ref size, false);
        if (code != ErrorInsufficientBuffer) return result;
        // A tabela pode crescer entre as duas chamadas: tenta de novo com o tamanho novo.
        for (var attempt = 0; attempt < 3; attempt++)
        {
            var buffer = Marshal.AllocHGlobal(size);
            try
            {
                code = GetIpNetTable(buffer, ref size, false);
                if (code == ErrorInsufficientBuffer) continue;
                if (code != 0) return result;
                var count = Marshal.ReadInt32(buffer);
                for (var i = 0; i < count; i++)
                {
                    // MIB_IPNETROW: dwIndex, dwPhysAddrLen, bPhysAddr[8], dwAddr, dwType (24 bytes).
                    var row = buffer + 4 + i * RowSize;
                    if (Marshal.ReadInt32(row, 20) == TypeInvalid) continue;
                    var length = Math.Min(Marshal.ReadInt32(row, 4), 8);
                    if (length != 6) continue;
                    var mac = new byte[6];
                    Marshal.Copy(row + 8, mac, 0, 6);
                    var ip = new byte[4];
                    Marshal.Copy(row + 16, ip, 0, 4);
                    if (NetPrinterAddress.NormalizeMac(Convert.ToHexString(mac)) is { } normalized)
                        result[new IPAddress(ip).ToString()] = normalized;
                }
                return result;
            }
            finally { Marshal.FreeHGlobal(buffer); }
        }
        return result;
    }

    /// <summary>Os IPs em que a tabela vê esse MAC, em ordem de endereço.</summary>
    public static IEnumerable<IPAddress> IpsOf(IArpLookup arp, string mac)
    {
        ArgumentNullException.ThrowIfNull(arp);
        if (NetPrinterAddress.NormalizeMac(mac) is not { } wanted) return [];
        return arp.Snapshot()
            .Where(kv => NetPrinterAddress.NormalizeMac(kv.Value) == wanted)
            .Select(kv => IPAddress.TryParse(kv.Key, out var ip) ? ip : null)
            .OfType<IPAddress>()
            .OrderBy(NetPrinterAddress.ToUInt)
            .ToList();
    }

    const int ErrorInsufficientBuffer = 122;
    const int RowSize = 24;
    const int TypeInvalid = 2;

    [DllImport("iphlpapi.dll", ExactSpelling = true)]
    static extern int GetIpNetTable(IntPtr table, ref int size, [MarshalAs(UnmanagedType.Bool)] bool order);
}
