/*
 * Lists receivable or payable finance entries from the API, page by page, together with a summary
 * of totals. FinanceText and EntryListRow turn the API's status and origin codes into display
 * text. Changing Kind, Filter or Query starts LoadAsync, which cancels the load in flight through
 * the shared cts and replaces Rows. LoadMoreAsync appends the next page using the cursor stored in
 * next. It drops its result if a newer load has replaced cts in the meantime. Open and New show
 * entry dialogs and pass this view model to them.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>Telas humanas do que a API guarda em língua de máquina.</summary>
public static class FinanceText
{
    /// <summary>
    /// An unknown code is shown as it came from the API.
    /// </summary>
    public static string Origin(string o) => o switch
    {
        "manual" => "Lançamento manual",
        "sale" => "Venda (fiado)",
        "card" => "Venda no cartão ou vale",
        "purchase" => "Compra a prazo",
        _ => o,
    };

    public static string Method(string m) => m switch
    {
        "cash" => "Dinheiro",
        "pix" => "PIX",
        "card" => "Cartão",
        "transfer" => "Transferência",
        _ => m,
    };
}

/// <summary>Linha da lista, com os dados já mastigados para quem lê de longe.</summary>
public sealed record EntryListRow(FinanceEntryRow R)
{
    public string Description => R.Description;

    /// <summary>
    /// Entries with no party name show where they came from instead.
    /// </summary>
    public string Party => R.PartyName ?? FinanceText.Origin(R.Origin);

    public string Due => Docs.IsoToBr(R.DueDate);

    public string Amount => Money.Brl(R.AmountCents);

    /// <summary>
    /// Paid and canceled entries show a word in place of the remaining balance.
    /// </summary>
    public string Balance => R.Status switch
    {
        "paid" => "Quitada",
        "canceled" => "Cancelada",
        _ => Money.Brl(R.BalanceCents),
    };

    /// <summary>Open, overdue, paid, canceled: a tinta da linha.</summary>
    public string Tone => R.Status is "paid" or "canceled" ? R.Status
        : R.Overdue ? "overdue" : "open";
}

public sealed partial class FinanceViewModel : ObservableObject, IActivatable
{
    /// <summary>
    /// next is the cursor for the following page and is null when there are no more pages. cts
    /// belongs to the newest LoadAsync; LoadMoreAsync also compares against it to detect a reload.
    /// </summary>
    string next;
    CancellationTokenSource cts;

    public FinanceViewModel(AppServices s)
    {
        Services = s;
        Rows = new();
        // The backing fields are assigned directly, so the change hooks do not start loads during
        // construction. The first load comes from Activated.
        kind = "receivable";
        filter = "open";
        query = "";
    }

    public AppServices Services { get; }
    public ObservableCollection<EntryListRow> Rows { get; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsReceivable), nameof(SettledLabel), nameof(NewLabel))]
    string kind;

    [ObservableProperty] string filter;
    [ObservableProperty] string query;
    [ObservableProperty] public partial FinanceSummary Summary { get; private set; }
    [ObservableProperty] public partial bool HasMore { get; private set; }
    [ObservableProperty] public partial string Error { get; private set; }

    public bool IsReceivable => Kind == "receivable";

    /// <summary>
    /// With no user, the lifted comparison against null is false, so editing is denied.
    /// </summary>
    public bool CanEdit => Services.Me?.Level("finance") >= 2;

    public string SettledLabel => IsReceivable ? "Recebido no mês" : "Pago no mês";

    public string NewLabel => IsReceivable ? "Nova conta a receber" : "Nova conta a pagar";

    /// <summary>
    /// A dash is shown until a page brings a summary.
    /// </summary>
    public string SumOpen => Summary is { } s ? Money.Brl(s.OpenCents) : "—";
    public string SumOverdue => Summary is { } s ? Money.Brl(s.OverdueCents) : "—";
    public string SumSoon => Summary is { } s ? Money.Brl(s.DueSoonCents) : "—";
    public string SumSettled => Summary is { } s ? Money.Brl(s.SettledMonthCents) : "—";

    /// <summary>
    /// The load is not awaited; LoadAsync handles cancellation and API errors itself.
    /// </summary>
    public void Activated() => LoadAsync();

    /// <summary>
    /// The query is trimmed, and a blank one is sent as null. The first page passes a null cursor.
    /// </summary>
    string ListPath(string cursor) => "/finance/entries" + BelbezaApi.Query(
        ("kind", Kind), ("filter", Filter), ("q", Query.Trim() is { Length: > 0 } ? Query.Trim() : null), ("cursor", cursor));

    /// <summary>Os filtros recarregam do zero; a busca espera a digitação assentar.</summary>
    public async Task LoadAsync(int delayMs = 0)
    {
        // Cancelling the previous source stops an older load from writing rows after this one. The
        // local mine still refers to this load's own source after cts is replaced.
        cts?.Cancel();
        CancellationTokenSource mine = cts = new CancellationTokenSource();
        try
        {
            // Each keystroke restarts the 300 ms wait and cancels the earlier one. Typing "abc"
            // quickly therefore fetches only "abc".
            if (delayMs > 0) await Task.Delay(delayMs, mine.Token);
            FinanceEntryPage page = await Services.Api.GetAsync(ListPath(null), BelbezaJson.Default.FinanceEntryPage, mine.Token);
            // Checked again because a newer load may have cancelled this one after the response
            // arrived.
            if (mine.IsCancellationRequested) return;
            Rows.Clear();
            foreach (FinanceEntryRow r in page.Rows) Rows.Add(new EntryListRow(r));
            next = page.Next;
            HasMore = next is not null;
            // A page without a summary keeps the totals already shown.
            Summary = page.Summary ?? Summary;
            Error = null;
        }
        catch (OperationCanceledException) { }
        catch (ApiException ex)
        {
            // A permission message from Denied.Of takes precedence. Otherwise the offline text or
            // the API message is shown.
            Error = Denied.Of(Services, ex, Route.Finance) ?? (ex.Offline ? "Sem internet: o financeiro aparece quando a conexão voltar." : ex.Message);
        }
    }

    [RelayCommand]
    async Task LoadMoreAsync()
    {
        if (next is null) return;
        // This records which load the current rows came from.
        CancellationTokenSource mine = cts;
        try
        {
            // No cancellation token; a load that starts during this request replaces cts, and then
            // these rows belong to the old query and are dropped.
            FinanceEntryPage page = await Services.Api.GetAsync(ListPath(next), BelbezaJson.Default.FinanceEntryPage);
            if (mine != cts) return;
            foreach (FinanceEntryRow r in page.Rows) Rows.Add(new EntryListRow(r));
            next = page.Next;
            HasMore = next is not null;
        }
        catch (ApiException ex) { Error = ex.Message; }
    }

    [RelayCommand]
    void Open(EntryListRow row)
    {
        // A null row is ignored. The dialog receives the entry id and this view model.
        if (row is not null) Services.ShowDialog(new EntryViewModel(Services, this, row.R.Id));
    }

    [RelayCommand]
    void New()
    {
        // Users below finance level 2 cannot create entries. The new entry starts with the current
        // Kind.
        if (!CanEdit) return;
        Services.ShowDialog(new NewEntryViewModel(Services, this, Kind));
    }

    /// <summary>
    /// Rows and the cursor are replaced, not appended, so a stale next page cannot mix with a new
    /// filter.
    /// </summary>
    partial void OnKindChanged(string value) => LoadAsync();

    partial void OnFilterChanged(string value) => LoadAsync();

    partial void OnQueryChanged(string value) => LoadAsync(delayMs: 300);

    /// <summary>
    /// The Sum properties are computed from Summary and have no notifications of their own, so all
    /// four are raised here.
    /// </summary>
    partial void OnSummaryChanged(FinanceSummary value)
    {
        OnPropertyChanged(nameof(SumOpen)); OnPropertyChanged(nameof(SumOverdue));
        OnPropertyChanged(nameof(SumSoon)); OnPropertyChanged(nameof(SumSettled));
    }
}
