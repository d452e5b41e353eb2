/*
 * Builds frozen WPF brushes for each category color in CategoryColors.All once, at type
 * initialization, pairing a light set with a dark set under the color's key. Of and For look the
 * pair up by that key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Belbeza.Core.Sales;

namespace Belbeza.Desktop.ViewModels;

public static class CategoryPaints
{
    /// <summary>
    /// Dark-theme hex triples by category key. Every key in CategoryColors.All must appear here, or
    /// building ByKey throws during type initialization.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, (string Fill, string Edge, string Accent)> DarkColors = new Dictionary<string, (string, string, string)>
    {
        ["rose"] = ("#3D2329", "#F4B8C3", "#B5617A"),
        ["peach"] = ("#3D2A1E", "#F6C29C", "#C27E4E"),
        ["butter"] = ("#3A321A", "#EFD98A", "#B39A3C"),
        ["lime"] = ("#2D3519", "#CFE59A", "#8DA846"),
        ["mint"] = ("#1A3628", "#9EE0BD", "#55A57F"),
        ["aqua"] = ("#173436", "#95DDE0", "#4F9EA1"),
        ["sky"] = ("#1B2E40", "#A8CDF1", "#5E91C2"),
        ["periwinkle"] = ("#232945", "#B8C0F6", "#7581C9"),
        ["lavender"] = ("#2C2442", "#CDB9F2", "#8E72C0"),
        ["lilac"] = ("#3A2238", "#EBB7E3", "#B06BA6"),
        ["sand"] = ("#332B20", "#E2CDA9", "#A68A62"),
        ["slate"] = ("#252D36", "#C3CFDB", "#7D8C9C")
    };

    private static readonly Brush White = Frozen("#FFFFFF");
    private static readonly Dictionary<string, TilePaint> ByKey =
        CategoryColors.All.ToDictionary(c => c.Key, c =>
        {
            var paper = Frozen(c.Bg);
            var ink = Frozen(c.Ink);
            var edge = Frozen(c.Ring);
            var dark = DarkColors[c.Key];
            var darkPaper = Frozen(dark.Fill);
            // The light set repeats paper in its fourth slot and ends with white. The dark set
            // puts the dark fill in both of those slots.
            return new TilePaint(
                new TileColors(paper, ink, edge, paper, White),
                new TileColors(darkPaper, Frozen(dark.Edge), Frozen(dark.Accent), darkPaper, darkPaper));
        });

    public static TilePaint Of(CategoryColor color) => ByKey[color.Key];

    public static TilePaint For(string id, string color) => Of(CategoryColors.For(id, color));

    private static SolidColorBrush Frozen(string hex)
    {
        // Freezing makes the brush immutable, so one shared instance can back every tile and be
        // used from any thread.
        var b = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
        b.Freeze();
        return b;
    }
}
