/*
 * View models and row records for the stock tab and the dialog of rejected hub operations.
 * InventoryViewModel builds list URLs from its search text and filter and loads stock pages from
 * the API, following server cursors for more rows and keeping the summary counts. The purchases
 * list loads separately, and only while it is shown. Item sheet and new purchase dialogs receive
 * this view model, and Replace swaps an edited row into the loaded list by product id.
 * HubRejectedViewModel formats each rejected operation in São Paulo time and calls the supplied
 * callback after each successful acknowledge.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// The rejected hub operations: acknowledging removes the row only after the service
/// succeeds - a failed acknowledge keeps it on screen.
/// </summary>
public sealed partial class HubRejectedViewModel : ObservableObject
{
    public ObservableCollection<HubRejectedRow> Items { get; } = [];
    /// <summary>
    /// Computed from Items, so it raises no change notice of its own; DismissAsync raises one after
    /// each removal.
    /// </summary>
    public bool Empty => Items.Count == 0;
    private readonly AppServices _s;
    /// <summary>
    /// Invoked once per dismissed row, after the row is gone, so the owner can refresh what depends
    /// on the rejected list.
    /// </summary>
    private readonly Action _changed;

    public HubRejectedViewModel(AppServices s, IEnumerable<global::Belbeza.Core.Hub.HubRejectedView> rejected, Action changed)
    {
        _s = s;
        _changed = changed;
        // Times are converted to São Paulo and formatted with the invariant culture, so the text
        // does not depend on the machine's time zone or culture settings.
        foreach (var r in rejected)
            Items.Add(new(r.OpId, TimeZoneInfo.ConvertTime(r.At, global::Belbeza.Core.Sales.Payments.SaoPaulo)
                .ToString("dd/MM/yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture), r.Operator, r.What, r.Reason));
    }

    [RelayCommand]
    private async Task DismissAsync(HubRejectedRow? row)
    {
        if (row is null) return;
        // ConfigureAwait(true) resumes on the captured context, where the bound Items collection
        // is changed.
        await _s.Hub.AcknowledgeAsync(row.OpId).ConfigureAwait(true);
        Items.Remove(row);
        OnPropertyChanged(nameof(Empty));
        _changed();
    }

    [RelayCommand]
    private void Close() => _s.CloseDialog();
}

/// <summary>
/// Quantities and stock text. Quantities reach <c>Money.FormatQuantity</c> as thousandths.
/// </summary>
public static class StockText
{
    public static string Qty(double q)
    {
        // Quantities become whole thousandths before formatting: 1.5 gives 1500, and 2.3456 gives
        // 2345.6, which rounds to 2346.
        long k = (long)Math.Round(q * 1000);
        // The sign is added separately because FormatQuantity receives the absolute value: -0.25
        // gives k = -250, so the result is "-" plus the text for 250.
        return (k < 0 ? "-" : "") + Money.FormatQuantity(Math.Abs(k));
    }

    /// <summary>
    /// Maps movement kind codes to Portuguese labels; an unknown code is shown as it arrived.
    /// </summary>
    public static string Kind(string k) => k switch
    {
        "in" => "Entrada", "out" => "Saída", "adjust" => "Balanço",
        "sale" => "Venda", "sale_cancel" => "Venda cancelada", "purchase" => "Compra",
        _ => k,
    };
}

/// <summary>
/// Stock list row. The status stays as the server sent it.
/// </summary>
public sealed record StockListRow(StockRow R)
{
    public string Description => R.Description;
    public string Code => R.Gtin is null ? R.Code : $"{R.Code} · {R.Gtin}";
    public string Quantity => StockText.Qty(R.Quantity);
    /// <summary>
    /// A missing minimum or cost shows an em dash rather than zero.
    /// </summary>
    public string Min => R.MinQuantity is { } m ? StockText.Qty(m) : "—";
    public string Cost => R.CostCents is { } c ? Money.Brl(c) : "—";
    public string Value => Money.Brl(R.ValueCents);
    public string Status => R.Status;
}

/// <summary>
/// Stock tab: the list with its own search and filter, the summary counts the server returns
/// with a page, and the purchases list.
/// </summary>
public sealed partial class InventoryViewModel : ObservableObject, IActivatable
{
    public AppServices Services { get; }
    public ObservableCollection<StockListRow> Rows { get; } = [];
    public ObservableCollection<PurchaseListRow> Purchases { get; } = [];

    [ObservableProperty]
    private bool _showPurchases;
    [ObservableProperty]
    private string _query = "";
    [ObservableProperty]
    private string _filter = "all";
    [ObservableProperty]
    public partial StockSummary? Summary { get; private set; }
    [ObservableProperty]
    public partial bool HasMore { get; private set; }
    [ObservableProperty]
    public partial bool PurchasesMore { get; private set; }
    [ObservableProperty]
    public partial string? Error { get; private set; }

    /// <summary>
    /// Server cursors for the next stock and purchase pages; null means no further page.
    /// </summary>
    private string? _next, _purchasesNext;
    /// <summary>
    /// Belongs to the most recent LoadAsync; each new load cancels it and replaces it.
    /// </summary>
    private CancellationTokenSource? _cts;

    public InventoryViewModel(AppServices s) => Services = s;

    /// <summary>New purchases need inventory level 2.</summary>
    public bool CanMove => (Services.Me?.Level("inventory") ?? 0) >= 2;

    /// <summary>
    /// These four strings show an em dash until a summary arrives.
    /// </summary>
    public string SummaryProducts => Summary?.Products.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "—";
    public string SummaryValue => Summary is not null ? Money.Brl(Summary.ValueCents) : "—";
    public string SummaryLow => Summary?.Low.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "—";
    public string SummaryOut => Summary?.Out.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "—";

    // --- navigation (IActivatable) ---------------------------------------------------------

    public void Activated()
    {
        _ = LoadAsync();
        // The purchases list reloads only when it is visible; otherwise it waits for
        // OnShowPurchasesChanged.
        if (ShowPurchases) _ = LoadPurchasesAsync();
    }

    // --- stock -----------------------------------------------------------------------------

    partial void OnShowPurchasesChanged(bool value)
    {
        // Turning purchases off keeps the loaded list as it is.
        if (value) _ = LoadPurchasesAsync();
    }

    /// <summary>
    /// Each keystroke cancels the pending 250 ms delay, so only a pause in typing reaches the
    /// server. A filter change reloads at once.
    /// </summary>
    partial void OnQueryChanged(string value) => _ = LoadAsync(250);
    partial void OnFilterChanged(string value) => _ = LoadAsync();
    partial void OnSummaryChanged(StockSummary? value)
    {
        // The summary strings are computed, so each needs its own change notice when Summary
        // changes.
        OnPropertyChanged(nameof(SummaryProducts)); OnPropertyChanged(nameof(SummaryValue));
        OnPropertyChanged(nameof(SummaryLow)); OnPropertyChanged(nameof(SummaryOut));
    }

    private string ListPath(string? cursor)
    {
        // An empty trimmed query is passed as null; sort is always by description.
        var q = Query.Trim();
        return "/inventory" + BelbezaApi.Query(
            ("q", q.Length > 0 ? q : null),
            ("filter", Filter),
            ("sort", "description"),
            ("cursor", cursor));
    }

    /// <summary>
    /// Reloads the first page, cancelling any earlier load still running.
    /// </summary>
    public async Task LoadAsync(int delayMs = 0)
    {
        _cts?.Cancel();
        // The local copy keeps this load bound to its own token after a newer load replaces _cts.
        var cts = _cts = new CancellationTokenSource();
        try
        {
            if (delayMs > 0) await Task.Delay(delayMs, cts.Token).ConfigureAwait(true);
            var page = await Services.Api
                .GetAsync<StockPage>(ListPath(null), BelbezaJson.Default.StockPage, cts.Token)
                .ConfigureAwait(true);
            // A newer load may cancel this one while the response is in flight; returning here
            // stops an older page from overwriting newer rows.
            if (cts.IsCancellationRequested) return;
            Rows.Clear();
            foreach (var r in page.Rows) Rows.Add(new(r));
            _next = page.Next; HasMore = _next is not null;
            if (page.Summary is not null) Summary = page.Summary;
            Error = null;
        }
        catch (OperationCanceledException) { }
        catch (ApiException ex)
        {
            // A message from Denied.Of wins; otherwise offline gets a fixed Portuguese message and
            // anything else shows the API message.
            Error = Denied.Of(Services, ex, Route.Inventory)
                ?? (ex.Offline ? "Sem internet: o estoque aparece quando a conexão voltar." : ex.Message);
        }
    }

    [RelayCommand]
    private async Task LoadMoreAsync()
    {
        if (_next is null) return;
        try
        {
            // Appends the next page without a token and leaves Summary unchanged.
            var page = await Services.Api
                .GetAsync<StockPage>(ListPath(_next), BelbezaJson.Default.StockPage)
                .ConfigureAwait(true);
            foreach (var r in page.Rows) Rows.Add(new(r));
            _next = page.Next; HasMore = _next is not null;
        }
        catch (ApiException ex) { Error = ex.Message; }
    }

    // --- purchases -------------------------------------------------------------------------

    public async Task LoadPurchasesAsync(string? cursor = null)
    {
        try
        {
            var page = await Services.Api
                .GetAsync<PurchasePage>("/inventory/purchases" + BelbezaApi.Query(("cursor", cursor)),
                    BelbezaJson.Default.PurchasePage)
                .ConfigureAwait(true);
            // A null cursor means the first page, so the list is cleared; a cursor appends.
            if (cursor is null) Purchases.Clear();
            foreach (var r in page.Rows) Purchases.Add(new(r));
            _purchasesNext = page.Next; PurchasesMore = _purchasesNext is not null;
        }
        catch (ApiException ex)
        {
            Error = Denied.Of(Services, ex, Route.Inventory)
                ?? (ex.Offline ? "Sem internet: as compras aparecem quando a conexão voltar." : ex.Message);
        }
    }

    [RelayCommand]
    private Task MorePurchasesAsync() =>
        _purchasesNext is null ? Task.CompletedTask : LoadPurchasesAsync(_purchasesNext);

    // --- item sheet and edit ---------------------------------------------------------------

    [RelayCommand]
    private void Open(StockListRow? row)
    {
        // The sheet gets this view model and the row's StockRow.
        if (row is not null) Services.ShowDialog(new StockSheetViewModel(Services, this, row.R));
    }

    [RelayCommand]
    private void NewPurchase()
    {
        // CanMove is checked again here, so the command does nothing below level 2.
        if (CanMove) Services.ShowDialog(new PurchaseEditorViewModel(Services, this));
    }

    /// <summary>Replaces an edited row in the loaded list.</summary>
    internal void Replace(StockRow row)
    {
        // Every loaded row with a matching product id is replaced by a new wrapper; if none match,
        // nothing changes.
        for (int i = 0; i < Rows.Count; i++)
            if (Rows[i].R.ProductId == row.ProductId) Rows[i] = new(row);
    }
}

/// <summary>
/// Purchase list row built from the server's preview.
/// </summary>
public sealed record PurchaseListRow(PurchaseRow R)
{
    /// <summary>
    /// Pads to five digits: number 42 shows as "C00042".
    /// </summary>
    public string Number => $"C{R.Number:00000}";
    public string When => SaleListRow.At(R.CreatedAt, "dd/MM/yyyy HH:mm");
    public string Supplier => R.SupplierName ?? "Sem fornecedor";
    public string Invoice => R.InvoiceNumber is null ? "" : "NF " + R.InvoiceNumber;
    /// <summary>
    /// One entry per item, with the quantity, then "×", then the description, joined by a middle
    /// dot; null Items gives an empty string.
    /// </summary>
    public string Items => string.Join(" · ",
        (R.Items ?? System.Array.Empty<PurchaseItemPreview>()).Select(i => $"{StockText.Qty(i.Quantity)}× {i.Description}"));
    public string Total => Money.Brl(R.TotalCents);
}
