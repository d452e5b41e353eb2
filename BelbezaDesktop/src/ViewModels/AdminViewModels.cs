/*
 * Backs two admin screens: a purchase entry dialog and the network printer cards.
 * PurchaseEditorViewModel gathers a supplier, an invoice number, an optional due date and product
 * lines, keeping TotalText and SaveCommand in step through Recalc. Saving posts one purchase,
 * reloads the owning InventoryViewModel's purchases and first page, then closes the dialog.
 * NetPrinterCard turns a network printer entry into status texts and a fallback list, and passes
 * only user-made fallback changes to its callback.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Kitchen;
using Belbeza.Core.Kitchen.Network;
using Belbeza.Core.Data;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

// ============================================================================
// Entrada de mercadoria (fornecedor · NF · custo atualiza o preço de custo)
// ============================================================================
public sealed partial class PurchaseEditorViewModel : ObservableObject
{
    private readonly AppServices _s;
    private readonly InventoryViewModel _owner;
    /// <summary>
    /// Holds the token of the latest supplier search, so each new query can cancel the one before
    /// it.
    /// </summary>
    private CancellationTokenSource? _cts;
    /// <summary>
    /// Created once per editor, so every save attempt from this dialog, including a retry after an
    /// error, sends the same id.
    /// </summary>
    private readonly string _requestId = Guid.NewGuid().ToString();

    public ObservableCollection<PurchaseLineViewModel> Lines { get; } = new();
    public ObservableCollection<LocalProduct> ProductResults { get; } = new();
    public ObservableCollection<CustomerOption> SupplierResults { get; } = new();

    [ObservableProperty] private string productQuery = "";
    [ObservableProperty] private string supplierQuery = "";
    [ObservableProperty, NotifyPropertyChangedFor(nameof(SupplierName))]
    private CustomerOption? supplier;
    [ObservableProperty] private string invoice = "";
    [ObservableProperty] private bool onTerm;
    /// <summary>
    /// Defaults to 30 days after Payments.TodaySp.
    /// </summary>
    [ObservableProperty] private string dueDate = Docs.FormatDateBr(Payments.TodaySp().AddDays(30));
    [ObservableProperty] private bool updateCost = true;
    [ObservableProperty] private string totalText = Money.Brl(0);
    /// <summary>
    /// Re-evaluates SaveCommand so it is disabled while a save is running.
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))] private bool busy;
    [ObservableProperty] private string? error;

    public PurchaseEditorViewModel(AppServices s, InventoryViewModel owner)
    {
        _s = s;
        _owner = owner;
    }

    public string SupplierName => Supplier?.TradeName ?? Supplier?.Name ?? "Sem fornecedor";
    /// <summary>Atualizar custo exige nível 2 em "products".</summary>
    public bool CanUpdateCost => (_s.Me?.Level("products") ?? 0) >= 2;

    partial void OnProductQueryChanged(string value) => _ = SearchProductsAsync();
    partial void OnSupplierQueryChanged(string value) => _ = SearchSuppliersAsync();
    partial void OnDueDateChanged(string value)
    {
        var masked = Docs.MaskDate(value);
        // Assigns only when the mask changed the text.
        if (masked != value) DueDate = masked;
    }

    /// <summary>
    /// Runs on every keystroke with no delay or cancellation; the old results are cleared before
    /// the request starts.
    /// </summary>
    private async Task SearchProductsAsync()
    {
        ProductResults.Clear();
        var q = ProductQuery.Trim();
        if (q.Length == 0) return;
        var page = await _s.Products.SearchAsync(ProductQuery, false, 8);
        foreach (var p in page) ProductResults.Add(p);
    }

    private async Task SearchSuppliersAsync()
    {
        _cts?.Cancel();
        var cts = _cts = new CancellationTokenSource();
        try
        {
            // Waits 250 ms so fast typing sends one request; a newer query cancels this one during
            // the delay or the request.
            await Task.Delay(250, cts.Token);
            var page = await _s.Api.GetAsync($"/suppliers/picker{BelbezaApi.Query(("q", SupplierQuery.Trim()))}",
                BelbezaJson.Default.CustomerPickerPage, cts.Token);
            SupplierResults.Clear();
            // Shows at most six suppliers.
            foreach (var r in page.Rows.Take(6)) SupplierResults.Add(r);
        }
        catch (OperationCanceledException) { }
        catch (ApiException ex) { Error = ex.Message; }
    }

    [RelayCommand]
    private void PickSupplier(CustomerOption s)
    {
        Supplier = s;
        SupplierResults.Clear();
        SupplierQuery = "";
    }

    [RelayCommand]
    private void AddProduct(LocalProduct? p)
    {
        // A product already in the list is not added again, so each product has at most one line.
        if (p is null || Lines.Any(l => l.Product.Id == p.Id)) return;
        Lines.Add(new PurchaseLineViewModel(this, p));
        ProductQuery = "";
        Recalc();
    }

    internal void RemoveLine(PurchaseLineViewModel l)
    {
        Lines.Remove(l);
        Recalc();
    }

    internal void Recalc()
    {
        // Sums the line totals in cents; for example, lines of 1500 and 250 cents show
        // Money.Brl(1750).
        TotalText = Money.Brl(Lines.Sum(l => l.TotalCents));
        // CanSave reads Lines, which does not raise property changes, so the command is refreshed
        // here.
        SaveCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// A line with a missing or zero quantity blocks saving.
    /// </summary>
    private bool CanSave => !Busy && Lines.Count > 0 && Lines.All(l => l.QtyMilli > 0);

    [RelayCommand(CanExecute = nameof(CanSave))]
    private async Task SaveAsync()
    {
        Busy = true;
        Error = null;
        try
        {
            // QtyMilli is in thousandths, so 1500 is sent as 1.5; a cost that does not parse is
            // sent as 0 cents.
            var items = Lines.Select(l => new PurchaseItemInput(
                    l.Product.Id, l.QtyMilli!.Value / 1000d,
                    Money.MaskToCents(l.UnitCost) ?? 0, 0))
                .ToList();
            // The cost update is requested only when the user asked for it and also has level 2. A
            // due date is sent only for purchases on term.
            await _s.Api.PostAsync(
                "/inventory/purchases",
                new PurchaseInput(_requestId,
                    Supplier?.Id,
                    Invoice.Trim() is { Length: > 0 } inv ? inv : null,
                    null,
                    UpdateCost && CanUpdateCost,
                    OnTerm ? Docs.ToIso(Docs.ParseDateBr(DueDate)!.Value) : null,
                    items),
                BelbezaJson.Default.PurchaseInput, BelbezaJson.Default.Purchase);

            // Reloads the lists before closing. On an ApiException the dialog stays open and shows
            // Error.
            await _owner.LoadPurchasesAsync(null);
            await _owner.LoadAsync(0);
            _s.CloseDialog();
        }
        catch (ApiException ex) { Error = ex.Message; }
        finally { Busy = false; }
    }

    [RelayCommand]
    private void Cancel()
    {
        // Ignored while a save is running.
        if (!Busy) _s.CloseDialog();
    }
}


/// <summary>Opções do dropdown "Se cair, imprime por outra de rede".</summary>
public sealed record NetFallbackOption(string? Key, string Name)
{
    /// <summary>
    /// The dropdown shows the name.
    /// </summary>
    public override string ToString() => Name;
}

/// <summary>Um card de "Impressoras de rede"; a troca da reserva é avisada pelo callback.</summary>
public sealed partial class NetPrinterCard : ObservableObject
{
    private readonly Action<NetPrinterCard, string?>? _fallbackChanged;
    private bool _loading;
    [ObservableProperty] private NetFallbackOption? selectedFallback;

    public NetPrinterCard(NetPrinterEntry entry, StorePrinterCard? store,
        IReadOnlyList<NetPrinterEntry> all, bool canEdit,
        Action<NetPrinterCard, string?>? fallbackChanged)
    {
        Entry = entry;
        Store = store;
        CanEdit = canEdit;
        _fallbackChanged = fallbackChanged;
        // Online true, false or null maps to the dot colour key "ok", "down" or "unknown".
        Status = entry.Online switch { true => "ok", false => "down", null => "unknown" };
        StatusText = entry.Online switch
        {
            true => "Ligada",
            false => entry.LastSeenAt is { } seen
                ? $"Sem resposta (último sinal {Belbeza.Core.Kitchen.KitchenTiming.Sp(seen).ToString("dd/MM HH:mm", System.Globalization.CultureInfo.InvariantCulture)})"
                : "Sem resposta",
            null => "Ainda não conferida",
        };
        // The last error is shown only when the printer is known to be offline.
        if (entry.Online is false && entry.LastError is { } err) Problem = err;

        // The first option means no fallback (null key); the printer itself is left out of its own
        // list.
        var options = new List<NetFallbackOption> { new(null, "Sem reserva") };
        options.AddRange(all.Where(e => e.LocalKey != entry.LocalKey)
            .Select(e => new NetFallbackOption(e.LocalKey, e.Name)));
        FallbackOptions = options;
        // Prevents the first selection from reaching the callback; an unknown FallbackKey falls
        // back to "Sem reserva".
        _loading = true;
        SelectedFallback = options.FirstOrDefault(o => o.Key == entry.FallbackKey) ?? options[0];
        _loading = false;
    }

    public NetPrinterEntry Entry { get; }
    public StorePrinterCard? Store { get; }
    public bool CanEdit { get; }
    public string Key => Entry.LocalKey;
    public string Name => Entry.Name;
    /// <summary>"ok" / "down" / "unknown" — cor do bolinha.</summary>
    public string Status { get; }
    public string StatusText { get; }
    /// <summary>Problema visível (última falha) — vira o texto vermelho do card.</summary>
    public string? Problem { get; }
    /// <summary>
    /// Joins address, MAC in upper case (or a note that the IP is used), model name and paper width
    /// in mm.
    /// </summary>
    public string Details =>
        $"{Entry.Address}" +
        $" · {(Entry.Mac is { } mac ? "MAC " + mac.ToUpperInvariant() : "sem MAC (pelo IP)")}" +
        $" · {Entry.Model.DisplayName}" +
        $" · {Entry.PaperMm.ToString(System.Globalization.CultureInfo.InvariantCulture)} mm";
    /// <summary>Linha dos setores ligados; sem setor, um aviso.</summary>
    public string SectorsText =>
        Store is { Printer.SectorIds.Count: > 0 } s
            ? "Setores: " + string.Join(", ", s.Sectors.Where(c => c.On).Select(c => c.Name))
            : "Nenhum setor ligado (ligue no quadro acima).";
    public IReadOnlyList<NetFallbackOption> FallbackOptions { get; }

    partial void OnSelectedFallbackChanged(NetFallbackOption? value)
    {
        // Only the user's changes on an editable card reach the callback, with the chosen key or
        // null.
        if (!_loading && CanEdit) _fallbackChanged?.Invoke(this, value?.Key);
    }
}
