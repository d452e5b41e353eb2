namespace Belbeza.Core.Sales;

using Belbeza.Core.Api;

/// <summary>Sale line as seen by the cart (quantity in thousandths, money in cents).</summary>
public sealed record CartLine(
    long Key, string ProductId, string Description, string Code,
    long QuantityMilli, long UnitPriceCents, long DiscountCents,
    string? PhotoId = null,
    long PromoDiscountCents = 0, string? PromotionId = null, string? PromotionName = null,
    bool Weighed = false, bool ScaleRead = false,
    PizzaLine? Pizza = null,
    string? Note = null)
{
    /// <summary>
    /// Quantity is in thousandths, so the gross value depends on how Money.LineGrossCents scales
    /// and rounds it.
    /// </summary>
    public long GrossCents       => Money.LineGrossCents(QuantityMilli, UnitPriceCents);
    /// <summary>
    /// Item discount shown and summed in the total: manual discount + automatic promotion,
    /// bounded by the line value — the promotion is always visible in the cart.
    /// </summary>
    public long TotalDiscountCents => Math.Min(PromoDiscountCents + DiscountCents, GrossCents);
    /// <summary>Line total; never negative.</summary>
    public long TotalCents       => GrossCents - TotalDiscountCents;
    /// <summary>
    /// A promotion discount without a PromotionId still reduces the total but is not flagged as a
    /// promo.
    /// </summary>
    public bool HasPromo         => PromoDiscountCents > 0 && PromotionId is not null;
    /// <summary>
    /// The quantity range is 0.001 to 99999 units. The discount check uses the unclamped sum, so a
    /// line whose discounts exceed the gross is invalid even though TotalDiscountCents clamps it.
    /// </summary>
    public bool Ok               => QuantityMilli >= 1 && QuantityMilli <= Money.SaleMaxQuantityMilli
                                    && DiscountCents >= 0
                                    && PromoDiscountCents + DiscountCents <= GrossCents;
}

public sealed record CartTotals(long SubtotalCents, long DiscountCents, long TotalCents, int Items, bool Ok,
                                long PromoCents = 0)
{
    /// <summary>Aggregates lines; <see cref="Ok"/> false if the cart is empty, holds more than 200 lines or any line is invalid.</summary>
    public static CartTotals Of(IReadOnlyList<CartLine> lines)
    {
        long sub = 0, dis = 0, promo = 0;
        // An empty cart or one with more than 200 lines is never Ok, whatever its lines hold.
        bool ok = lines.Count > 0 && lines.Count <= 200;
        foreach (var l in lines)
        {
            if (!l.Ok) ok = false;
            sub += l.GrossCents;
            dis += l.TotalDiscountCents;
            // The promo is clamped per line on its own, so promo can exceed the line's share of
            // dis when a manual discount also applies.
            promo += Math.Min(l.PromoDiscountCents, l.GrossCents);
        }
        // The total equals the sum of the TotalCents of the lines, because each line's discount is
        // clamped the same way.
        return new CartTotals(sub, dis, sub - dis, lines.Count, ok, promo);
    }
}
