/*
 * Dialog view model that exposes the caller's slot collection as its own, so later changes to it
 * reach the view. Close only dismisses the dialog.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

public sealed partial class ComandeiraItemsViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    private readonly AppServices s;

    public ComandeiraItemsViewModel(AppServices s, ObservableCollection<ComandeiraSlot> slots)
    {
        this.s = s;
        Slots = slots;
    }

    public ObservableCollection<ComandeiraSlot> Slots { get; }

    [RelayCommand]
    private void Close() => s.CloseDialog();
}
