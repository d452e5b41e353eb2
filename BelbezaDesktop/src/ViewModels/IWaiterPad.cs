/*
 * Contract for a waiter pad that has its own login view model, a flag for an open login prompt,
 * commands and an event that requests a login.
 */
using System;
using CommunityToolkit.Mvvm.Input;

namespace Belbeza.Desktop.ViewModels;

/// Bloco do garçom com login próprio.
public interface IWaiterPad
{
    WaiterLoginViewModel Login { get; }
    bool AskingLogin { get; }
    IRelayCommand BackCommand { get; }
    IRelayCommand ClearCommand { get; }
    IRelayCommand CancelLoginCommand { get; }
    IAsyncRelayCommand ConfirmCommand { get; }

    event EventHandler? LoginRequested;
}
