/*
 * Shows a counter sale in a dialog on top of a PosViewModel and its PdvViewModel. A handler on Pos
 * relays the cash-state changes to this object's own properties and records when a sale completes.
 * Close asks before throwing away items; that confirmation only sets a flag. Returned then acts on
 * the flags: it restarts Pos, closes this dialog and calls done after a completed sale, or
 * otherwise asks for focus. Dispose must run to detach the handler from Pos, which outlives this
 * dialog.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

public sealed partial class CounterSaleViewModel : ObservableObject, IDialogAnchor, IDisposable, IWideDialog
{
    readonly AppServices s;
    readonly ShellViewModel shell;
    readonly Func<Task> done;
    /// <summary>
    /// The handler is kept in a field so that Dispose can remove the same delegate it added.
    /// </summary>
    readonly System.ComponentModel.PropertyChangedEventHandler onPos;
    /// <summary>
    /// finished is set when Pos reports Done, and discard is set by the confirmation callback.
    /// Returned reads both flags and clears them.
    /// </summary>
    bool finished, discard;

    public CounterSaleViewModel(AppServices s, PosViewModel pos, ShellViewModel shell, Func<Task> done = null)
    {
        this.s = s;
        this.shell = shell;
        this.done = done;
        Pos = pos;
        // A Pos still holding a completed sale is reset, so the dialog opens on an empty sale.
        if (Pos.Done is not null) Pos.Restart();
        Pdv = new PdvViewModel(s, pos, inDialog: true);
        onPos = (_, e) =>
        {
            if (e.PropertyName == nameof(Pos.Done) && Pos.Done is not null) finished = true;
            if (e.PropertyName == nameof(Pos.CashOpen)) OnPropertyChanged(nameof(CashBlocked));
            if (e.PropertyName == nameof(Pos.StoreCash))
            {
                OnPropertyChanged(nameof(CashClosedText));
                OnPropertyChanged(nameof(OpenCashText));
            }
        };
        Pos.PropertyChanged += onPos;
        Pdv.Activated();
    }

    public static bool Allowed(AppServices s)
    {
        MeInfo me = s.Me;
        return me is not null && me.CanSell && me.HasModule("pos");
    }

    public static PosViewModel NewPos(AppServices s) => new(s) { Counter = true, MultiSelect = true };

    public PosViewModel Pos { get; }
    public PdvViewModel Pdv { get; }
    public bool CashBlocked => Pos.CashOpen == false;
    public string CashClosedText => Pos.CashClosedMessage;
    public string OpenCashText => Pos.StoreCash ? "Abrir caixa da loja" : "Abrir o Caixa";

    public event EventHandler FocusRequested;

    [RelayCommand]
    void Finish()
    {
        // While cash is closed nothing is charged. The notification is raised again so bindings on
        // CashBlocked refresh.
        if (CashBlocked) { OnPropertyChanged(nameof(CashBlocked)); return; }
        if (Pos.ChargeCommand.CanExecute(null)) Pos.ChargeCommand.Execute(null);
    }

    [RelayCommand]
    void Close()
    {
        if (Pos.Busy) return;
        // With no items nothing would be lost, so it resets and closes without asking.
        if (!Pos.HasItems) { Pos.Restart(); s.CloseDialog(); return; }
        s.ShowDialog(new ConfirmViewModel(s, "Descartar a venda balcão?",
            "Os itens lançados nesta venda serão descartados.", "Descartar", danger: true, () =>
            {
                // Only the choice is recorded here; the reset and close happen in Returned.
                discard = true;
                return Task.CompletedTask;
            }));
    }

    [RelayCommand]
    void OpenCash()
    {
        // Every dialog, this one included, is closed before navigating. With no shell, only the
        // dialogs close.
        s.CloseAllDialogs();
        shell?.Open(Route.Cash);
    }

    public void Returned()
    {
        // Finalizou ou confirmou o descarte.
        if (discard || finished || Pos.Done is not null)
        {
            // Read before the flags are cleared. For a plain discard (discard true, finished
            // false, Done null), wasDone is false, so done is not called.
            bool wasDone = finished || Pos.Done is not null;
            discard = finished = false;
            Pos.Restart();
            s.CloseDialog();
            if (wasDone) done?.Invoke();
            return;
        }
        // Nothing is finished or discarded, so the sale stays open and the view is asked to take
        // focus back.
        FocusRequested?.Invoke(this, EventArgs.Empty);
    }

    public void Dispose()
    {
        Pos.PropertyChanged -= onPos;
        Pdv.Dispose();
    }
}
