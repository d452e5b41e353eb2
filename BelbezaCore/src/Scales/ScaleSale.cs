using Belbeza.Core.Sales;

namespace Belbeza.Core.Scales;

/// <summary>Pure arithmetic of a floor-sale weighing: what the weight and tare are worth, and
/// what quantity a sale registers. Bridges carry the result; none of it touches hardware.</summary>
public static class ScaleSale
{
    /// <summary>Gross minus tare, never below zero — a tare the operator left in, or a weight
    /// under the packaging, weighs nothing rather than a debt.</summary>
    public static int NetGrams(int grossGrams, int tareGrams) =>
        Math.Max(0, grossGrams - tareGrams);

    /// <summary>The quantity a sale registers from a printed label: the grams it carries, or —
    /// for a label that prints money instead of grams — the grams that money buys
    /// at <paramref name="priceCents"/>. Null when the label carries neither usable part.</summary>
    public static long? QuantityFromLabel(ScaleLabelValue label, long? priceCents)
    {
        // Label grams take priority; zero or negative grams give null without falling back to the
        // money.
        if (label.Grams is { } grams) return grams > 0 ? grams : null;
        if (priceCents is not > 0 || label.Cents is not > 0) return null;
        // For example, 500 cents at 2000 cents/kg is 250 g; midpoints round away from zero.
        return (long)Math.Round((decimal)label.Cents * 1000m / priceCents.Value, MidpointRounding.AwayFromZero);
    }

    /// <summary>Money for a gross weight at the product's per-kilo price. Rounding lives in
    /// <see cref="Sales.Money.LineGrossCents"/>, the one place the app rounds a line.</summary>
    public static long CentsForGrams(long grams, long priceCentsPerKg) =>
        grams > 0 && priceCentsPerKg > 0 ? Sales.Money.LineGrossCents(grams, priceCentsPerKg) : 0;

    /// <summary>The weight an amount entered on the pad is worth at the product's per-kilo
    /// price — the door into pricing the cart when the scale is down.</summary>
    public static long GramsForCents(long cents, long priceCentsPerKg) =>
        cents > 0 && priceCentsPerKg > 0
            ? (long)Math.Round((decimal)cents * 1000m / priceCentsPerKg, MidpointRounding.AwayFromZero)
            : 0;

    /// <summary>Catalog keys a label's product code can match, most specific first: the code as
    /// printed, then with its leading zeros dropped — stores type either form, and an exact
    /// match beats a stripped one.</summary>
    public static IEnumerable<string> ProductCodes(string labelCode)
    {
        yield return labelCode;
        var bare = labelCode.TrimStart('0');
        // An all-zero code yields only itself, because stripping it leaves an empty string.
        if (bare.Length > 0 && bare != labelCode) yield return bare;
    }
}
