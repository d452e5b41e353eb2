/*
 * Collects a comandeira number from 1 to 9999, trimming the input to at most four digits as it is
 * typed. Confirm closes the dialog and then passes the number on. Cancel closes it and then runs
 * the optional callback.
 */
using System;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

public sealed partial class ComandeiraNumberViewModel : ObservableObject
{
    private readonly AppServices s;
    private readonly Action<int> confirmed;
    private readonly Action? canceled;

    public ComandeiraNumberViewModel(AppServices s, string description, Action<int> confirmed, Action? canceled = null, string? error = null)
    {
        this.s = s;
        this.confirmed = confirmed;
        this.canceled = canceled;
        Description = description;
        number = "";
        Error = error;
    }

    public string Description { get; }

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private string number;

    partial void OnNumberChanged(string value)
    {
        var digits = Docs.OnlyDigits(value);
        if (digits.Length > 4) digits = digits[..4];
        // Reassigning runs this handler again with text that is already trimmed, which then
        // matches and stops.
        if (digits != value) Number = digits;
    }

    public string? Error { get; }

    /// <summary>
    /// NumberStyles.None rejects signs and spaces. "0000" parses to 0 and is refused, so
    /// ConfirmCommand stays disabled.
    /// </summary>
    private int? Parsed => int.TryParse(Number, NumberStyles.None, CultureInfo.InvariantCulture, out var n) && n is >= 1 and <= 9999 ? n : null;

    private bool CanConfirm => Parsed is not null;

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private void Confirm()
    {
        if (Parsed is not { } value) return;
        s.CloseDialog();
        confirmed(value);
    }

    [RelayCommand]
    private void Cancel()
    {
        s.CloseDialog();
        canceled?.Invoke();
    }
}
