/*
 * Hashes and checks passwords with scrypt, storing each as six dollar-separated fields. Hash draws
 * a random 16-byte salt, NFKC-normalizes the password and calls Derive. Verify parses and bounds
 * every stored field before deriving with the stored parameters, then compares in fixed time.
 * Derive expands the password with PBKDF2-SHA256, mixes each block through RoMix, BlockMix and
 * Salsa20/8, and runs PBKDF2 again over the mixed blocks. VerifyDummy spends the same work on a
 * throwaway hash, so an unknown user costs as much time as a wrong password.
 */
using System.Security.Cryptography;
using Belbeza.Core.Hub.Client;

namespace Belbeza.Core.Hub;

/// <summary>
/// Verificador scrypt (RFC 7914).
/// Formato do hash salvo: `scrypt$N$r$p$<salt>$<hash>`.
/// </summary>
public static class ScryptPassword
{
    // Parâmetros fixos.
    private const int R = 8;
    /// <summary>
    /// Together with R, fixed for every hash; Verify rejects a stored r or p that differs.
    /// </summary>
    private const int P = 1;
    private const int KeyLen = 32;
    /// <summary>
    /// Salt length in bytes, also reused as the 16-word Salsa20/8 block length in the mixing code.
    /// </summary>
    private const int SaltLen = 16;
    private const long MaxMem = 64L * 1024 * 1024;

    /// <summary>
    /// Built once, on first use, from 24 random bytes, so no one knows its password; it uses Hash's
    /// default N, so checking it costs as much as checking a real hash.
    /// </summary>
    private static readonly Lazy<string> DummyHash =
        new(() => Hash(Convert.ToBase64String(RandomNumberGenerator.GetBytes(24))));

    /// <summary>
    /// Verifica um hash. N tem de ser potência de dois dentro da faixa aceita;
    /// qualquer desvio é rejeitado antes de qualquer derivação custosa.
    /// </summary>
    public static bool Verify(string password, string stored)
    {
        ArgumentNullException.ThrowIfNull(password);
        if (string.IsNullOrEmpty(stored)) return false;
        var parts = stored.Split('$');
        // Needs exactly six fields: scheme, N, r, p, salt and hash.
        if (parts.Length != 6 || parts[0] != "scrypt") return false;
        // NumberStyles.None rejects signs, spaces and separators, so "-1" or " 8" fail to parse.
        if (!int.TryParse(parts[1], System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out var n) ||
            !int.TryParse(parts[2], System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out var r) ||
            !int.TryParse(parts[3], System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out var p))
            return false;
        // N must be a power of two because RoMix masks with n - 1 to pick a block.
        if (n is < 16384 or > 131072 || !System.Numerics.BitOperations.IsPow2(n) || r != R || p != P)
            return false;
        // V takes 128·N·r bytes. With r = 8, N = 32768 needs 32 MiB and passes, while N = 65536
        // reaches exactly 64 MiB and fails the >= test, so only N of 16384 or 32768 get through.
        if (128L * n * r >= MaxMem) return false;

        byte[] salt, expected;
        // Malformed base64 in either field makes Verify return false instead of throwing.
        try
        {
            salt = Convert.FromBase64String(parts[4]);
            expected = Convert.FromBase64String(parts[5]);
        }
        catch (FormatException)
        {
            return false;
        }
        // The salt must be 16 bytes and the hash 32, matching what Hash writes.
        if (salt.Length != SaltLen || expected.Length != KeyLen) return false;

        // Normaliza NFKC antes de derivar tanto na gravação quanto na checagem.
        var got = Derive(System.Text.Encoding.UTF8.GetBytes(password.Normalize(System.Text.NormalizationForm.FormKC)),
            salt, n, r, p, KeyLen);
        try
        {
            return CryptographicOperations.FixedTimeEquals(got, expected);
        }
        finally
        {
            CryptographicOperations.ZeroMemory(got);
        }
    }

    /// <summary>
    /// n is not checked here; a string written with any N other than 16384 or 32768 will later fail
    /// Verify.
    /// </summary>
    public static string Hash(string password, int n = 32768)
    {
        var salt = RandomNumberGenerator.GetBytes(SaltLen);
        var h = Derive(System.Text.Encoding.UTF8.GetBytes(password.Normalize(System.Text.NormalizationForm.FormKC)),
            salt, n, R, P, KeyLen);
        return $"scrypt${n}${R}${P}${Convert.ToBase64String(salt)}${Convert.ToBase64String(h)}";
    }

    /// <summary>Verifica contra um hash falso e sempre falha (defesa contra timing por existência do usuário).</summary>
    public static bool VerifyDummy(string password)
    {
        // The result is discarded; only the time spent matters.
        Verify(password, DummyHash.Value);
        return false;
    }

    // ---- scrypt RFC 7914 ----
    internal static byte[] Derive(byte[] password, byte[] salt, int n, int r, int p, int dkLen)
    {
        // Each block is 128·r bytes; with r = 8 that is 1024 bytes, or 256 uint words.
        var blk = 128 * r;
        // One PBKDF2 iteration expands password and salt into p consecutive blocks.
        var b = Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations: 1, HashAlgorithmName.SHA256, p * blk);
        var words = blk / 4;
        var t = new uint[words];
        // V holds n copies of the block: with n = 32768 and 256 words, that is 32768 × 256 × 4
        // bytes = 32 MiB.
        var v = new uint[words * n];
        var sx = new uint[words];
        var x = new uint[SaltLen];
        try
        {
            for (var i = 0; i < p; i++)
            {
                var blkSpan = b.AsSpan(i * blk, blk);
                for (var j = 0; j < words; j++)
                    t[j] = System.Buffers.Binary.BinaryPrimitives.ReadUInt32LittleEndian(blkSpan.Slice(j * 4));
                RoMix(t, v, sx, x, r, n);
                for (var j = 0; j < words; j++)
                    System.Buffers.Binary.BinaryPrimitives.WriteUInt32LittleEndian(blkSpan.Slice(j * 4), t[j]);
            }
            // The final PBKDF2 uses the mixed blocks as its salt to produce the key.
            return Rfc2898DeriveBytes.Pbkdf2(password, b, iterations: 1, HashAlgorithmName.SHA256, dkLen);
        }
        finally
        {
            Array.Clear(v);
            Array.Clear(t);
            CryptographicOperations.ZeroMemory(b);
        }
    }

    /// <summary>
    /// The call passes arguments in a different order: Derive's t is the working block here, its sx
    /// is the BlockMix output and its x is the 16-word scratch.
    /// </summary>
    private static void RoMix(uint[] x, uint[] v, uint[] t, uint[] scratch, int r, int n)
    {
        var words = x.Length;
        // The first pass stores each successive state of the block in V before mixing it.
        for (var i = 0; i < n; i++)
        {
            Array.Copy(x, 0, v, i * words, words);
            BlockMix(x, t, scratch, r);
        }
        for (var i = 0; i < n; i++)
        {
            // Integerify: the first word of the last 16-word sub-block, masked by n - 1, picks the
            // V entry to XOR in.
            var j = (int)(x[(2 * r - 1) * SaltLen] & (uint)(n - 1)) * words;
            for (var k = 0; k < words; k++) x[k] ^= v[j + k];
            BlockMix(x, t, scratch, r);
        }
    }

    // Interleave par/ímpar: y[0..r) recebe os blocos pares processados
    // e y[r..2r) os ímpares.
    private static void BlockMix(uint[] b, uint[] y, uint[] scratch, int r)
    {
        var s = scratch.AsSpan();
        // Seeds the chain from the last 16-word sub-block.
        b.AsSpan((2 * r - 1) * SaltLen, SaltLen).CopyTo(s);
        for (var i = 0; i < 2 * r; i++)
        {
            var block = b.AsSpan(i * SaltLen, SaltLen);
            for (var j = 0; j < SaltLen; j++) s[j] ^= block[j];
            Salsa208(s);
            // With r = 8, i = 3 lands in sub-block 1 + 8 = 9, and i = 4 lands in sub-block 2.
            var pos = (i / 2 + (i % 2) * r) * SaltLen;
            s.CopyTo(y.AsSpan(pos, SaltLen));
        }
        Array.Copy(y, b, b.Length);
    }

    /// <summary>
    /// Salsa20/8 core in place: four double rounds, since i steps by 2 up to 8, each a column round
    /// then a row round.
    /// </summary>
    private static void Salsa208(Span<uint> b)
    {
        uint x0 = b[0], x1 = b[1], x2 = b[2], x3 = b[3], x4 = b[4], x5 = b[5], x6 = b[6], x7 = b[7];
        uint x8 = b[8], x9 = b[9], x10 = b[10], x11 = b[11], x12 = b[12], x13 = b[13], x14 = b[14], x15 = b[15];
        for (var i = 0; i < 8; i += 2)
        {
            x4 ^= System.Numerics.BitOperations.RotateLeft(x0 + x12, 7);
            x8 ^= System.Numerics.BitOperations.RotateLeft(x4 + x0, 9);
            x12 ^= System.Numerics.BitOperations.RotateLeft(x8 + x4, 13);
            x0 ^= System.Numerics.BitOperations.RotateLeft(x12 + x8, 18);
            x9 ^= System.Numerics.BitOperations.RotateLeft(x5 + x1, 7);
            x13 ^= System.Numerics.BitOperations.RotateLeft(x9 + x5, 9);
            x1 ^= System.Numerics.BitOperations.RotateLeft(x13 + x9, 13);
            x5 ^= System.Numerics.BitOperations.RotateLeft(x1 + x13, 18);
            x14 ^= System.Numerics.BitOperations.RotateLeft(x10 + x6, 7);
            x2 ^= System.Numerics.BitOperations.RotateLeft(x14 + x10, 9);
            x6 ^= System.Numerics.BitOperations.RotateLeft(x2 + x14, 13);
            x10 ^= System.Numerics.BitOperations.RotateLeft(x6 + x2, 18);
            x3 ^= System.Numerics.BitOperations.RotateLeft(x15 + x11, 7);
            x7 ^= System.Numerics.BitOperations.RotateLeft(x3 + x15, 9);
            x11 ^= System.Numerics.BitOperations.RotateLeft(x7 + x3, 13);
            x15 ^= System.Numerics.BitOperations.RotateLeft(x11 + x7, 18);
            x1 ^= System.Numerics.BitOperations.RotateLeft(x0 + x3, 7);
            x2 ^= System.Numerics.BitOperations.RotateLeft(x1 + x0, 9);
            x3 ^= System.Numerics.BitOperations.RotateLeft(x2 + x1, 13);
            x0 ^= System.Numerics.BitOperations.RotateLeft(x3 + x2, 18);
            x6 ^= System.Numerics.BitOperations.RotateLeft(x5 + x4, 7);
            x7 ^= System.Numerics.BitOperations.RotateLeft(x6 + x5, 9);
            x4 ^= System.Numerics.BitOperations.RotateLeft(x7 + x6, 13);
            x5 ^= System.Numerics.BitOperations.RotateLeft(x4 + x7, 18);
            x11 ^= System.Numerics.BitOperations.RotateLeft(x10 + x9, 7);
            x8 ^= System.Numerics.BitOperations.RotateLeft(x11 + x10, 9);
            x9 ^= System.Numerics.BitOperations.RotateLeft(x8 + x11, 13);
            x10 ^= System.Numerics.BitOperations.RotateLeft(x9 + x8, 18);
            x12 ^= System.Numerics.BitOperations.RotateLeft(x15 + x14, 7);
            x13 ^= System.Numerics.BitOperations.RotateLeft(x12 + x15, 9);
            x14 ^= System.Numerics.BitOperations.RotateLeft(x13 + x12, 13);
            x15 ^= System.Numerics.BitOperations.RotateLeft(x14 + x13, 18);
        }
        // Feedforward: each input word is added back to its mixed value.
        b[0] += x0; b[1] += x1; b[2] += x2; b[3] += x3;
        b[4] += x4; b[5] += x5; b[6] += x6; b[7] += x7;
        b[8] += x8; b[9] += x9; b[10] += x10; b[11] += x11;
        b[12] += x12; b[13] += x13; b[14] += x14; b[15] += x15;
    }
}
