namespace Belbeza.Desktop.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using System.Windows.Input;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

// The waiter step of "Ocupar mesa" as one overlay: the keypad collects the
// waiter's login before the table is launched — mesa and garçom are a pair.
// Keystrokes are decided by WaiterGate so the rules are tested off-screen.
public sealed partial class WaiterGateViewModel : ObservableObject, IWaiterPad, IOverlay
{
    private readonly AppServices _s;
    private readonly TablesViewModel _owner;
    private readonly Belbeza.Core.Api.TableAccount _account;

    public WaiterGateViewModel(AppServices s, TablesViewModel owner, Belbeza.Core.Api.TableAccount account)
    {
        _s = s;
        _owner = owner;
        _account = account;
        Login = new WaiterLoginViewModel(owner.Service, owner.Words);
        // The confirm button's enablement follows the login, so it is refreshed whenever the login
        // changes.
        Login.Changed += (_, _) => ConfirmCommand.NotifyCanExecuteChanged();
    }

    public WaiterLoginViewModel Login { get; }

    public TableWords Words => _owner.Words;
    // Only the login is asked on this keypad; there is no number step.
    public bool AskingLogin => true;
    public bool AskingNumber => false;
    public bool AllowsComma => false;
    public string Digits => "";
    public string? Hint => null;
    public string Caption => WaiterGate.Caption(Words, _account.TableNumber);

    // A refusal is shown here, on the keypad, rather than in a dialog: the
    // keypad is staying open and the waiter fixes the login and goes again.
    [ObservableProperty] public partial string? Message { get; private set; }
    [ObservableProperty][NotifyCanExecuteChangedFor(nameof(ConfirmCommand))] public partial bool Busy { get; private set; }

    public event EventHandler? LoginRequested;
    public Belbeza.Core.Api.TableWaiterResolved? Launched { get; private set; }

    [RelayCommand]
    private void Digit(string? d)
    {
        // Only a single ASCII digit is accepted; null, empty, multi-character or non-digit input
        // is dropped, as is any key while a confirm is in flight.
        if (Busy || d is not { Length: 1 } || d[0] is < '0' or > '9') return;
        Login.Text += d[0];
        Message = null;
        // Each keystroke re-raises LoginRequested so the login field keeps the request for focus.
        LoginRequested?.Invoke(this, EventArgs.Empty);
    }

    [RelayCommand]
    private void Back()
    {
        if (Busy) return;
        if (Login.Text.Length == 0) Cancel();        // stepping back past the login is leaving
        else
        {
            Login.Text = Login.Text[..^1];
            LoginRequested?.Invoke(this, EventArgs.Empty);
        }
    }

    [RelayCommand]
    private void Clear()
    {
        if (Busy) return;
        // WaiterGate decides whether Esc clears the typed login or closes the keypad.
        if (WaiterGate.Escape(Login.Text) == WaiterGateStep.Cancel) Cancel();
        else
        {
            Login.Reset();
            Message = null;
            LoginRequested?.Invoke(this, EventArgs.Empty);
        }
    }

    [RelayCommand]
    private void CancelLogin() => Clear();

    private void Cancel()
    {
        Login.Stop();
        if (_s.Overlay == this) _s.CloseOverlay();
    }

    private bool CanConfirm() => !Busy;

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private async Task ConfirmAsync()
    {
        // Busy disables Confirm and every key until the lookup returns; finally releases it even
        // if the lookup throws.
        Busy = true;
        bool ready;
        try
        {
            ready = await Login.ResolveNowAsync();
        }
        finally
        {
            Busy = false;
        }

        // Ready alone is not enough to open; a resolved waiter must also be present.
        switch (WaiterGate.Confirm(Login.Text, ready && Login.Resolved is not null))
        {
            case WaiterGateStep.Launch:
                // The overlay may have been closed or replaced while the lookup ran; launching
                // then would open a table nobody is looking at.
                if (_s.Overlay != this) return;   // Esc/Cancel raced the call
                // Launched is read before Stop and CloseOverlay so the launch carries the waiter
                // that was confirmed.
                Launched = Login.Resolved;
                Login.Stop();
                _s.CloseOverlay();
                _owner.LaunchOn(_account, null, Launched);
                return;
            case WaiterGateStep.Missing:
                Message = "Digite o login do garçom.";
                break;
            default:
                Message = null;
                break;
        }

        LoginRequested?.Invoke(this, EventArgs.Empty);
    }

    public bool HandleKey(Key key)
    {
        switch (key)
        {
            case Key.Enter:
                // Enter is swallowed even while busy, so a second press cannot start a parallel
                // confirm.
                if (ConfirmCommand.CanExecute(null)) ConfirmCommand.Execute(null);
                return true;
            case Key.Back:
                BackCommand.Execute(null);
                return true;
            case Key.Escape:
                ClearCommand.Execute(null);
                return true;
            case >= Key.D0 and <= Key.D9:
                // The key offset from D0 gives the digit, e.g. D7 - D0 = 7 gives "7"; NumPad keys
                // map the same way.
                DigitCommand.Execute(((char)('0' + (key - Key.D0))).ToString());
                return true;
            case >= Key.NumPad0 and <= Key.NumPad9:
                DigitCommand.Execute(((char)('0' + (key - Key.NumPad0))).ToString());
                return true;
            default:
                // Unhandled keys are left to the caller but still ask for the login focus back.
                LoginRequested?.Invoke(this, EventArgs.Empty);
                return false;
        }
    }

    void IOverlay.Closed() => Login.Stop();
}
