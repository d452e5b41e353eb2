using CommunityToolkit.Mvvm.ComponentModel;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// A box in the cash history. The total received can arrive after the row is shown (it comes
/// from the box's detail), so it notifies.
/// </summary>
public sealed partial class CashHistoryRow(CashSessionRow row) : ObservableObject
{
    public CashSessionRow Row { get; } = row;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(TotalText))]
    public partial long? TotalCents { get; set; }

    public string Title => Money.CashNumber(Row.Number);

    public string Subtitle =>
        $"{Row.OpenedByName} · {SaleListRow.At(Row.OpenedAt, "dd/MM HH:mm")}" +
        (Row.ClosedAt == null ? " · aberto" : $" → {SaleListRow.At(Row.ClosedAt, "dd/MM HH:mm")}");

    public string TotalText => CashScreen.TotalText(TotalCents);
}
