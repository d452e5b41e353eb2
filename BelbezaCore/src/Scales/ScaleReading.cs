namespace Belbeza.Core.Scales;

/// <summary>Uma leitura vinda da balança.</summary>
/// <param name="Grams">Peso em gramas (<c>null</c> se a leitura não traz peso).</param>
public sealed record ScaleReading(ScaleState State, int? Grams, byte[] Raw)
{
    /// <summary>Uma leitura com o estado, os bytes crus e, se houver, o peso.</summary>
    public static ScaleReading Of(ScaleState state, byte[] raw, int? grams = null) =>
        new(state, grams, raw);

    /// <summary>A leitura está parada (com massa ou a zero).</summary>
    public bool HasWeight => State is ScaleState.Weight or ScaleState.Zero;
}

/// <summary>Janela do peso num quadro de tamanho fixo.</summary>
/// <param name="Start">Índice do primeiro dígito.</param>
/// <param name="Length">Quantos dígitos.</param>
/// <param name="Terminator">O que segue a janela — espaço ou ETX.</param>
public sealed record ScalePosition(int Start, int Length, byte Terminator = 0x03);

/// <summary>Bytes de controle de um quadro de balança.</summary>
public static class ScaleBytes
{
    /// <summary>
    /// Standard ASCII control codes; the frame parsers and Readable depend on these exact values.
    /// </summary>
    public const byte Stx = 0x02;
    public const byte Etx = 0x03;
    public const byte Eot = 0x04;
    public const byte Enq = 0x05;
    public const byte Soh = 0x01;
    public const byte Cr = 0x0D;

    /// <summary>Legível para logs: controles viram <c>[STX]</c>, <c>[LF]</c>..., só imprimíveis.</summary>
    public static string Readable(ReadOnlySpan<byte> data)
    {
        // Capacity of twice the input is only a starting guess; bracketed names grow the builder
        // past it when needed.
        var sb = new System.Text.StringBuilder(data.Length * 2);
        foreach (byte b in data)
        {
            // Printable ASCII from space to tilde is kept as is; DEL and bytes from 0x80 up show
            // as two hex digits, so the output is always pure ASCII.
            sb.Append(b switch
            {
                Soh => "[SOH]",
                Stx => "[STX]",
                Etx => "[ETX]",
                Eot => "[EOT]",
                Enq => "[ENQ]",
                0x06 => "[ACK]",
                0x0A => "[LF]",
                Cr => "[CR]",
                0x15 => "[NAK]",
                >= 0x20 and < 0x7F => ((char)b).ToString(),
                _ => $"[{b:X2}]",
            });
        }
        return sb.ToString();
    }

    /// <summary>Em hexadecimal para decodificar quadros desconhecidos.</summary>
    public static string Hex(ReadOnlySpan<byte> data) => Convert.ToHexString(data);
}
