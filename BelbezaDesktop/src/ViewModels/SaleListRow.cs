/*
 * Turns a sale from the server into the display strings of one row in the sales list, all worked
 * out once in the constructor, and does the same for a sale still waiting to be sent (QueuedRow).
 * Times are parsed with the invariant culture and shown in São Paulo time. Money is shown in
 * reais, and an empty or zero field shows a dash. FilterOption pairs the value sent in a query
 * with the text shown for it.
 */
using System;
using System.Globalization;
using System.Linq;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// One sale, shaped for the list of Vendas. The columns are what a manager reads first — which
/// waiter, the discount, the service fee, the total, how the shop was paid, and what the tax
/// office made of it. The device a sale came from is here too, in `Origin`.
/// </summary>
public sealed class SaleListRow
{
    public SaleListRow(SaleRow row)
    {
        Row = row;
        // If CreatedAt does not parse, at is null, so WeekDay, Date and Time all become empty
        // strings instead of throwing.
        DateTimeOffset? at = DateTimeOffset.TryParse(row.CreatedAt, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed)
            ? TimeZoneInfo.ConvertTime(parsed, Belbeza.Core.Sales.Payments.SaoPaulo)
            : null;

        // A provisional row has no server number yet, so it shows "a enviar" in place of a
        // formatted number.
        Number = row.Provisional ? "a enviar" : Money.SaleNumber(row.Number);
        OfflineTag = SaleList.OfflineTag(row);
        OfflineTip = SaleList.OfflineTip(row);
        var day = at?.ToString("ddd", Money.PtBr).TrimEnd('.') ?? "";
        // The pt-BR short day name can end in a period. It is trimmed and its first letter is
        // raised, so an abbreviation such as "seg." becomes "Seg".
        WeekDay = day.Length > 0 ? char.ToUpper(day[0], Money.PtBr) + day.Substring(1) : "";
        Date = at?.ToString("dd/MM/yy", CultureInfo.InvariantCulture) ?? "";
        Time = at?.ToString("HH:mm", CultureInfo.InvariantCulture) ?? "";
        Customer = row.CustomerName ?? "Consumidor final";
        Waiter = row.WaiterName ?? Dash;
        Seller = row.SellerName ?? Dash;
        // Table and Tab both read AccountNumber. Origin decides which column gets it, so a sale
        // shows a number in at most one of the two.
        Table = row.Origin == "table" && row.AccountNumber is { } t
            ? t.ToString(CultureInfo.InvariantCulture) : Dash;
        Tab = row.Origin == "tab" && row.AccountNumber is { } c
            ? c.ToString(CultureInfo.InvariantCulture) : Dash;
        Items = row.ItemsCount.ToString(CultureInfo.InvariantCulture);

        Subtotal = Money.Brl(row.SubtotalCents);
        // A non-zero discount gets a leading minus sign, for example "−" plus the formatted
        // amount.
        Discount = row.DiscountCents != 0 ? "−" + Money.Brl(row.DiscountCents) : Dash;
        Service = row.ServiceCents != 0 ? Money.Brl(row.ServiceCents) : Dash;
        Cover = row.CoverCents != 0 ? Money.Brl(row.CoverCents) : Dash;
        // Total shows Paid, not a sum of the subtotal, discount and fees worked out here.
        Total = Money.Brl(row.Paid);

        // A null Payments counts as an empty list, so the payment column shows the dash.
        var methods = row.Payments ?? Array.Empty<SaleListPayment>();
        PaymentText = methods.Count > 0 ? string.Join(" + ", methods.Select(p => p.Label)) : Dash;
        // The tooltip with amounts exists only when there are two or more methods. With one method
        // or none it is null.
        PaymentTip = methods.Count > 1
            ? string.Join(" + ", methods.Select(p => $"{p.Label} {Money.Brl(p.AmountCents)}"))
            : null;

        var fiscal = row.Nfce;
        Nfce = fiscal is null ? "" : "NFC-e " + SaleList.NfceLabel(fiscal.Status).ToLower(Money.PtBr);
        NfceTip = fiscal is null ? null : $"NFC-e nº {fiscal.Number}: {SaleList.NfceLabel(fiscal.Status).ToLower(Money.PtBr)}";
        // NfceTone keeps the raw status rather than the label, and is empty when the sale has no
        // NFC-e.
        NfceTone = row.Nfce?.Status ?? "";

        // The device name is added after " · " only when it is non-empty.
        Origin = SaleList.RowOrigin(row) + (row.DeviceName is { Length: > 0 } d ? " · " + d : "");
    }

    public SaleRow Row { get; }
    public string Id => Row.Id;
    public bool Canceled => Row.Canceled;
    public bool HasDiscount => Row.DiscountCents != 0;

    public string Number { get; }
    public string WeekDay { get; }
    public string Date { get; }
    public string Time { get; }
    public string Customer { get; }
    public bool NoCustomer => Row.CustomerName is null;
    public string Waiter { get; }
    public string Seller { get; }
    public string Table { get; }
    public string Tab { get; }
    public string Items { get; }
    public string Subtotal { get; }
    public string Discount { get; }
    public string Service { get; }
    public string Cover { get; }
    public string Total { get; }
    public string PaymentText { get; }
    public string? PaymentTip { get; }
    public string Nfce { get; }
    public string? NfceTip { get; }
    public string NfceTone { get; }
    public string Origin { get; }
    public string OfflineTag { get; }
    public string? OfflineTip { get; }

    private const string Dash = "—";

    /// <summary>
    /// Parses and converts a timestamp the same way the constructor does, with any format, and
    /// returns an empty string when the input does not parse.
    /// </summary>
    internal static string At(string iso, string format) =>
        DateTimeOffset.TryParse(iso, CultureInfo.InvariantCulture, DateTimeStyles.None, out var at)
            ? TimeZoneInfo.ConvertTime(at, Belbeza.Core.Sales.Payments.SaoPaulo).ToString(format, CultureInfo.InvariantCulture)
            : "";
}

/// <summary>
/// A sale that is here but has not reached the server.
/// </summary>
public sealed record QueuedRow(Belbeza.Core.Data.OutboxSale Sale)
{
    public string RequestId => Sale.RequestId;
    public string Summary => Sale.Summary;
    public string Total => Money.Brl(Sale.TotalCents);

    /// <summary>Why the server said no, when it has.</summary>
    public string Status => Sale.Error is { } e ? "Recusada: " + e : "Aguardando internet";
    /// <summary>
    /// True exactly when Status starts with "Recusada".
    /// </summary>
    public bool Failed => Sale.Error is not null;
}

/// <summary>A filter option: `Id` is what is asked for, `Label` is what is shown.</summary>
public sealed record FilterOption(string Id, string Label);
