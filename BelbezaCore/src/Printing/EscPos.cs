using System.Text;

namespace Belbeza.Core.Printing;

/// <summary>Constructor de bytes ESC/POS (codificación CP850).</summary>
public sealed class EscPos
{
    public const int RasterBand = 128;

    static EscPos()
    {
        // Registering the code-pages provider must come before GetEncoding(850). Without it, .NET
        // only ships a few built-in encodings and code page 850 would throw.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        // CP850 codifica «ñ»/«Ñ» y las vocales acentuadas; lo que no tenga se sustituye por «?».
        Cp850 = Encoding.GetEncoding(850, new EncoderReplacementFallback("?"), DecoderFallback.ReplacementFallback);
    }

    private static readonly Encoding Cp850;

    private readonly List<byte> _bytes = [];
    private readonly PrinterModel _model;

    public EscPos(PrinterModel model, int paperMm, int? printColumns = null, int margin = 0)
    {
        ArgumentNullException.ThrowIfNull(model);
        _model = model;
        PrinterColumns = printColumns ?? model.Columns(paperMm);
        // A negative margin counts as zero, and at least one column always remains.
        Columns = Math.Max(1, PrinterColumns - Math.Max(0, margin));
        // ESC @ resets the printer first. It also restores the default character table, so the
        // CP850 selection must come after it.
        Raw(0x1B, 0x40);
        if (model.ResetChineseMode) Raw(0x1C, 0x2E); // desactiva modo chino
        Raw(0x1B, 0x74, 2); // tabla CP850
    }

    /// <summary>Cols útiles para el texto ya margined. Filas divider/row usan esto.</summary>
    public int Columns { get; }

    /// <summary>Cols de la impresora sin margen.</summary>
    public int PrinterColumns { get; }

    /// <summary>Perfil de impresora al que se dirigen estos bytes.</summary>
    public PrinterModel Model => _model;

    public byte[] ToArray() => [.. _bytes];

    public EscPos Raw(params byte[] b) { _bytes.AddRange(b); return this; }

    /// <summary>Alineación: 0 izquierda, 1 centro, 2 derecha.</summary>
    public EscPos Align(int a) => Raw(0x1B, 0x61, (byte)a);

    public EscPos Bold(bool on) => Raw(0x1B, 0x45, (byte)(on ? 1 : 0));

    /// <summary>Texto grande (altura y anchura doble).</summary>
    public EscPos Size(bool big) => Raw(0x1D, 0x21, (byte)(big ? 0x11 : 0));

    /// <summary>
    /// Characters are normalised before encoding, and any that CP850 still lacks become "?".
    /// </summary>
    public EscPos Text(string s) { _bytes.AddRange(Cp850.GetBytes(Clean(s))); return this; }

    public EscPos Line(string s = "") => Text(s).Raw(0x0A);

    /// <summary>Línea centrada (envuelve en palabras si no cabe en COLUMNS).</summary>
    public EscPos Center(string s, bool bold = false, bool big = false)
    {
        Align(1).Bold(bold).Size(big);
        // Double width halves the characters per line, so the text is wrapped to Columns / 2.
        foreach (var l in Wrap(s, big ? Columns / 2 : Columns)) Line(l);
        // Styles are reset so that later text prints in normal, left-aligned form.
        return Size(false).Bold(false).Align(0);
    }

    /// <summary>Fila con texto a la izquierda y otro a la derecha; envuelve el izquierdo si los dos no caben en COLUMNS.</summary>
    public EscPos Row(string left, string right, bool bold = false)
    {
        Bold(bold);
        if (left.Length + 1 + right.Length > Columns)
        {
            foreach (var w in Wrap(left, Columns)) Line(w);
            // An overlong right text keeps only its first Columns characters.
            if (right.Length > Columns) right = right[..Columns];
            return Line(new string(' ', Columns - right.Length) + right).Bold(false);
        }
        // This branch only runs when left + 1 + right fits, so the padding is always at least one
        // space.
        return Line(left + new string(' ', Columns - left.Length - right.Length) + right).Bold(false);
    }

    /// <summary>
    /// Fila de totales en texto grande (doble anchura → Columns/2 por fila): izquierda negrita
    /// pegada a la izquierda y derecha a la derecha, igual que <see cref="Row"/> pero doble.
    /// Si no caben en Columns/2 cae a la fila normal.
    /// </summary>
    public EscPos BigRow(string left, string right)
    {
        int cols = Columns / 2;
        // A totals row that does not fit at double width falls back to a bold normal row.
        if (left.Length + 1 + right.Length > cols) return Row(left, right, bold: true);
        Size(true).Bold(true);
        Line(left + new string(' ', cols - left.Length - right.Length) + right);
        return Size(false).Bold(false);
    }

    /// <summary>
    /// Línea centrada que, si cabe en Columns, va en una sola línea con la fuente normal.
    /// Si no cabe, pasa a la fuente pequeña (más columnas por línea) y envuelve.
    /// </summary>
    public EscPos CenterUnbroken(string s)
    {
        if (s.Length <= Columns) return Center(s);
        Align(1).Raw(0x1B, 0x4D, 1); // fuente pequeña
        // The small font fits about a third more characters per line. For example, 48 columns
        // become 64.
        foreach (var l in Wrap(s, Columns * 4 / 3)) Line(l);
        return Raw(0x1B, 0x4D, 0).Align(0);
    }

    public EscPos Divider(char c = '-') => Line(new string(c, Columns));

    /// <summary>Avanza y corta según el modelo; sin cortador solo avanza.</summary>
    public EscPos Cut()
    {
        // Modelos que avanzan primero y luego cortan con GS V 1.
        if (_model.FeedThenCut) return Raw(0x1B, 0x64, 5).Raw(0x1D, 0x56, 0x01);
        if (!_model.HasCutter) return Raw(0x1B, 0x64, 5); // solo avanzar
        // GS V 66 with n = 0 feeds to the cutting position and makes a partial cut.
        return Raw(0x1D, 0x56, 0x42, 0x00); // feed + corte parcial
    }

    /// <summary>QR centrado (GS ( k, modelo 2).</summary>
    public EscPos QrCode(string data, byte moduleDots = 5)
    {
        var d = Encoding.ASCII.GetBytes(data);
        int n = d.Length + 3;
        Align(1);
        Raw(0x1D, 0x28, 0x6B, 4, 0, 0x31, 0x41, 50, 0);          // modelo 2
        Raw(0x1D, 0x28, 0x6B, 3, 0, 0x31, 0x43, moduleDots);     // tamaño de módulo
        Raw(0x1D, 0x28, 0x6B, 3, 0, 0x31, 0x45, 49);             // corrección M
        // The store-data length is little-endian (pL, pH) and counts the payload plus three header
        // bytes (cn, fn, m). For example, 20 data bytes give n = 23, sent as 23, 0.
        Raw(0x1D, 0x28, 0x6B, (byte)(n & 0xFF), (byte)(n >> 8), 0x31, 0x50, 0x30);
        Raw(d);
        Raw(0x1D, 0x28, 0x6B, 3, 0, 0x31, 0x51, 0x30);           // imprimir
        return Raw(0x0A).Align(0);
    }

    /// <summary>Imprime un bitmap monocromo como raster (GS v 0) en bandas, alineado a la izquierda.</summary>
    public EscPos Raster(MonoBitmap image, int band = RasterBand)
    {
        ArgumentNullException.ThrowIfNull(image);
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(band);
        int rb = image.RowBytes;
        Align(0); // izquierda
        for (int y = 0; y < image.Height; y += band)
        {
            int h = Math.Min(band, image.Height - y);
            // xL/xH is the width in bytes per row and yL/yH the band height in dots. For example,
            // 300 rows with band 128 give three commands of height 128, 128 and 44.
            Raw(0x1D, 0x76, 0x30, 0, (byte)(rb & 0xFF), (byte)(rb >> 8), (byte)(h & 0xFF), (byte)(h >> 8));
            // This takes h whole rows of RowBytes each, starting at row y, so Packed must hold
            // rows back to back with no padding between them.
            _bytes.AddRange(new ArraySegment<byte>(image.Packed, y * rb, h * rb));
        }
        return this;
    }

    /// <summary>Pulso al cajón de efectivo (RJ-12). No imprime nada.</summary>
    public EscPos OpenDrawer() => Raw(0x1B, 0x70, 0x00, 25, 250);

    /// <summary>Envuelve por palabras a <paramref name="width"/> columnas.</summary>
    public static IEnumerable<string> Wrap(string text, int width)
    {
        width = Math.Max(1, width);
        // una palabra más larga que el ancho se parte a secas, sin quedarse atrás
        var parts = Clean(text).Split(' ', StringSplitOptions.RemoveEmptyEntries).SelectMany(IEnumerable<string> (word) => word.Length > width
            ? Enumerable.Range(0, (word.Length + width - 1) / width).Select(i => word.Substring(i * width, Math.Min(width, word.Length - i * width)))
            : new[] { word });
        var line = new StringBuilder();
        foreach (var w in parts)
        {
            // Words were already split to at most width characters, so a new line is only started
            // when appending the word would overflow. Empty or all-space text yields no lines.
            if (line.Length > 0 && line.Length + 1 + w.Length > width) { yield return line.ToString(); line.Clear(); }
            if (line.Length > 0) line.Append(' ');
            line.Append(w);
        }
        if (line.Length > 0) yield return line.ToString();
    }

    private static string Clean(string s)
        => s.Replace(' ', ' ').Replace('·', '-').Replace('—', '-').Replace('–', '-').Replace('→', '>').Replace('“', '"').Replace('”', '"');
}
