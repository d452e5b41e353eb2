using System.Globalization;
using System.Text.RegularExpressions;

namespace Belbeza.Core.Sales;

/// <summary>
///Pure rules for açaí cups sold as one product in two sizes.
///
///The two sizes share NCM, tax and stock: they are the same cup seen from two ends. Pricing
///them as two unrelated products was what forced a cashier to learn an SKU by heart, and what
///made Consumir Aqui cost almost as much as para viagem while selling a third less.
///
///The scale is reconstructed from the names rather than configured, so changing the mapping is
///a code change instead of a data migration. Twelve records per kiosk would otherwise carry a
///number every one of them had to be touched to keep meaning what it did.
///
///No I/O and no framework references: the cashier and the tests share this, and the bug it fixes
///showed why that matters — the rule was once private to the renderer, which meant a caller that
///did not share the rule could only guess its answer.
/// </summary>
public static partial class AcaiCup
{
    /// <summary>Smaller bound. 300 ml 70% · 500 ml 82% · 700 ml 92% · 1 L 100%.</summary>
    public const double Min = 0.60;

    /// <summary>Larger bound, and the size of a cup whose name carries no volume and no position.</summary>
    public const double Max = 1.00;

    /// <summary>
    /// The unit must be followed by a word boundary, so "500mlx" does not match; "1,5 L" and "1.5
    /// litros" both read as 1.5.
    /// </summary>
    [GeneratedRegex(@"(\d+(?:[.,]\d+)?)\s*(ml|l|lt|litros?)\b", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex MlPattern();

    /// <summary>Volume in millilitres, 1 L counting as 1000, or null when a size has no volume.</summary>
    public static double? SizeMl(string name)
    {
        var m = MlPattern().Match(name ?? "");
        if (!m.Success)
        {
            return null;
        }
        var v = double.Parse(m.Groups[1].Value.Replace(',', '.'), CultureInfo.InvariantCulture);
        // Every unit other than ml is litres: "1,5 l" gives 1500.
        return m.Groups[2].Value.Equals("ml", StringComparison.OrdinalIgnoreCase) ? v : v * 1000;
    }

    // 300 ml is not itself a product — we do not sell 350 — but 350 falls between 300 and 500,
    // and where an odd size lands is a choice rather than a default.
    private static readonly (double Ml, double Scale)[] ByMl =
    [
        (300, 0.70),
        (500, 0.82),
        (700, 0.92),
        (1000, 1.00),
    ];

    /// <summary>
    ///How large an açaí cup is drawn, between <see cref="Min"/> and <see cref="Max"/>.
    ///
    ///Volume decides when it is known, and an even spread from 70% to 100% over the variants
    ///stands in for a name that is not numeric — else two sizes of "PACOTE" would draw the same
    ///cup twice, which is how the kiosk came to print seven cups for six.
    ///
    ///Below the smallest labelled size a cup keeps shrinking with its volume, but never below
    ///<see cref="Min"/>.
    /// </summary>
    public static double Scale(string sizeName, int index = -1, int count = 0)
    {
        var ml = SizeMl(sizeName);
        if (ml is { } v)
        {
            // Sizes above 1000 ml never enter the loop's match and keep the largest scale.
            var r = ByMl[^1].Scale;
            if (v <= ByMl[0].Ml)
            {
                // Below 300 ml the cup shrinks 0.06% per millilitre, e.g. 200 ml gives 0.70 - 100
                // * 0.0006 = 0.64; the clamp stops it at Min, reached near 133 ml.
                r = ByMl[0].Scale - (ByMl[0].Ml - v) * 0.0006;
            }
            else
            {
                for (var i = 1; i < ByMl.Length; i++)
                {
                    if (v <= ByMl[i].Ml)
                    {
                        // Linear between neighbours: 600 ml gives 0.82 + 0.10 * 100 / 200 = 0.87.
                        r = ByMl[i - 1].Scale + (ByMl[i].Scale - ByMl[i - 1].Scale) * (v - ByMl[i - 1].Ml) / (ByMl[i].Ml - ByMl[i - 1].Ml);
                        break;
                    }
                }
            }
            return Math.Clamp(r, Min, Max);
        }
        // The spread runs 0.70 to 1.00 whatever Min says; with three nameless sizes index 1 draws
        // at 0.85. A single variant or an unknown index draws at Max.
        return index >= 0 && count > 1 ? 0.70 + 0.30 * index / (count - 1) : Max;
    }
}
