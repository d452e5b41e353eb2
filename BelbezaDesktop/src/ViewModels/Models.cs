/*
 * Records that turn core sale data into display strings for the desktop view models. CartRow
 * formats one cart line's quantity, price, discount and promotion, and Finished summarizes a
 * completed sale, choosing its texts from the outcome.
 */
using Belbeza.Core.Sales;
using Belbeza.Core.Scales;

namespace Belbeza.Desktop.ViewModels;

/// <summary>One cart line for display, with its monetary strings preformatted; the row key
/// identifies the line.</summary>
public sealed record CartRow(CartLine Line)
{
    public long Key => Line.Key;
    public string Description => Line.Description;

    /// <summary>
    /// Weighed lines pass the thousandths quantity, cast to int, to ScaleFormat.Kg and add a per-kg
    /// suffix. Other lines use Money.FormatQuantity. The discount suffix is added only when
    /// DiscountCents is above zero.
    /// </summary>
    public string Detail => (Line.Weighed
        ? ScaleFormat.Kg((int)Line.QuantityMilli) + " × " + Money.Brl(Line.UnitPriceCents) + "/kg"
        : Money.FormatQuantity(Line.QuantityMilli) + " × " + Money.Brl(Line.UnitPriceCents))
            + (Line.DiscountCents > 0 ? " · desc. " + Money.Brl(Line.DiscountCents) : "");

    public string Total => Money.Brl(Line.TotalCents);
    /// <summary>
    /// Promo and WasTotal are null when the line has no promotion.
    /// </summary>
    public string? Promo => Line.HasPromo ? Line.PromotionName + " · −" + Money.Brl(Line.PromoDiscountCents) : null;
    public string? WasTotal => Line.HasPromo ? Money.Brl(Line.GrossCents) : null;
}

/// <summary>The customer linked to the sale, as an id/name pair.</summary>
public sealed record PickedCustomer(string Id, string Name);

/// <summary>A finished sale: it either went through online or was queued offline.</summary>
public sealed record Finished(Belbeza.Core.Services.SaleOutcome Outcome,
    IReadOnlyList<CartLine> Lines, CartTotals Totals, PaymentCheck Check, PickedCustomer? Customer)
{
    public bool Queued => Outcome is Belbeza.Core.Services.SaleOutcome.Queued;

    /// <summary>
    /// Any outcome that is neither Done nor a Queued with AtHub set falls to the offline title.
    /// </summary>
    public string Title => Outcome switch
    {
        Belbeza.Core.Services.SaleOutcome.Done d => "Venda " + Money.SaleNumber(d.Sale.Number) + " registrada",
        Belbeza.Core.Services.SaleOutcome.Queued q when q.AtHub => "Venda registrada no computador da loja",
        _ => "Venda guardada sem internet"
    };

    public string QueuedText => Outcome is Belbeza.Core.Services.SaleOutcome.Queued { AtHub: true }
        ? "Sem internet agora: a venda entrou no caixa da loja pelo computador da loja e será enviada sozinha quando a conexão voltar."
        : "Sem internet agora: a venda ficou guardada neste computador (cifrada) e será enviada sozinha quando a conexão voltar.";

    public string Total => Money.Brl(Totals.TotalCents);
    /// <summary>
    /// A change of zero or less gives null.
    /// </summary>
    public string? Change => Check.Change is > 0 and var c ? Money.Brl(c) : null;
}
