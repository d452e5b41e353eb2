using System.Security.Cryptography;

namespace Belbeza.Core.Hub;

public static class Uuid7
{
    /// <summary>Um UUIDv7 (RFC 9562, variante 10). <paramref name="at"/> simula o instante em testes de ordenação.</summary>
    public static string New(DateTimeOffset? at = null)
    {
        // The 16 bytes start random; the timestamp, version and variant bits then overwrite their
        // slots, leaving the remaining bits random.
        Span<byte> b = stackalloc byte[16];
        RandomNumberGenerator.Fill(b);
        long ms = (at ?? DateTimeOffset.UtcNow).ToUnixTimeMilliseconds();
        b[0] = (byte)(ms >> 40); b[1] = (byte)(ms >> 32);
        b[2] = (byte)(ms >> 24); b[3] = (byte)(ms >> 16);
        b[4] = (byte)(ms >> 8); b[5] = (byte)ms;            // 48 bits de timestamp big-endian ⇒ ordenação lexicográfica = cronológica
        b[6] = (byte)((b[6] & 0x0F) | 0x70);                // versão 7
        b[8] = (byte)((b[8] & 0x3F) | 0x80);                // variante RFC 9562
        // Lowercase hex in 8-4-4-4-12 groups, so string order matches byte order and ids from
        // different milliseconds sort by time.
        string h = Convert.ToHexStringLower(b);
        return $"{h[..8]}-{h.Substring(8, 4)}-{h.Substring(12, 4)}-{h.Substring(16, 4)}-{h[20..]}";
    }
}
