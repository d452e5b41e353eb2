/*
 * Drives the dialog for one cash-drawer action (open, supply, withdrawal or close) on a session.
 * Labels and texts are chosen by the action, and the typed amount is masked and turned into cents.
 * For a close, count rows are built once and supply the body that is posted. After a successful
 * post, the cash screen and the opened callback each receive the returned session, if given. Open
 * and movements then close the dialog, while a close stays on its result with audit lines and
 * prints when a printer is configured. Busy blocks a second submit and blocks cancel while a
 * request runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// Open, close, supply or withdraw, from the cash screen.
/// </summary>
public sealed partial class CashActionViewModel(AppServices s, CashViewModel? cash, CashAction action, CashSession? session, bool? storeMode = null, System.Action<CashSession>? opened = null)
    : ObservableObject
{
    public CashAction Action { get; } = action;
    /// <summary>
    /// An explicit storeMode wins; otherwise the cash screen's mode is used, and the result is
    /// false when there is no cash screen.
    /// </summary>
    public bool StoreMode => storeMode ?? cash?.StoreMode == true;
    public CashSession? Session { get; } = session;

    public string Title => Action switch
    {
        CashAction.Open => StoreMode ? "Abrir caixa da loja" : "Abrir caixa",
        CashAction.Supply => "Suprimento",
        CashAction.Withdrawal => "Sangria",
        _ => "Fechar caixa"
    };

    public string AmountLabel => Action switch
    {
        CashAction.Open => "Fundo de troco",
        CashAction.Supply => "Valor que entra na gaveta",
        CashAction.Withdrawal => "Valor retirado da gaveta",
        _ => "Dinheiro contado na gaveta"
    };

    public string NoteLabel => Action is CashAction.Supply or CashAction.Withdrawal ? "Motivo" : "Observação";
    public string NoteHint => Action switch
    {
        CashAction.Supply => "Ex.: troco extra",
        CashAction.Withdrawal => "Ex.: depósito no banco",
        _ => "Opcional"
    };

    public string ActionText => Busy ? "Aguarde…" : Action switch
    {
        CashAction.Open => StoreMode ? "Abrir caixa da loja" : "Abrir caixa",
        CashAction.Supply => "Registrar suprimento",
        CashAction.Withdrawal => "Registrar sangria",
        _ => "Fechar caixa"
    };

    public bool Danger => Action == CashAction.Withdrawal;
    public bool IsClose => Action == CashAction.Close;

    // Blind close: the session carries no expected total, so nothing expected is shown.
    public bool BlindClose => IsClose && Session?.Totals.ExpectedCents is null;

    // The system column is hidden when the close is blind.
    public bool ShowsSystem => IsClose && !BlindClose;

    /// <summary>
    /// Needs both a close and the close_without_count permission; no signed-in user counts as not
    /// allowed.
    /// </summary>
    public bool CanSkipCount => IsClose && (s.Me?.Allows("close_without_count") ?? false);

    public bool NotClose => !IsClose;

    // Built once because the grid binds the rows and the close reads Counted off the
    // same instances. A second list would hold different objects and close zeros.
    IReadOnlyList<CashCountRowViewModel>? _counts;

    /// <summary>
    /// Empty when the action is not a close or there is no session. In a blind close each row gets
    /// a null system value, so SystemTotal shows a dash.
    /// </summary>
    public IReadOnlyList<CashCountRowViewModel> Counts =>
        _counts ??= IsClose && Session is { } ses
            ? CashClose.Methods.Select(m => new CashCountRowViewModel(this, m, BlindClose ? null : CashClose.SystemCents(ses, m))).ToList()
            : [];

    /// <summary>
    /// Rows not yet counted add zero, so a partial count still shows a running total.
    /// </summary>
    public string CountedTotal => Money.Brl(Counts.Sum(c => c.Counted ?? 0));

    // A dash while any row has no system value.
    public string SystemTotal => Counts.Any(c => c.SystemCents is null)
        ? "—"
        : Money.Brl(Counts.Sum(c => c.SystemCents ?? 0));

    /// <summary>
    /// Called through the row view models, which receive this instance. CanSubmit for a close reads
    /// the cash row, so the command must be re-evaluated when counts change.
    /// </summary>
    internal void CountsChanged()
    {
        OnPropertyChanged(nameof(CountedTotal));
        SubmitCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Null when there is no row with method "cash", which keeps a close from being submitted.
    /// </summary>
    CashCountRowViewModel? CashRow => Counts.FirstOrDefault(c => c.Method == "cash");

    // The close result: one row per declared form. A result without counts shows the legacy note.
    public IReadOnlyList<CashCountResultRow> ClosedCounts => CashCountResultRow.Of(Closed?.Counts);
    public bool HasClosedCounts => ClosedCounts.Count > 0;
    public bool ShowsLegacyResult => Closed is not null && !HasClosedCounts;

    /// <summary>
    /// A null from AuditLines, including when there is no result yet, becomes an empty list.
    /// </summary>
    public System.Collections.Generic.IReadOnlyList<string> AuditIssues => CashClose.AuditLines(Closed?.Audit) ?? System.Array.Empty<string>();
    public bool HasAuditIssues => AuditIssues.Count > 0;
    /// <summary>
    /// True only when the result carries an audit marked Ok; a missing audit is neither ok nor an
    /// issue.
    /// </summary>
    public bool AuditOk => Closed?.Audit is { Ok: true };

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Preview), nameof(PreviewTone)), NotifyCanExecuteChangedFor(nameof(SubmitCommand))]
    public partial string Amount { get; set; } = "";

    partial void OnAmountChanged(string value)
    {
        var masked = Money.MaskMoney(value);
        // Writing the masked text back runs this handler again; the check skips the write when the
        // text already equals its mask.
        if (masked != value) Amount = masked;
    }

    [ObservableProperty]
    public partial string Note { get; set; } = "";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(ActionText)), NotifyCanExecuteChangedFor(nameof(SubmitCommand))]
    public partial bool Busy { get; private set; }

    [ObservableProperty]
    public partial string? Error { get; private set; }

    [ObservableProperty]
    public partial CashSession? Closed { get; private set; }

    /// <summary>
    /// Empty or unparseable text counts as zero cents.
    /// </summary>
    long Cents => Money.MaskToCents(Amount) ?? 0;

    // The difference as the operator reads it before sending: the count they just typed is the
    // drawer they will close, so it is judged against the expected here too, not only after.
    public string? Preview
    {
        get
        {
            // Example with expected 10000 cents: typing 10500 cents gives diff 500 and a surplus;
            // 9800 gives diff -200 and a shortfall of 200.
            if (!IsClose || Session?.Totals.ExpectedCents is not { } expected || Amount.Length == 0) return null;
            var diff = Cents - expected;
            return diff == 0 ? "Confere com o esperado" : diff > 0 ? $"Sobra de {Money.Brl(diff)}" : $"Falta de {Money.Brl(-diff)}";
        }
    }

    /// <summary>
    /// Returns an empty tone without an expected total. Otherwise the sign of the difference picks
    /// ok, warn or bad, matching the three Preview texts.
    /// </summary>
    public string PreviewTone => Session?.Totals.ExpectedCents is not { } expected ? "" : Cents - expected is var diff && diff == 0 ? "ok" : diff > 0 ? "warn" : "bad";
    /// <summary>
    /// A known difference takes priority over the offline flag. The plain title is used only when
    /// neither is present.
    /// </summary>
    public string ClosedTitle => Closed?.DifferenceCents is { } d ? d == 0 ? "Caixa conferido" : d > 0 ? $"Sobra de {Money.Brl(d)}" : $"Falta de {Money.Brl(-d)}" : Closed?.Offline == true ? "Caixa fechado sem internet" : "Caixa fechado";

    // An explanation shown only for an offline close.
    public string? ClosedOfflineNote => Closed?.Offline == true ? "Fechado pelo computador da loja sem internet. A conferência do caixa (esperado, diferença por forma) é refeita na nuvem quando a conexão voltar, com a hora real do fechamento." : null;

    // One identifier per dialog, so a retried open or movement carries the same request.
    readonly string _requestId = System.Guid.NewGuid().ToString();

    /// <summary>
    /// Open may be sent with a zero change fund. A close needs text in the cash row. Supply and
    /// withdrawal need a positive amount.
    /// </summary>
    bool CanSubmit() => !Busy && (Action == CashAction.Open || (Action == CashAction.Close ? CashRow?.Amount?.Length > 0 : Cents > 0));

    [RelayCommand(CanExecute = nameof(CanSubmit))]
    async Task SubmitAsync()
    {
        Busy = true;
        Error = null;
        // A blank or whitespace-only note is sent as null.
        string? note = Note.Trim() is { Length: > 0 } t ? t : null;
        try
        {
            var result = Action switch
            {
                CashAction.Open => await s.Api.PostAsync("/cash/sessions", new CashOpenInput(_requestId, Cents, note), BelbezaJson.Default.CashOpenInput, BelbezaJson.Default.CashSession).ConfigureAwait(true),
                CashAction.Close => await s.Api.PostAsync($"/cash/sessions/{Session!.Id}/close", CashClose.Build(Counts.ToDictionary(c => c.Method, c => c.Counted), note), BelbezaJson.Default.CashCloseInput, BelbezaJson.Default.CashSession).ConfigureAwait(true),
                _ => await s.Api.PostAsync($"/cash/sessions/{Session!.Id}/movements", new CashMovementInput(_requestId, Action == CashAction.Supply ? "supply" : "withdrawal", Cents, note), BelbezaJson.Default.CashMovementInput, BelbezaJson.Default.CashSession).ConfigureAwait(true)
            };
            // The cash screen is updated before the dialog closes or switches to the result view.
            if (cash is not null) await cash.PerformedAsync(result).ConfigureAwait(true);
            opened?.Invoke(result);
            // A close keeps the dialog open on the result so the conference can be printed
            // without a second round trip; every other action leaves on its own.
            if (Action == CashAction.Close)
            {
                Closed = result;
                // These properties are computed from Closed, so each must be raised by hand for
                // the result view to refresh.
                OnPropertyChanged(nameof(ClosedTitle));
                OnPropertyChanged(nameof(ClosedOfflineNote));
                OnPropertyChanged(nameof(ClosedCounts));
                OnPropertyChanged(nameof(HasClosedCounts));
                OnPropertyChanged(nameof(ShowsLegacyResult));
                OnPropertyChanged(nameof(AuditIssues));
                OnPropertyChanged(nameof(HasAuditIssues));
                OnPropertyChanged(nameof(AuditOk));
                // Awaited here, so Busy stays true until the print attempt ends.
                if (CanPrint) await PrintCloseAsync().ConfigureAwait(true);
            }
            else
            {
                // Started without awaiting, so the dialog closes at once and the outcome arrives
                // later as a notice.
                if (Action == CashAction.Open && CanPrint) PrintOpenAsync(result);
                s.CloseDialog();
            }
        }
        catch (ApiException e) { Error = e.Message; }
        finally { Busy = false; }
    }

    public bool CanPrint => s.Printer.Configured;
    public string PrintLabel => ShowsSystem ? "Imprimir conferência (caixa e sistema)" : "Imprimir resumo para o envelope";

    [ObservableProperty]
    public partial string? PrintMessage { get; private set; }

    // Closes the whole session without a count, for users allowed to do so.
    [RelayCommand]
    async Task SkipCountAsync()
    {
        // This command has no CanExecute, so the busy, session and permission checks are repeated
        // here.
        if (Busy || Session is null || !CanSkipCount) return;
        Busy = true;
        Error = null;
        try
        {
            string? note = Note.Trim() is { Length: > 0 } t ? t : null;
            // SkipCount builds a close body with no per-method counts, only the optional note.
            var result = await s.Api.PostAsync($"/cash/sessions/{Session.Id}/close", CashClose.SkipCount(note), BelbezaJson.Default.CashCloseInput, BelbezaJson.Default.CashSession).ConfigureAwait(true);
            if (cash is not null) await cash.PerformedAsync(result).ConfigureAwait(true);
            opened?.Invoke(result);
            Closed = result;
            OnPropertyChanged(nameof(ClosedTitle));
            OnPropertyChanged(nameof(ClosedOfflineNote));
            OnPropertyChanged(nameof(ClosedCounts));
            OnPropertyChanged(nameof(HasClosedCounts));
            OnPropertyChanged(nameof(ShowsLegacyResult));
            OnPropertyChanged(nameof(AuditIssues));
            OnPropertyChanged(nameof(HasAuditIssues));
            OnPropertyChanged(nameof(AuditOk));
            if (CanPrint) await PrintCloseAsync().ConfigureAwait(true);
        }
        catch (ApiException e) { Error = e.Status == 403 ? "Seu usuário não pode fechar sem conferir." : e.Message; }
        finally { Busy = false; }
    }

    // The opening receipt: not awaited, so the dialog closes without waiting on the printer.
    async Task PrintOpenAsync(CashSession openedSession)
    {
        // A null failure means the receipt printed; otherwise its text is shown in the notice.
        var failure = await s.Printer.PrintCashOpenAsync(openedSession, s.Me?.Company).ConfigureAwait(true);
        s.ShowNotice(failure is null ? "Caixa aberto: comprovante de abertura impresso." : $"Caixa aberto. Comprovante de abertura não impresso: {failure}");
    }

    [RelayCommand]
    async Task PrintCloseAsync()
    {
        // Does nothing until a close result exists, so the print button cannot print an empty
        // summary.
        if (Closed is not { } session) return;
        PrintMessage = "Imprimindo…";
        var failure = await s.Printer.PrintCashCloseAsync(session, s.Me?.Company).ConfigureAwait(true);
        // The printer's failure text replaces the progress message; success shows a fixed
        // confirmation.
        PrintMessage = failure ?? "Resumo impresso.";
    }

    [RelayCommand]
    void Cancel()
    {
        // Ignored while a request runs, so the dialog cannot vanish before its result is handled.
        if (!Busy) s.CloseDialog();
    }
}
