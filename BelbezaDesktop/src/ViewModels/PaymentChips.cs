/*
 * Builds the rows and chips of the payment window. ConfirmedPayRow formats one confirmed payment
 * line and removes it through the host's Pos by its key. ChipOption keeps no selection of its own:
 * it reads the shared current value and writes through a callback, so Refresh must be called for
 * the view to see changes.
 */
using System.Windows;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>Pagamento já confirmado, exibido na janela de Pagamento.</summary>
public sealed partial class ConfirmedPayRow : ObservableObject
{
    private readonly PaymentViewModel _host;
    public ConfirmedPayRow(PaymentViewModel host, int index, Belbeza.Core.Sales.PayLine line)
    {
        _host = host;
        Key = line.Key;
        Label = $"{index}. {line.Label}";
        Amount = Belbeza.Core.Sales.Money.Brl(line.AmountCents);
        // Change appears only when more was received than owed; for example, 5000 cents received
        // on 4250 owed shows change of 750 cents.
        Detail = line.ReceivedCents is { } r && r > line.AmountCents ? "Troco " + Belbeza.Core.Sales.Money.Brl(r - line.AmountCents) : null;
    }
    public long Key { get; }
    public string? Label { get; }
    public string? Amount { get; }
    public string? Detail { get; }

    [RelayCommand]
    private void Remove() => _host.Pos.RemovePayment(Key);
}

public sealed class ChipOption : ObservableObject
{
    private readonly Func<string> _current;
    private readonly Action<string> _select;
    private readonly Func<bool>? _enabled;

    public ChipOption(string id, string label, Func<string> current,
        Action<string> select, Func<bool>? enabled = null)
    {
        _current = current; _select = select; _enabled = enabled;
        Id = id; Label = label;
    }
    public string Id { get; }
    public string Label { get; }
    /// <summary>
    /// Without an enabled callback the chip is always enabled.
    /// </summary>
    public bool IsEnabled => _enabled?.Invoke() ?? true;
    public bool IsSelected
    {
        get => _current() == Id;
        // Unchecking does nothing, and re-selecting the current id skips the callback.
        set { if (value && _current() != Id) _select(Id); }
    }
    public void Refresh() { OnPropertyChanged(nameof(IsSelected)); OnPropertyChanged(nameof(IsEnabled)); }
}

public sealed record QuickValue(string Label, string Amount);
