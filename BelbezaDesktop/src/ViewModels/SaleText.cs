using Belbeza.Core.Api;
using Belbeza.Core.Printing;
using Belbeza.Core.Sales;
using Belbeza.Core.Scales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>The textual renderings of a sale: receipts and the list subtitles.</summary>
public static class SaleText
{
    /// <summary>
    /// The payment line: each method and the amount the cashier settled it for, joined by
    /// <c> · </c>. A cash payment with a received amount is shown as <i>received</i>, so a
    /// change-giving sale reads "Dinheiro R$ 100,00 (troco R$ 6,50)" rather than the R$ 93,50
    /// net. Any other payment shows its charged amount. Shared by the receipt and the sales
    /// list subtitle.
    /// </summary>
    public static string Payments(Sale sale) => string.Join(" · ",
        (sale.Payments ?? []).Select(p => p.Label + " " + Money.Brl(
            p.Method == "cash" && p.ReceivedCents is { } received ? received : p.AmountCents)
        + (p.ChangeCents > 0 ? " (troco " + Money.Brl(p.ChangeCents) + ")" : "")));

    /// <summary>
    /// The extra lines a sale's service fee and couvert add on top of its product total, and
    /// the amount paid with them. Empty when neither applies.
    /// </summary>
    public static string Extras(Sale sale)
    {
        // A missing service fee or couvert counts as zero, so a sale with neither, or with both
        // zero, yields an empty string.
        var service = sale.ServiceCents ?? 0;
        var cover = sale.CoverCents ?? 0;
        if (service + cover == 0)
        {
            return "";
        }

        // Only a positive fee or couvert gets its own line, but both still go into the paid
        // amount.
        List<string> lines = [];
        if (service > 0)
        {
            lines.Add("Taxa de serviço " + Money.Brl(service));
        }

        if (cover > 0)
        {
            lines.Add("Couvert " + Money.Brl(cover));
        }

        // Paid is the product total plus both extras, e.g. R$ 50,00 + R$ 5,00 service + R$ 10,00
        // couvert reads "Pago R$ 65,00".
        lines.Add("Pago " + Money.Brl(sale.TotalCents + service + cover));

        return string.Join(" · ", lines);
    }
}
