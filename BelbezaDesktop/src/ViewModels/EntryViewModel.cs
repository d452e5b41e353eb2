/*
 * Backs a dialog that shows one financial entry and its recorded settlements, and offers forms to
 * settle or cancel it. The constructor starts loading the entry without waiting for it. Every
 * server response, whether from load, settle or cancel, goes through Apply, which replaces Entry,
 * prefills the amount with the open balance, rebuilds the settlement rows and tells the UI that
 * everything changed. Settle and cancel set Busy while a request runs, then reload the owning
 * finance list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// Uma baixa já registrada (venda, cartão ou lançamento manual).
public sealed record SettlementRow(FinanceSettlement S)
{
    /// <summary>
    /// Joins the paid date, the method name, a "(caixa)" marker only when InCash is true, and who
    /// recorded it, separated by middle dots.
    /// </summary>
    public string Label
        => $"{Docs.IsoToBr(S.PaidOn)} · {FinanceText.Method(S.Method)}{(S.InCash ? " (caixa)" : "")} · {S.CreatedByName}";
    public string Amount => Money.Brl(S.AmountCents);
}

/// Detalhe + baixa (recebimento/pagamento) de um lançamento financeiro.
/// Os `await` de rede retomam no contexto da UI.
public sealed partial class EntryViewModel : ObservableObject
{
    private readonly AppServices _s;
    private readonly FinanceViewModel _owner;

    // Ids estáveis por intenção: transporte ruim → o servidor deduplica.
    private string _requestId = Guid.NewGuid().ToString();

    private List<ChipOption>? _methods;

    public EntryViewModel(AppServices s, FinanceViewModel owner, string id)
    {
        _s = s;
        _owner = owner;
        // Fire-and-forget: the dialog opens empty and fills in once LoadAsync reaches Apply; only
        // an ApiException becomes Error.
        _ = LoadAsync(id);
    }

    /// Os quatro meios de baixa.
    private static readonly string[] SettleMethods = { "cash", "pix", "card", "transfer" };
    public IReadOnlyList<ChipOption> Methods
        => _methods ??= SettleMethods.Select(m => new ChipOption(m, FinanceText.Method(m), () => Method, v => Method = v)).ToList();

    [ObservableProperty] public partial FinanceEntry? Entry { get; private set; }
    public ObservableCollection<SettlementRow> Settlements { get; } = new();

    // Baixa.
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SettleCommand))] private string amount = "";
    [ObservableProperty] private string method = "pix";
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SettleCommand))] private string paidOn = Docs.FormatDateBr(Payments.TodaySp());

    // Cancelamento (lançamentos manuais).
    [ObservableProperty] private string cancelReason = "";

    public bool IsOpen => Entry is { Status: "open" };
    public bool CanSettle => IsOpen && _owner.CanEdit;
    /// <summary>
    /// Only open manual entries with nothing paid may be canceled, and only by a user whose finance
    /// level is at least 3; with no user, the level counts as 0.
    /// </summary>
    public bool CanCancel => Entry is { Origin: "manual", PaidCents: 0, Status: "open" } && (_s.Me?.Level("finance") ?? 0) >= 3;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SettleCommand))] public partial bool Busy { get; private set; }
    [ObservableProperty] public partial string? Error { get; private set; }
    [ObservableProperty] public partial string? Info { get; private set; }

    public string Title => Entry is null ? "Lançamento" : Entry is { Kind: "receivable" } ? "Conta a receber" : "Conta a pagar";
    public string SettleLabel => Entry?.Kind == "payable" ? "Registrar pagamento" : "Registrar recebimento";
    public string AmountText => Entry is { } e ? Money.Brl(e.AmountCents) : "";
    public string BalanceText => Entry is { } e ? Money.Brl(e.BalanceCents) : "";
    public string DueText => Entry is { } e ? Docs.IsoToBr(e.DueDate) + (e.Overdue && IsOpen ? " · vencida" : "") : "";
    public string OriginText => Entry is { } e ? FinanceText.Origin(e.Origin) + (e.PartyName != null ? " · " + e.PartyName : "") : "";
    /// <summary>
    /// Checked in order: paid, then canceled with its reason, then partial when any cents are paid,
    /// else open.
    /// </summary>
    public string StatusText => Entry is { } e
        ? e.Status == "paid" ? "Quitada"
        : e.Status == "canceled" ? "Cancelada: " + e.CancelReason
        : e.PaidCents > 0 ? "Baixa parcial"
        : "Em aberto"
        : "Em aberto";

    partial void OnAmountChanged(string value)
    {
        var masked = Money.MaskMoney(value);
        // Writing the masked text re-enters this handler with it; the inequality check ends that
        // loop once the mask returns its input unchanged.
        if (masked != value) Amount = masked;
    }
    partial void OnMethodChanged(string value)
    {
        foreach (var c in Methods) c.Refresh();
    }
    partial void OnPaidOnChanged(string value)
    {
        var masked = Docs.MaskDate(value);
        // Same re-entry guard as for Amount, applied to the typed date.
        if (masked != value) PaidOn = masked;
    }

    private async Task LoadAsync(string id)
    {
        try
        {
            var e = await _s.Api.GetAsync<FinanceEntry>(
                "/finance/entries/" + id, BelbezaJson.Default.FinanceEntry).ConfigureAwait(true);
            Apply(e);
        }
        catch (ApiException ex) { Error = ex.Message; }
    }

    private void Apply(FinanceEntry e)
    {
        Entry = e;
        // Prefills the whole remaining balance, e.g. 15000 open of 20000 cents gives 15000; a zero
        // balance passes null instead.
        Amount = Money.CentsToMask(e.BalanceCents > 0 ? e.BalanceCents : null);
        Settlements.Clear();
        foreach (var x in e.Settlements ?? Array.Empty<FinanceSettlement>()) Settlements.Add(new SettlementRow(x));
        // An empty name signals that every property changed, so derived texts and flags such as
        // Title, IsOpen and CanCancel are re-read.
        OnPropertyChanged(string.Empty);
        // Needed because CanSettle depends on Entry, which, unlike Amount, PaidOn and Busy, raises
        // no can-execute notification by itself.
        SettleCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// The command runs only when the amount parses above zero and the date parses, which is why
    /// SettleAsync can use ! on both.
    /// </summary>
    private bool CanSettleNow => CanSettle && !Busy && Money.MaskToCents(Amount) > 0 && Docs.ParseDateBr(PaidOn) is not null;

    [RelayCommand(CanExecute = nameof(CanSettleNow))]
    private async Task SettleAsync()
    {
        Busy = true; Error = null;
        try
        {
            var body = new SettlementInput(_requestId,
                Money.MaskToCents(Amount)!.Value, Method,
                Docs.ToIso(Docs.ParseDateBr(PaidOn)!.Value), null);
            var updated = await _s.Api.PostAsync<SettlementInput, FinanceEntry>(
                "/finance/entries/" + Entry!.Id + "/settle", body,
                BelbezaJson.Default.SettlementInput, BelbezaJson.Default.FinanceEntry).ConfigureAwait(true);
            Apply(updated);
            _requestId = Guid.NewGuid().ToString();   // próxima baixa, id novo
            Info = "Baixa registrada.";
            await _owner.LoadAsync(0);
        }
        catch (ApiException ex) { Error = ex.Message; }
        finally { Busy = false; }
    }

    [RelayCommand]
    private async Task CancelEntryAsync()
    {
        var reason = CancelReason.Trim();
        // The reason is trimmed first, so "  ab " counts as 2 letters and is rejected before any
        // request.
        if (reason.Length < 3) { Error = "Informe o motivo do cancelamento (mínimo 3 letras)."; return; }
        Busy = true; Error = null;
        try
        {
            var updated = await _s.Api.PostAsync<EntryCancelInput, FinanceEntry>(
                "/finance/entries/" + Entry!.Id + "/cancel", new EntryCancelInput(reason),
                BelbezaJson.Default.EntryCancelInput, BelbezaJson.Default.FinanceEntry).ConfigureAwait(true);
            Apply(updated);
            Info = "Lançamento cancelado.";
            await _owner.LoadAsync(0);
        }
        catch (ApiException ex) { Error = ex.Message; }
        finally { Busy = false; }
    }

    [RelayCommand]
    private void Close()
    {
        // Ignored while a settle or cancel request runs, so the dialog stays open until that
        // result is applied.
        if (!Busy) _s.CloseDialog();
    }
}
