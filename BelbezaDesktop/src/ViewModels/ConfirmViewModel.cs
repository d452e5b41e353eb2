/*
 * Shows a confirmation prompt with fixed title, message and action text, and runs the supplied
 * callback when the user confirms. Busy blocks a second confirm and blocks Cancel while the
 * callback is running. The dialog is closed once the callback finishes.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

public sealed partial class ConfirmViewModel : ObservableObject
{
    AppServices s;
    Func<Task> onConfirm;

    public ConfirmViewModel(AppServices s, string title, string message, string action, bool danger, Func<Task> onConfirm)
    {
        this.s = s;
        this.onConfirm = onConfirm;
        Title = title;
        Message = message;
        Action = action;
        Danger = danger;
    }

    public string Title { get; }
    public string Message { get; }
    public string Action { get; }
    public bool Danger { get; }

    [ObservableProperty] public partial bool Busy { get; private set; }

    [RelayCommand]
    async Task ConfirmAsync()
    {
        // Without this check, a second click during a slow callback would run it twice.
        if (Busy) return;
        Busy = true;
        try { await onConfirm(); }
        finally
        {
            Busy = false;
            // This sits in finally, so it runs even if the callback throws. If the callback
            // replaced this prompt with another dialog, that dialog is not closed.
            if (ReferenceEquals(s.Dialog, this)) s.CloseDialog();
        }
    }

    [RelayCommand]
    void Cancel() { if (!Busy) s.CloseDialog(); }
}
