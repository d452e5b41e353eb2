/*
 * Read-only screen for the customer's receipt: it exposes the point-of-sale view model for
 * display, and its command closes the dialog.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>O cupom do cliente, somente leitura.</summary>
public sealed partial class ReceiptZoomViewModel(AppServices s, PosViewModel pos) : ObservableObject
{
    public PosViewModel Pos { get; } = pos;

    [RelayCommand]
    private void Close() => s.CloseDialog();
}
