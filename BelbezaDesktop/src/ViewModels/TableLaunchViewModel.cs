/*
 * Drives the dialog that adds products to a table account. It loads root categories as filter
 * tiles and runs a cancellable product search whenever the query or category changes; while the
 * user types, each search waits 120 ms first. Each added product goes through a notes prompt, plus
 * a weight prompt for weighed items, before a cart row is merged or appended. Sending posts the
 * whole cart as one launch under a request id that is replaced only after a successful send.
 */
using System.Collections.ObjectModel; using CommunityToolkit.Mvvm.ComponentModel; using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.Sqlite;
using Belbeza.Core.Api; using Belbeza.Core.Data; using Belbeza.Core.Sales; using Belbeza.Desktop.Services;
namespace Belbeza.Desktop.ViewModels;


/// <summary>
/// Desktop launch WITH product filter chips. Same fast cache search underneath; categories
/// are loaded from the synced product catalogue.
/// </summary>
public sealed partial class TableLaunchViewModel : ObservableObject, IWideDialog {
    private readonly AppServices _s;
    private readonly TablesViewModel _owner;
    private readonly TableAccount _account;
    /// <summary>
    /// Failed sends keep this id, so pressing Send again after an error resubmits with the same
    /// key.
    /// </summary>
    private string _requestId = Guid.NewGuid().ToString(); // stable across retries of THIS launch
    private CancellationTokenSource? _cts;
    /// <summary>
    /// Built once on first read from the account's launches and then cached; later changes to the
    /// account are not reflected.
    /// </summary>
    private IReadOnlyList<TableLaunchLine>? _launched;

    internal TableLaunchViewModel(AppServices s, TablesViewModel owner, TableAccount account,
        TableWaiterResolved? waiter = null) {
        _s = s; _owner = owner; _account = account;
        // Not awaited: the tiles appear when loading ends, and HasCategories is raised at that
        // point.
        _ = LoadCategoriesAsync();
        // The initial search has an empty query and no category, so Results fills with up to 120
        // active products.
        _ = SearchAsync();
        // When there is no current user, a waiter login is treated as required.
        WaiterLogin = new(owner.Service, owner.Words, s.Me?.WaiterLoginRequired ?? true, waiter);
        // Send depends on WaiterLogin.Ready, so every login change re-evaluates CanSend.
        WaiterLogin.Changed += (_, _) => SendCommand.NotifyCanExecuteChanged();
    }

    public WaiterLoginViewModel WaiterLogin { get; }
    public TableWords Words => _owner.Words;
    public string Title => Words.W($"Lançar · Mesa {_account.TableNumber}");
    public IReadOnlyList<TableLaunchLine> Launched
        => _launched ??= TableLaunchRows.Of(_account.Launches, _owner.IsTabs);
    public bool HasLaunched => Launched.Count > 0;
    public string LaunchedTitle => Words.W($"Já na mesa ({Launched.Count})");
    public ObservableCollection<LocalProduct> Results { get; } = new();
    public ObservableCollection<LaunchCartRow> Cart { get; } = new();
    public ObservableCollection<CategoryTile> CategoryTiles { get; } = new();
    [ObservableProperty] public partial string Query { get; set; } = "";
    [ObservableProperty] public partial string Category { get; private set; } = "";
    public bool HasCategories => CategoryTiles.Count > 0;
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SendCommand))] public partial bool Busy { get; private set; }
    [ObservableProperty] public partial string? Error { get; private set; }
    public bool HasCart => Cart.Count > 0;
    /// <summary>
    /// For example, rows with quantities 1 and 2 give "3 itens", and a single row with quantity 1
    /// gives "1 item".
    /// </summary>
    public string CartText => Cart.Count == 0 ? "Nenhum item" : $"{Cart.Sum(c => c.Quantity)} {(Cart.Sum(c => c.Quantity) == 1 ? "item" : "itens")}";
    public string CartTotal => Money.Brl(Cart.Sum(c => c.TotalCents));
    List<ProductCategorySync> _categories = new();
    private async Task LoadCategoriesAsync() {
        // Catalogue sync may still be running / not arrived yet → empty filters, caught (no crash).
        try { _categories = await _s.Products.CategoriesAsync(); }
        catch (SqliteException) { _categories = new(); }
        // Only root categories are listed, ordered by Position and then by name, ignoring case in
        // the current culture.
        foreach (var c in _categories.Where(c => c.ParentId == null).OrderBy(c => c.Position)
                     .ThenBy(c => c.Name, StringComparer.CurrentCultureIgnoreCase))
            CategoryTiles.Add(new(c.Id, c.Name, CategoryPaints.For(c.Id, c.Color), () => Category));
        OnPropertyChanged(nameof(HasCategories));
    }
    /// <summary>
    /// Tapping the tile that is already selected clears the filter; tapping any other tile selects
    /// it.
    /// </summary>
    [RelayCommand] private void ToggleCategory(CategoryTile? tile) { if (tile != null) SelectCategory(Category == tile.Id ?  "" : tile.Id); }
    private void SelectCategory(string id) {
        Category = id;
        foreach (var t in CategoryTiles) t.Refresh();
        _ = SearchAsync();
    }

    // ---- fast search (cancel-on-change + debounce while typing) -----------------------------
    private async Task SearchAsync(int delayMs = 0) {
        // Cancelling ends a pending delay. A search already past its delay still finishes, but the
        // check below discards its rows.
        _cts?.Cancel();
        // Keeps a local reference, because _cts may be replaced by a newer search before this one
        // completes.
        var cts = _cts = new CancellationTokenSource();
        try {
            if (delayMs > 0) await Task.Delay(delayMs, cts.Token);
            var q = Query.Trim();
            var rows = await _s.Products.SearchAsync(q, onlyActive: true, limit: 120,
                category: q.Length == 0 && Category.Length > 0 ? Category : null);
            if (cts.IsCancellationRequested) return;
            Results.Clear();
            foreach (var p in rows) Results.Add(p);
        } catch (TaskCanceledException) { }
    }

    // ---- add from the results grid (tile tap) ----------------------------------------------
    [RelayCommand]
    private void Add(LocalProduct? p) {
        if (p is null) return;
        Error = null;
        // No price → the backend rejects the whole launch (it requires a unit price, always);
        if (p.PriceCents is null) {
            Error = $"“{p.Description}” está sem preço de venda no cadastro.";
            return;
        }
        // SAME 50-line cap the backend enforces; blocked here so the UX stays predictable.
        if (Cart.Count >= 50 && p.SoldByWeight) {
            Error = $"Até {50} itens por envio. Envie e continue.";
            return;
        }
        if (p.SoldByWeight) { // by grams: shared popup (numpad + +/−, same as counter).
            // The last argument is a callback that shows this dialog again.
            _s.ShowDialog(new WeighValueViewModel(_s, p, grams => {
                _s.LaunchWithObservations(p.Description, p.CategoryId, null, null,
                    (note, _) => {
                        // Weighed rows are always appended and never merged with existing rows.
                        Cart.Add(new(this, p, grams) { Note = note ?? "" });
                        CartChanged();
                    });
            }, null, () => _s.ShowDialog(this)));
            return;
        }
        _s.LaunchWithObservations(p.Description, p.CategoryId, null, quantity: 1,
            (note, quantity) => AddRow(p, note, quantity));
    }

    private void AddRow(LocalProduct p, string note, int quantity = 1) {
        // Tables.LaunchMerges decides from the product id, its groupable flag and both notes
        // whether an existing row absorbs this addition.
        var mergeable = Cart.FirstOrDefault(c => Tables.LaunchMerges(p.Id, p.Groupable, c.Product.Id, c.Note, note));
        // The merged quantity is capped at QuantityMax, and any excess is dropped; for example, 3
        // plus 2 gives 5 unless that exceeds the cap.
        if (mergeable is not null) mergeable.Quantity = Math.Min(LaunchCartRow.QuantityMax, mergeable.Quantity + quantity);
        else if (Cart.Count >= Tables.MaxLaunchItems)
            Error = $"Até {Tables.MaxLaunchItems} itens por envio. Envie e continue.";
        else Cart.Add(new LaunchCartRow(this, p) { Note = note ?? "", Quantity = Math.Clamp(quantity, 1, LaunchCartRow.QuantityMax) });
        CartChanged();
    }

    // ---- ENTER: exact barcode first, else a SINGLE result, else report not found -----------
    public async Task SubmitQueryAsync() {
        var q = Query.Trim();
        if (q.Length == 0) return;
        // An exact code match wins. Otherwise the search is limited to 2 results only to tell
        // whether exactly one product matches.
        LocalProduct? p = await _s.Products.ByCodeAsync(q);
        if (p is null) {
            var found = await _s.Products.SearchAsync(q, onlyActive: true, limit: 2);
            if (found is { Count: 1 }) p = found[0];
        }
        // An inactive code match is reported as not found.
        if (p is null || !p.Active) { Error = $"Código {q} não encontrado."; return; }
        Add(p);
        // The query is cleared even when Add only set an error, and clearing it starts a fresh
        // debounced search.
        Query = "";
    }

    // ---- cart rows -------------------------------------------------------------------------
    /// <summary>Remove the row and refresh the totals (keeps view-model ownership of the cart).</summary>
    internal void Remove(LaunchCartRow row) { Cart.Remove(row); CartChanged(); }

    /// <summary>
    /// Cart notifies about its own changes, but the derived text, total and Send availability do
    /// not, so every cart mutation must call this.
    /// </summary>
    internal void CartChanged() {
        OnPropertyChanged(nameof(HasCart)); OnPropertyChanged(nameof(CartText));
        OnPropertyChanged(nameof(CartTotal)); SendCommand.NotifyCanExecuteChanged();
    }

    // ---- send to open tab (idempotent) -----------------------------------------------------
    private bool CanSend() => !Busy && Cart.Count > 0 && WaiterLogin.Ready;
    [RelayCommand(CanExecute = nameof(CanSend))]
    private async Task SendAsync() {
        Busy = true; Error = null;
        try {
            var items = Cart.Select(c => {
                // Notes are trimmed and cut to NoteMax characters; blank notes are sent as null.
                var note = c.Note.Trim(); if (note.Length > Tables.NoteMax) note = note[..Tables.NoteMax];
                return new TableLaunchItem(c.Product.Id, c.LaunchQuantity, note.Length == 0 ? null : note);
            }).ToList();
            var acc = await _owner.Service.LaunchAsync(_account.Id, new(_requestId, items,
                WaiterLogin.WaiterId));
            // Success → fresh key for the next batch
            _requestId = Guid.NewGuid().ToString();
            // Not awaited; the dialog continues without waiting for the refresh.
            _owner.RefreshAsync(true); // refresh the account behind the dialog
            if (acc.Visible != false) _s.ShowProductionIfNoPrinterAsync(acc, items.Count, _owner.IsTabs);
            // Visible false closes the dialog with a handed-over notice; any other value,
            // including null, returns to the account view.
            if (acc.Visible == false) {
                _s.CloseDialog();
                _s.ShowNotice(TableRequests.HandedOver(Words, _account.TableNumber));
            } else _owner.ShowAccount(acc.Id);
        } catch (ApiException ex) {
            Error = Words.Error(ex, _account.TableNumber);
        } catch (Exception ex) when (ex is not OutOfMemoryException and not StackOverflowException) {
            App.Log(ex);
            Error = "Não foi possível enviar agora. Toque em Enviar de novo (o pedido não duplica).";
        } finally { Busy = false; }
    }

    /// <summary>
    /// Ignored while a send is in progress.
    /// </summary>
    [RelayCommand] private void Back() { if (!Busy) _owner.ShowAccount(_account.Id); }

    /// <summary>
    /// Each keystroke cancels the pending delayed search and starts a new 120 ms delay.
    /// </summary>
    partial void OnQueryChanged(string value) => _ = SearchAsync(120);
}
