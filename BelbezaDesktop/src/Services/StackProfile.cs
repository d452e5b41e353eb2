/*
 * Reads a JSON layout manifest for the stack view from an application resource and exposes its
 * measurements as a read-only profile, with a hard-coded default on every property. Load opens the
 * packed resource and hands the stream to Parse. A missing resource, a manifest for another view,
 * or a failure of one of the caught kinds ends in a default profile. Variant then picks the
 * geometry for a patty count.
 */
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Media;

namespace Belbeza.Desktop.Services;

/// <summary>
/// Carrega o manifesto de camadas — biblioteca legível e validada fora do binário. Troca a
/// linha do tempo sem tocar nos fontes, como <see cref="Theme"/> faz com o tema.
/// </summary>
public sealed class StackProfile
{
    /// <summary>As medidas da pilha, lidas do manifesto (carregado em idioma invariante:
    /// coordenada não é formatada com a cultura do PDV).</summary>
    public double Width { get; private init; } = 512;
    /// <summary>
    /// These initializers are the whole profile when Load returns new StackProfile(). Parse
    /// overwrites every one of them, so only Variants can still hold a built-in value after a
    /// successful parse.
    /// </summary>
    public double Height { get; private init; } = 640;
    public Point Anchor { get; private init; } = new(256, 606);
    public double PattyHeight { get; private init; } = 128;
    public double GarnishHeight { get; private init; } = 96;
    public double TopBunHeight { get; private init; } = 200;
    public double FrontHeight { get; private init; } = 300;
    public Rect Patty { get; private init; } = new(84, 36, 344, 52);
    public Color DividerColor { get; private init; } = Color.FromRgb(0x2A, 0x14, 0x0A);
    public double DividerWidth { get; private init; } = 2.5;
    public double DividerOpacity { get; private init; } = 0.35;
    public IReadOnlyDictionary<int, StackVariant> Variants { get; private init; } = Fallback;

    /// <summary>
    /// The lookup falls back twice: an unknown count uses this profile's entry 1, and if that is
    /// absent, the built-in one. With Fallback loaded, Variant(4) finds no key 4 and returns the
    /// entry for 1.
    /// </summary>
    public StackVariant Variant(int patties) =>
        Variants.TryGetValue(patties, out var v) ? v
        : Variants.TryGetValue(1, out var one) ? one
        : Fallback[1];

    // Sem o manifesto (ou malformado), este retrato vale: nunca depende dele.
    private static readonly Dictionary<int, StackVariant> Fallback = new()
    {
        [1] = new(new[] { 422d }, 388, 238, 280, 128, 170),
        [2] = new(new[] { 422d, 366d }, 332, 182, 224, 72, 114),
        [3] = new(new[] { 422d, 366d, 310d }, 276, 126, 168, 16, 58),
    };

    public static StackProfile Load(string resource)
    {
        try
        {
            // A null stream means there is nothing to read and leads to the default profile below.
            // The using disposes the stream on every path out of Parse.
            if (Application.GetResourceStream(new Uri($"pack://application:,,,/BELBEZA;component/Assets/{resource}", UriKind.Absolute))?.Stream is { } s)
                using (s)
                    return Parse(s) ?? new StackProfile();
        }
        catch (Exception e) when (e is IOException or InvalidOperationException or JsonException or KeyNotFoundException or FormatException) { }
        // Reached when the resource is absent or a listed exception was thrown, such as a missing
        // property or a non-numeric value, so a partly malformed manifest is discarded whole.
        return new StackProfile();
    }

    public static StackProfile? Parse(Stream manifest)
    {
        using var doc = JsonDocument.Parse(manifest);
        var root = doc.RootElement;
        // A manifest for another view yields null instead of an exception, and Load turns that
        // into defaults.
        if (!root.TryGetProperty("view", out var view) || view.GetString() != "stack")
            return null;
        var layout = root.GetProperty("layout");
        var canvas = layout.GetProperty("canvas");
        var anchor = layout.GetProperty("anchor");
        var strips = layout.GetProperty("strips");
        var patty = layout.GetProperty("patty");
        var divider = layout.GetProperty("divider");
        var variants = new Dictionary<int, StackVariant>();
        // NumberStyles.None accepts only bare digits, so keys like "-1" or " 2" are skipped
        // instead of failing the parse. A repeated key overwrites the earlier entry.
        foreach (var p in layout.GetProperty("stackVariants").EnumerateObject())
            if (int.TryParse(p.Name, NumberStyles.None, CultureInfo.InvariantCulture, out var stack))
            {
                var v = p.Value;
                // Slot y values are read in array order.
                variants[stack] = new StackVariant(
                    v.GetProperty("slots").EnumerateArray().Select(s => s.GetProperty("y").GetDouble()).ToList(),
                    v.GetProperty("garnishY").GetDouble(),
                    v.GetProperty("bunTopY").GetDouble(),
                    v.GetProperty("bunTopYNoGarnish").GetDouble(),
                    v.GetProperty("frontY").GetDouble(),
                    v.GetProperty("frontYNoGarnish").GetDouble());
            }
        var x0 = patty.GetProperty("x0").GetDouble();
        var top = patty.GetProperty("top").GetDouble();
        // Strip heights come from index 1 of each strip array, and Patty turns edges into a size:
        // x0 84, x1 428, top 36, bottom 88 give Rect(84, 36, 344, 52).
        return new StackProfile
        {
            Width = canvas[0].GetDouble(),
            Height = canvas[1].GetDouble(),
            Anchor = new Point(anchor[0].GetDouble(), anchor[1].GetDouble()),
            PattyHeight = strips.GetProperty("patty")[1].GetDouble(),
            GarnishHeight = strips.GetProperty("garnish")[1].GetDouble(),
            TopBunHeight = strips.GetProperty("topBun")[1].GetDouble(),
            FrontHeight = strips.GetProperty("front")[1].GetDouble(),
            Patty = new Rect(x0, top, patty.GetProperty("x1").GetDouble() - x0,
                patty.GetProperty("bottom").GetDouble() - top),
            DividerColor = (Color)ColorConverter.ConvertFromString(divider.GetProperty("color").GetString() ?? "#2A140A"),
            DividerWidth = divider.GetProperty("width").GetDouble(),
            DividerOpacity = divider.GetProperty("opacity").GetDouble(),
            Variants = variants.Count > 0 ? variants : Fallback,
        };
    }
}
