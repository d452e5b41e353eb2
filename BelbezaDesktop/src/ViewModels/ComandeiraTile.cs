/*
 * Read-only display data for product tiles and numbered slots. A product with no price shows the
 * text for zero cents.
 */
using Belbeza.Core.Data;
using Belbeza.Core.Sales;

namespace Belbeza.Desktop.ViewModels;

public sealed class ComandeiraTile(LocalProduct product, TilePaint paint)
{
    public LocalProduct Product { get; } = product;
    public string Description => Product.Description;
    public string PriceText { get; } = Comandeira.PricePerKgText(product.PriceCents ?? 0);
    public TilePaint Paint { get; } = paint;
}

public sealed record ComandeiraSlot(int Position, string Label)
{
    /// <summary>
    /// Pads to two digits, so position 7 reads "07".
    /// </summary>
    public string Number => Position.ToString("00", System.Globalization.CultureInfo.InvariantCulture);
    public bool Empty => Label == "—";
}
