using System.Text;

namespace Belbeza.Core.Printing;

/// One line of what the printer was told to print, without the commands around it.
public sealed record PreviewLine(string Text, bool Bold, bool Big, int Align);

/// Reads an ESC/POS byte stream back into the lines it would print — the text, and
/// the style each line takes from the commands the stream gave it.
///
/// A command it does not know is stepped over by its framing bytes.
public static class EscPosPreview
{
    private static readonly Encoding Cp850;

    static EscPosPreview()
    {
        // Code page 850 is only available once the code-pages provider is registered.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        // The static constructor runs once, so the provider is registered before the first decode.
        Cp850 = Encoding.GetEncoding(850);
    }

    /// Decodes the stream as code page 850, one line per line feed, with trailing
    /// empty lines dropped.
    public static IReadOnlyList<PreviewLine> Decode(byte[] data)
    {
        ArgumentNullException.ThrowIfNull(data);
        var lines = new List<PreviewLine>();
        var text = new List<byte>();
        bool bold = false, big = false, lineBold = false, lineBig = false;
        int align = 0, lineAlign = 0;

        void Flush()
        {
            // A line's style comes from what its text saw; a feed with no text takes the style
            // currently set.
            bool first = text.Count == 0;
            lines.Add(new PreviewLine(
                Cp850.GetString(text.ToArray()),
                first ? bold : lineBold,
                first ? big : lineBig,
                first ? align : lineAlign));
            text.Clear();
            // Per-line flags reset, but the set modes carry over to the next line, as on the
            // printer.
            lineBold = false;
            lineBig = false;
        }

        int i = 0;
        while (i < data.Length)
        {
            byte b = data[i];
            if (b == 0x0A)
            {
                Flush();
                i++;
                continue;
            }
            // A lone ESC as the last byte falls through and is kept as text.
            if (b == 0x1B && i + 1 < data.Length)
            {
                byte cmd = data[i + 1];
                switch (cmd)
                {
                    case (byte)'@':                 // initialise: everything off
                        bold = big = false;
                        align = 0;
                        i += 2;
                        continue;
                    case (byte)'a':                 // justification
                        // A missing argument at the end of the stream reads as 0.
                        align = Arg(data, i + 2);
                        // Set before a line's first character, it applies to that line.
                        if (text.Count == 0)
                            lineAlign = align;
                        i += 3;
                        continue;
                    case (byte)'E':                 // emphasised mode
                        bold = Arg(data, i + 2) != 0;
                        i += 3;
                        continue;
                    case (byte)'M':                 // character font
                    case (byte)'t':                 // code page
                        i += 3;
                        continue;
                    case (byte)'d':                 // feed n lines
                        i += 3;
                        continue;
                    case (byte)'p':                 // cash drawer kick
                        i += 5;
                        continue;
                }
                i += 2;                             // unknown command: ESC and its code
                continue;
            }
            if (b == 0x1C && i + 1 < data.Length)   // FS and its code
            {
                i += 2;
                continue;
            }
            if (b == 0x1D && i + 1 < data.Length)   // GS
            {
                switch (data[i + 1])
                {
                    case (byte)'!':                 // character size
                        big = Arg(data, i + 2) != 0;
                        i += 3;
                        continue;
                    case (byte)'B':                 // reverse
                        i += 3;
                        continue;
                    case (byte)'V':                 // cut
                        // The A and B forms carry an extra byte, so they take four bytes instead
                        // of three.
                        i += Arg(data, i + 2) is (byte)'A' or (byte)'B' ? 4 : 3;
                        continue;
                    case (byte)'(':                 // extended, length-prefixed
                        if (i + 4 < data.Length)
                        {
                            // pL and pH are a little-endian length of the bytes that follow.
                            i += 5 + data[i + 3] + (data[i + 4] << 8);
                            continue;
                        }
                        break;
                    case (byte)'v':                 // GS v 0 — a raster, say nothing
                        if (i + 7 < data.Length)
                        {
                            int bytesPerRow = data[i + 4] + (data[i + 5] << 8);
                            int rows = data[i + 6] + (data[i + 7] << 8);
                            // Raster data is skipped whole, bytesPerRow × rows bytes; e.g. 72
                            // bytes × 10 rows skips 720.
                            i += 8 + bytesPerRow * rows;
                            continue;
                        }
                        break;
                }
                i += 2;
                continue;
            }
            if (text.Count == 0)
                lineAlign = align;
            if (bold)
                lineBold = true;
            if (big)
                lineBig = true;
            text.Add(b);
            i++;
        }
        if (text.Count > 0)
            Flush();
        // Trailing feeds give empty lines, which are dropped; empty lines in between stay.
        while (lines.Count > 0 && lines[^1].Text.Length == 0)
            lines.RemoveAt(lines.Count - 1);
        return lines;
    }

    private static int Arg(byte[] data, int index) => index < data.Length ? data[index] : 0;
}
