using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Desktop.ViewModels;

/// <summary>The numeric pad with its own confirmation, nested under the tables command
/// strip: type the number and press Enter and the table opens (empty pad → a new account,
/// when waiter keeps sequential numbers). The login a waiter types is not the table: it
/// sits on the same line, taking the digits as they arrive, and ✕ on an empty login puts
/// the table back.</summary>
public sealed partial class TableKeypadViewModel : ObservableObject, IWaiterPad
{
    private readonly TablesViewModel _owner;
    private readonly TableKeypadFlow _flow = new();
    // The STALE warning: fire-and-warn, not a block — a second Enter takes it.
    private string? _staleConfirmed;

    public TableKeypadViewModel(TablesViewModel owner)
    {
        _owner = owner;
        // The login is built in the constructor rather than at its declaration, as it reads the
        // owner's service and words, which exist only once _owner is set.
        Login = NewLogin();
    }

    /// <summary>The desk's own words: a tab on an account, a table somewhere else.</summary>
    public TableWords Words => _owner.Words;

    /// <summary>The waiter's login, typed on the same pad before the table opens.</summary>
    [ObservableProperty] public partial WaiterLoginViewModel Login { get; private set; }

    private WaiterLoginViewModel NewLogin()
    {
        var login = new WaiterLoginViewModel(_owner.Service, Words, true, null);
        // Each edit of the login re-asks whether Enter is enabled, so the confirm button follows
        // the login's own state.
        login.Changed += (_, _) => ConfirmCommand.NotifyCanExecuteChanged();
        return login;
    }

    /// <summary>True while the waiter is identifying themselves: the visor shows the login.</summary>
    public bool AskingLogin => _flow.Stage == TableKeypadStage.Login;

    /// <summary>True while the waiter is typing the table itself.</summary>
    public bool AskingNumber => !AskingLogin;

    /// <summary>The comma is always taken by the pad.</summary>
    public bool AllowsComma => true;

    /// <summary>Woken when the login step wants the keyboard on the visor — a digit typed
    /// into the login, an Enter the login could not resolve, or a table that asks for its
    /// waiter.</summary>
    public event EventHandler? LoginRequested;

    /// <summary>The visor: the digits typed so far.</summary>
    public string Display => _flow.Pad.Display(Words);
    public string Digits => _flow.Pad.Digits;
    public bool IsEmpty => _flow.Pad.IsEmpty;

    /// <summary>The line above the pad: the table being asked for, or the login that
    /// stands between the waiter and it.</summary>
    public string Caption => AskingLogin ? LoginCaption : Words.W("Digite o número da mesa");

    private string? LoginCaption
    {
        get
        {
            var pending = _flow.Pending;
            // Any pending decision other than a new account, and the case with none at all, shows
            // the table number; only OpenNext has no number to show.
            if (pending is null || pending.Kind != TableKeypadKind.OpenNext)
                return $"Login do garçom · {Words.One} {_flow.Pending?.Number}";
            return "Login do garçom · nova comanda";
        }
    }

    /// <summary>The standing reminder of the empty-pad shortcut, while it is live: a waiter
    /// on sequential numbers and a visor with nothing on it opens the next table, and that
    /// is easy to forget — or not to know.</summary>
    public string? Hint => AskingNumber && IsEmpty && _owner.Sequential
        ? "✓ com o visor vazio abre uma comanda nova"
        : null;

    /// <summary>What the last Enter would not do, and why: while it sits here, the refusal was not invented by the waiter.</summary>
    [ObservableProperty] public partial string? Message { get; private set; }

    /// <summary>An Enter is in flight: the pad shows it and takes no more keys.</summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ConfirmCommand))] public partial bool Busy { get; private set; }

    /// <param name="keepMessage">Leaves the last refusal on screen.</param>
    private void Changed(bool keepMessage = false)
    {
        if (!keepMessage) Message = null;
        OnPropertyChanged(nameof(Display));
        OnPropertyChanged(nameof(Digits));
        OnPropertyChanged(nameof(IsEmpty));
        OnPropertyChanged(nameof(AskingLogin));
        OnPropertyChanged(nameof(AskingNumber));
        OnPropertyChanged(nameof(Caption));
        OnPropertyChanged(nameof(Hint));
    }

    internal void SettingsChanged() => OnPropertyChanged(nameof(Hint));

    /// <summary>A screen keypad key, typed as a key of the keyboard.</summary>
    [RelayCommand]
    private void Digit(string? d)
    {
        if (d is not { Length: 1 }) return;
        Type(d[0]);
    }

    /// <summary>A digit types the number, or on the login step goes into the login line and
    /// asks for the keyboard there. A comma is swallowed; any other character that is not a
    /// digit says it is not handled at all, so the shell can type it into the login.</summary>
    public bool Type(char c)
    {
        if (c == ',') return true;
        if (c is < '0' or > '9') return false;
        // Digits are swallowed rather than refused while busy, so the shell does not route them
        // into the login instead.
        if (Busy) return true;       // a confirmation in flight keeps the keyboard
        if (AskingLogin)
        {
            Login.Text += c;         // the login takes the digit, like a letter
            LoginRequested?.Invoke(this, EventArgs.Empty);
            return true;
        }
        // The pad reports whether it took the digit; a refused digit leaves the visor and any
        // refusal message as they were.
        if (_flow.Pad.Type(c)) Changed();
        return true;
    }

    [RelayCommand]
    private void Back()
    {
        if (Busy) return;
        if (AskingLogin)             // the login line edits its own last character
        {
            if (Login.Text.Length > 0) Login.Text = Login.Text[..^1];
            else CancelLogin();      // an empty back line is no different from ✕
            return;
        }
        _flow.Pad.Back();
        Changed();
    }

    /// <summary>Clears whichever line the pad shows: the number, or the login in progress.</summary>
    [RelayCommand]
    private void Clear()
    {
        if (Busy) return;
        if (AskingLogin)
        {
            CancelLogin();
            return;
        }
        _flow.Pad.Clear();
        Changed();
    }

    /// <summary>Backs out of the login and puts the table back on the visor.</summary>
    [RelayCommand]
    private void CancelLogin()
    {
        if (Busy || !AskingLogin) return;
        _flow.BackToNumber();
        Login.Reset();
        Changed();
    }

    private bool CanConfirm() => !Busy;

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private async Task ConfirmAsync()
    {
        // ConfigureAwait(true) keeps the continuation on the UI thread, where the bound properties
        // are set.
        try { await ConfirmCoreAsync().ConfigureAwait(true); }
        catch (Exception ex) when (ex is not OutOfMemoryException and not StackOverflowException)
        {
            App.Log(ex);
            // Any failure resets the pad and login and leaves Busy false, so the keypad is never
            // left locked after an exception.
            Recover("Não foi possível abrir agora. Tente de novo.");
        }
    }

    /// <summary>The Enter did not finish: the pad comes back whole, the login goes as the
    /// waiter can retype it, and the refusal stays where they are looking.</summary>
    private void Recover(string message)
    {
        Busy = false;
        // Recover always returns to the number step, even from the login step, so a retry starts
        // from the table.
        _flow.BackToNumber();
        Login.Reset();
        Changed();
        Message = message;
    }

    private async Task ConfirmCoreAsync()
    {
        var resolved = false;

        // On the login step the Enter first resolves who the typed login is.
        if (AskingLogin)
        {
            Busy = true;
            try { resolved = await Login.ResolveNowAsync().ConfigureAwait(true); }
            finally { Busy = false; }

            // Nobody takes the table: the keyboard goes back to the login.
            if (!resolved)
            {
                // An empty login gets a prompt; a typed login that did not resolve clears the
                // message and leaves it to the login to say why.
                Message = Login.Text.Length == 0 ? "Digite o login do garçom." : null;
                LoginRequested?.Invoke(this, EventArgs.Empty);
                return;
            }
        }

        // A number merged into another table is not opened: the pad says what became of it.
        if (AskingNumber && TableKeypad.MergedText(_flow.Pad.Number, _owner.Accounts, _owner.Merged, _owner.IsTabs) is { } merged)
        {
            Message = merged;
            return;
        }

        // Fire-and-warn: an open account that has gone quiet stays in the pad and says so —
        // but a second Enter takes it.
        if (AskingNumber && _flow.Pad.Number is { } typed)
        {
            var account = _owner.Accounts.FirstOrDefault(a => a.TableNumber == typed && Tables.IsActive(a.Status));
            // The account remembered in _staleConfirmed skips the warning, so the same account
            // warns once and the next Enter goes through; a different account warns again.
            if (account is not null && account.Id != _staleConfirmed
                && TableKeypad.StaleText(Words, account, _owner.Services.ServerNow) is { } stale)
            {
                _staleConfirmed = account.Id;
                Message = stale;
                return;
            }
        }

        // A venue that asks for the name takes only a table with its waiter named.
        var required = _owner.Services.Me?.WaiterLoginRequired ?? true;
        switch (_flow.Confirm(_owner.Accounts, sequential: _owner.Sequential, required, resolved))
        {
            case TableKeypadStep.NotOpen:
                // On the empty-pad path Number is null and the text gets zero.
                Message = TableKeypad.NotOpenText(Words, _flow.Pad.Number.GetValueOrDefault());
                break;
            case TableKeypadStep.AskLogin: // no login typed yet — back to asking it
                // A fresh login replaces the old one, and NewLogin hooks its Changed event to the
                // confirm command again.
                Login = NewLogin();
                Changed();
                LoginRequested?.Invoke(this, EventArgs.Empty);
                break;
            case TableKeypadStep.Run:
                // Run is only returned once Pending holds the decision, so the null-forgiving
                // operator rests on that.
                await RunAsync(_flow.Pending!, Login.Resolved).ConfigureAwait(true);
                break;
        }
    }

    private async Task RunAsync(TableKeypadDecision decision, TableWaiterResolved? waiter)
    {
        // From the first instruction to the new account open: a second Enter while the
        // create is still in flight would fork the account.
        Busy = true;
        string? error;
        try
        {
            // Any kind other than the two opens goes to an existing account; only
            // Open passes the waiter on.
            error = decision.Kind switch
            {
                TableKeypadKind.New or TableKeypadKind.Capture => await _owner.OpenAndLaunchAsync(decision.Number, waiter),
                TableKeypadKind.OpenNext => await _owner.OpenAndLaunchAsync(null, waiter),
                _ => await _owner.GoToAccountAsync(decision.AccountId!,
                    decision.Kind == TableKeypadKind.Open ? waiter : null),
            };
        }
        finally { Busy = false; }
        // Recover runs after Busy is already false from the finally block, and puts the refusal
        // text on screen.
        if (error is not null)
        {
            Recover(error);
            // The waiter saw this warning and Enter meant "go on anyway".
            if (_owner.StaleWarned is { } warnedId)
            {
                _staleConfirmed = warnedId;
                _owner.StaleWarned = null;
            }
            return;
        }
        _staleConfirmed = null;      // every Enter asks anew about the next number
        // Reset comes only after success, so a failed open leaves the typed number for a retry.
        _flow.Reset();               // the visor clears only after the instructions are sent
        Login.Reset();               // and the login line with it
        Changed();
    }

}
