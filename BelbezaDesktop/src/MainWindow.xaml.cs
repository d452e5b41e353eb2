using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Belbeza.Desktop.ViewModels;
using Belbeza.Desktop.Views;

namespace Belbeza.Desktop;

public partial class MainWindow : Window
{
    /// <summary>
    /// Win32 device notification values; only these two wParam codes trigger re-detection, so
    /// removals and other device events are ignored.
    /// </summary>
    const int WM_DEVICECHANGE = 0x0219, DBT_DEVNODES_CHANGED = 0x0007,
        DBT_DEVICEARRIVAL = 0x8000;

    /// <summary>
    /// Created on the first device message and reused, so a flurry of notifications collapses into
    /// one detection pass.
    /// </summary>
    System.Windows.Threading.DispatcherTimer? _devices;

    public MainWindow()
    {
        InitializeComponent();
        PreviewKeyDown += OnPreviewKeyDown;
        PreviewTextInput += OnPreviewTextInput;
        // A visual or theme change rebuilds the hosts so whatever is on screen picks up the
        // new templates.
        Services.Visuals.Changed += (_, _) =>
            Dispatcher.BeginInvoke(RebuildViews);
        Services.Theme.Changed += (_, _) => Dispatcher.BeginInvoke(RebuildViews);
    }

    /// <summary>
    /// Clear, rewire, and lay out again. Setting the same instance alone is not seen as a change,
    /// so the binding is cleared, a null content is put in and laid out, and the new binding
    /// builds the view afresh.
    /// </summary>
    void RebuildViews()
    {
        Rebind(ScreenHost, "Screen");
        Rebind(DialogHost, "Services.Dialog");
        Rebind(OverlayHost, "Services.Overlay");
    }

    static void Rebind(System.Windows.Controls.ContentControl host, string path)
    {
        BindingOperations.ClearBinding(host, System.Windows.Controls.ContentControl.ContentProperty);
        host.Content = null;
        // Force the old content out before rebinding.
        host.UpdateLayout();
        host.SetBinding(System.Windows.Controls.ContentControl.ContentProperty,
            new Binding(path));
    }

    MainViewModel? Vm => DataContext as MainViewModel;

    /// <summary>
    /// The hook needs a window handle, which exists only from source initialization on.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        System.Windows.Interop.HwndSource.FromHwnd(
                new System.Windows.Interop.WindowInteropHelper(this).Handle)
            ?.AddHook(WndProc);
    }

    protected override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);
        Vm?.Services.WindowActivated();
    }

    protected override void OnStateChanged(EventArgs e)
    {
        base.OnStateChanged(e);
        // Coming back from minimized may follow a device change missed while hidden, so the
        // indicator is refreshed.
        if (WindowState != WindowState.Minimized) Vm?.Services.Devices.Refresh();
    }

    // If a device is plugged in or the device list changes, detect the printer (and scale) again
    // and update the indicator. Wait a bit — the driver is not always listed right after the
    // device notification arrives.
    IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        if (msg == WM_DEVICECHANGE &&
            (wParam.ToInt32() == DBT_DEVNODES_CHANGED || wParam.ToInt32() == DBT_DEVICEARRIVAL))
        {
            // Each notification restarts the 1.2 s wait; detection runs once, 1.2 s after the last
            // one arrives.
            _devices ??= new System.Windows.Threading.DispatcherTimer(
                TimeSpan.FromSeconds(1.2), System.Windows.Threading.DispatcherPriority.Background,
                (_, _) =>
                {
                    // Stopped first so the tick runs once per quiet period rather than every 1.2
                    // s.
                    _devices!.Stop();
                    Belbeza.Desktop.Services.Printing.PrinterReach.Shared.Expire();
                    Vm?.Services.KitchenPrint.DevicesChanged();
                    Vm?.Services.Printer.AutoDetectAsync(true);
                    // The scale is only probed when the signed-in user has the scales module.
                    if (Vm?.Services.Me?.HasModule("scales") == true)
                        Vm.Services.Scale.AutoDetectAsync();
                    Vm?.Services.Devices.Refresh();
                }, Dispatcher);
            // Stop then Start restarts the countdown instead of letting an earlier one fire.
            _devices.Stop();
            _devices.Start();
        }
        return IntPtr.Zero;
    }

    // -- Whole-barcode capture ---------------------------------------------------------------------

    System.Windows.Threading.DispatcherTimer? _carryTimer;
    PosViewModel? _carry;   // the PDV the carry targets; alive only while the timer runs

    /// <summary>
    /// Take this PDV's keystrokes as if focus were in its search box, without handing focus
    /// over. The capture lives on the window's preview events: text is appended to the query
    /// and the carry ends when the burst goes quiet.
    /// </summary>
    void StartCarry(PosViewModel pos)
    {
        // Replaces any earlier target; only one PDV receives carried text at a time.
        _carry = pos;
        // The burst ends 300 ms after the last key.
        _carryTimer ??= new System.Windows.Threading.DispatcherTimer(
            TimeSpan.FromMilliseconds(300), System.Windows.Threading.DispatcherPriority.Input,
            (_, _) => EndCarry(), Dispatcher);
        // Restarting makes the 300 ms count from this key, not from the first one.
        _carryTimer.Stop();
        _carryTimer.Start();
    }

    void EndCarry()
    {
        _carryTimer?.Stop();
        // Safe to call repeatedly; focus moves to the search box only when a carry was actually
        // running.
        if (_carry is null) return;
        _carry = null;
        PosView.FocusSearchAtEnd?.Invoke();
    }

    void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        var pos = _carry;
        // Control characters such as the Enter or Tab at a burst's end are left to the key
        // handler.
        if (pos is null || string.IsNullOrEmpty(e.Text) || char.IsControl(e.Text[0])) return;
        // Scanned text is appended to the query.
        pos.Query += e.Text;
        // Handled so the focused control does not also receive the scanned characters.
        e.Handled = true;
        _carryTimer?.Stop();
        _carryTimer?.Start();   // keep the hold open while keystrokes are still arriving
    }

    async void SubmitCarried(PosViewModel pos)
    {
        // The carry ends before awaiting, so keys typed during submit are not appended to the
        // query.
        EndCarry();
        // An empty query is not submitted.
        bool added = pos.Query.Length > 0 && await pos.SubmitAsync();
        if (added) pos.CloseBrowse();
        PosView.FocusSearch?.Invoke();
    }

    void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Auto-repeat is ignored so a held key cannot fire a shortcut many times.
        if (Vm is not { } vm || e.IsRepeat) return;
        // Alt+digit arrives as Key.System with the digit in SystemKey
        var key = e.Key == Key.System ? e.SystemKey : e.Key;

        // A barcode in flight: the Enter at its end is eaten here and completes the carry;
        // Backspace, Tab, Escape, Delete or a Ctrl chord stand the burst down.
        var carrying = _carry;
        // The carry is checked before overlays and dialogs so the Enter ending a scan is never
        // taken as a dialog key.
        if (carrying is not null)
        {
            if (key is Key.Enter or Key.Return)
            {
                e.Handled = true;
                SubmitCarried(carrying);
                return;
            }
            // These keys end the carry but still fall through to the normal handling below.
            if (key is Key.Back or Key.Tab or Key.Escape or Key.Delete ||
                Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                EndCarry();
        }

        // The gate owns the keypad while it is open. While one of its fields has focus the keys
        // belong to it, except Tab, which the gate always handles.
        if (vm.Services.Overlay is WaiterGateViewModel gate)
        {
            // Tab is still handled by the gate even while one of its text fields has focus.
            if (key != Key.Tab && Keyboard.FocusedElement is System.Windows.Controls.TextBox { DataContext: WaiterGateViewModel })
                return;
            if (Keyboard.Modifiers == ModifierKeys.None) gate.HandleKey(key);
            e.Handled = true;
            return;
        }

        // The observation picker owns the keys while it is open unless its text field has focus.
        if (vm.Services.Overlay is ObservationPickerViewModel pick)
        {
            bool typing = Keyboard.FocusedElement is System.Windows.Controls.TextBox { DataContext: ObservationPickerViewModel };
            // Shift is allowed so capitals and shifted symbols reach the picker's own handling.
            if ((Keyboard.Modifiers == ModifierKeys.None || Keyboard.Modifiers == ModifierKeys.Shift) &&
                pick.HandleKey(key))
            {
                e.Handled = true;
                return;
            }
            // Any other key moves focus to the filter field first.
            if (!typing)
            {
                // The key itself is swallowed; only focus moves, so the next key lands in the
                // filter.
                pick.FocusTextCommand.Execute(null);
                e.Handled = true;
            }
            return;
        }

        // A modal card is open: Esc (or Enter) dismisses it; everything else stays put.
        if (vm.Services.Overlay is not null)
        {
            if (key is Key.Escape or Key.Enter) vm.Services.CloseOverlay();
            e.Handled = true;
            return;
        }

        // Esc on a dialog: an auto-closing payment closes now. The counter sale clears its
        // search line first, then its selected item, and closes only when both are empty.
        // Any other dialog closes unless an operation is running.
        var dialog = vm.Services.Dialog;
        if (key == Key.Escape && dialog is not null)
        {
            // The pattern order gives the Esc priority: auto-closing payment, counter query,
            // counter selection, then close.
            if (dialog is PaymentViewModel { AutoClosing: true } paying)
                paying.CloseNow();
            else if (dialog is CounterSaleViewModel { Pos.Query.Length: > 0 })
                ((CounterSaleViewModel)dialog).Pos.Query = "";
            else if (dialog is CounterSaleViewModel { Pos.SelectedKey: not null })
                ((CounterSaleViewModel)dialog).Pos.ClearSelection();
            else if (dialog is CounterSaleViewModel)
                ((CounterSaleViewModel)dialog).CloseCommand.Execute(null);
            else if (!IsBusy(dialog))
                vm.Services.CloseDialog();
            e.Handled = true;
            return;
        }

        // Ctrl+Shift+F toggles full screen on pages that support it.
        if (key == Key.F && Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift)
            && dialog is null && vm.Screen is ShellViewModel shiftChord
            && ShellViewModel.SupportsFullScreen(shiftChord.Current))
        {
            shiftChord.ToggleFullScreen();
            e.Handled = true;
            return;
        }

        // Alt+M toggles the PDV on any screen.
        if (key == Key.M && Keyboard.Modifiers == ModifierKeys.Alt && dialog is null &&
            vm.Screen is ShellViewModel altChord)
        {
            altChord.TogglePdv();
            e.Handled = true;
            return;
        }

        // Every shortcut below needs the shell; other screens get only the chords above.
        if (vm.Screen is not ShellViewModel shell) return;

        // F12 on the counter sale finishes it.
        if (dialog is CounterSaleViewModel onSale && key == Key.F12)
        {
            onSale.FinishCommand.Execute(null);
            e.Handled = true;
            return;
        }

        // F2 on a page that supports it opens the counter sale.
        if (key == Key.F2 && dialog is null && shell.Page is ICounterSalePage counterPage &&
            counterPage.CanCounter)
        {
            counterPage.OpenCounterCommand.Execute(null);
            e.Handled = true;
            return;
        }

        if (key == Key.F1 && dialog is ShortcutsViewModel)
        {
            vm.Services.CloseDialog();
            e.Handled = true;
            return;
        }

        // The tables page handles its own keys first.
        if (dialog is null && shell.Page is TablesViewModel tablesView &&
            tablesView.HandleKey(key, Keyboard.Modifiers,
                Keyboard.FocusedElement is System.Windows.Controls.Primitives.TextBoxBase
                or System.Windows.Controls.PasswordBox or System.Windows.Controls.ComboBox))
        {
            e.Handled = true;
            return;
        }

        // A payment over a counter sale still targets that sale's PDV; payments over other sales
        // use the page's active PDV.
        var page = dialog is CounterSaleViewModel onCounter ? onCounter.Pos
            : (shell.Page as ISalePage)?.ActivePos
              ?? ((dialog as PaymentViewModel)?.Pos is { Counter: true } paySale ? paySale : null);
        if (page is null) return;

        // The counter sale's keys are the POS ones.
        if (dialog is CounterSaleViewModel) dialog = null;

        // Shortcut card: F1 opens it and F1 again closes it; any other dialog keeps the key.
        if (key == Key.F1)
        {
            if (dialog is ShortcutsViewModel)
                vm.Services.CloseDialog();
            else if (dialog is null)
                vm.Services.ShowDialog(new ShortcutsViewModel(vm.Services)
                {
                    Pizzeria = shell.Page is Belbeza.Desktop.ViewModels.PizzeriaViewModel,
                    Line = (shell.Page as Belbeza.Desktop.ViewModels.PizzeriaViewModel)?.Line,
                });
            e.Handled = true;
            return;
        }

        // Payment prompt: the payment's own keys replace the POS ones for the dialog's life.
        if (dialog is PaymentViewModel pay)
        {
            // While auto-closing, any key other than a modifier or Windows key closes it at once.
            // Enter is consumed; on a non-counter sale the keystrokes go on into the search.
            if (pay.AutoClosing && key is not (Key.LWin or Key.RWin or >= Key.LeftShift and <= Key.RightAlt))
            {
                pay.CloseNow();
                if (key == Key.Enter)
                {
                    e.Handled = true;
                    return;
                }
                // The key that closed the payment starts a carry so a scan begun during auto-close
                // reaches the search.
                if (!page.Counter) StartCarry(page);
                // Not handled, so the text input of this key reaches the carry.
                return;
            }
            switch (key)
            {
                case Key.F12:
                    if (pay.Done is null && pay.FinishCommand.CanExecute(null))
                        pay.FinishCommand.Execute(null);
                    e.Handled = true;
                    break;
                case Key.F9 when pay.Done is null:
                    pay.FocusDiscount();
                    e.Handled = true;
                    break;
                case Key.F2 when pay.Done is not null:
                    pay.NewSaleCommand.Execute(null);
                    e.Handled = true;
                    break;
                default:
                    // Alt+1..9 are methods 1..9 in tender order (unused once done)
                    if (AltDigit(key) is { } d && pay.Done is null && d <= pay.Methods.Count)
                    {
                        pay.SetMethodCommand.Execute(pay.Methods[d - 1].Id);
                        e.Handled = true;
                    }
                    break;
            }
            return;
        }

        // Any other dialog owns the screen; leave its keys alone.
        if (dialog is not null) return;

        // The pizzeria page handles its own keys first.
        if (shell.Page is Belbeza.Desktop.ViewModels.PizzeriaViewModel pizzeria &&
            pizzeria.HandleKey(key, Keyboard.Modifiers, Keyboard.FocusedElement is System.Windows.Controls.Primitives.TextBoxBase))
        {
            e.Handled = true;
            return;
        }

        switch (key)
        {
            case Key.Delete when Keyboard.Modifiers == ModifierKeys.Control:
                if (page.ClearCommand.CanExecute(null)) page.ClearCommand.Execute(null);
                e.Handled = true;
                break;
            // F2 to F12 are not marked handled inside the cases; the shared line after the switch
            // does it.
            case Key.F2:
                page.NewSaleCommand.Execute(null);
                break;
            case Key.F3:
                PosView.FocusSearch?.Invoke();
                break;
            case Key.F4:
                page.PickCustomerCommand.Execute(null);
                break;
            case Key.F6:
                page.EditLast(false);
                break;
            case Key.F9:
                page.EditLast(true);
                break;
            case Key.F10:
                page.CancelItemByNumberCommand.Execute(null);   // the same card as the button
                break;
            case Key.F12:
                if (page.ChargeCommand.CanExecute(null)) page.ChargeCommand.Execute(null);
                break;
            default:
                // Alt+digit is swallowed here with no action so Windows does not treat it as a
                // menu key.
                if (AltDigit(key) is not null) break;
                // Unmatched keys return without setting Handled and reach the focused control.
                return;
        }
        e.Handled = true;
    }

    /// <summary>Alt + one-based digit (NumPad included) → that digit.</summary>
    static int? AltDigit(Key key)
    {
        // HasFlag means Alt with Ctrl or Shift held still counts.
        if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Alt)) return null;
        return key switch
        {
            >= Key.D1 and <= Key.D9 => (int)key - (int)Key.D1 + 1,
            >= Key.NumPad1 and <= Key.NumPad9 => (int)key - (int)Key.NumPad1 + 1,
            _ => null,
        };
    }

    /// <summary>An operation is running on this dialog; its keys must not act.</summary>
    static bool IsBusy(object? dialog) => dialog switch
    {
        PaymentViewModel p => p.Busy,
        ConfirmViewModel c => c.Busy,
        CancelSaleViewModel s => s.Busy,
        CashActionViewModel ca => ca.Busy,
        PromotionEditorViewModel pe => pe.Busy,
        TableReceiveViewModel tr => tr.Busy,
        TableAccountViewModel tc => tc.Busy,
        TableLaunchViewModel tl => tl.Busy,
        _ => false,
    };

    // The rounded card is clipped to the presenter's actual size.
    void DialogContent_SizeChanged(object sender, SizeChangedEventArgs e) =>
        ((UIElement)sender).Clip = new RectangleGeometry(new Rect(e.NewSize), 19, 19);

    // A click on the overlay scrim closes the overlay.
    void OverlayScrim_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
        // The observation picker stays until one of its own choices closes it.
        if (DataContext is MainViewModel vm2 && vm2.Services?.Overlay is ObservationPickerViewModel) return;
        (DataContext as MainViewModel)?.Services.CloseOverlay();
    }

    // A click on the dialog scrim dismisses a receipt zoom.
    void Scrim_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
        if (DataContext is MainViewModel vm && vm.Services?.Dialog is ReceiptZoomViewModel zoom)
            zoom.CloseCommand.Execute(null);
    }
}
