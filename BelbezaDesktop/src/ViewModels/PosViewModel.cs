/*
 * Runs the point-of-sale screen. The cart is a list of CartLine values held in _lines, and only
 * SetLines replaces it: it reapplies promotions, rebuilds the visible rows and the numbered
 * receipt, and recomputes Totals. Product search and the category tabs fill Results. Searches are
 * delayed and cancelled so only the latest query writes to the grid. Payment, customer credit and
 * the sale-level discount are all derived from Totals and from the signed-in user held by
 * AppServices, whose events trigger notifications here. Charge runs the pre-checks and opens the
 * payment dialog, FinishAsync sends the sale under a per-sale request id and reacts to server
 * refusals, and Restart resets everything.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.Sqlite;
using Belbeza.Core.Api;
using Belbeza.Core.Data;
using Belbeza.Core.Sales;
using Belbeza.Core.Scales;
using Belbeza.Core.Services;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

// A tela principal do PDV: busca rápida, tabela do cupom, modais de
// quantidade e pagamento.
public sealed partial class PosViewModel : ObservableObject
{
    /// <summary>
    /// Row cap for browsing with an empty query, which also applies the category filter; typed
    /// searches ask for only 80 rows and ignore the category.
    /// </summary>
    public const int BrowseLimit = 20000;
    /// <summary>
    /// Shown both as AccessWarning and as the Message when Charge refuses a user whose CanSell is
    /// false.
    /// </summary>
    private const string SellDenied = "Este usuário não registra vendas (falta PDV › Editar): dá para consultar, mas não cobrar. Peça ao administrador em Usuários, no painel.";
    /// <summary>
    /// Used by CashClosedMessage when the closed cash belongs to the seller rather than the store.
    /// </summary>
    public const string CashClosedText = "Abra o caixa antes de vender.";

    private readonly AppServices _s;
    /// <summary>
    /// Token of the latest search; each SearchAsync cancels the previous one before starting its
    /// own.
    /// </summary>
    private CancellationTokenSource? _searchCts;
    private CancellationTokenSource? _creditCts;
    /// <summary>
    /// Remembers the text LoadCredit put into Error, so a later LoadCredit clears only its own
    /// message and leaves errors set by FinishAsync alone.
    /// </summary>
    private string? _creditError;
    /// <summary>
    /// Set only around the scale path of OpenWeighAsync, so a second click during scale detection
    /// or probing returns at once.
    /// </summary>
    private bool _weighing;
    /// <summary>
    /// Source of cart line keys, starting at 1. It is advanced only when a key is really used by a
    /// new line, and ConfirmPayment also draws payment line keys from it.
    /// </summary>
    private long _nextKey = 1;
    /// <summary>
    /// Sent with every FinishAsync attempt and renewed only in Restart, so resubmitting after a
    /// refusal reuses the same id.
    /// </summary>
    private string _requestId = Guid.NewGuid().ToString();
    /// <summary>
    /// This class never edits the list in place; SetLines swaps in a new list.
    /// </summary>
    private List<CartLine> _lines = [];
    /// <summary>
    /// Keys of lines ticked for bulk delete. RefreshMarks prunes it to keys still in the cart.
    /// </summary>
    private readonly HashSet<long> _marked = [];

    public PosViewModel(AppServices s)
    {
        _s = s;
        // Totals must exist before the first SearchAsync or any binding reads TotalText, HasItems
        // or the discount properties.
        Totals = CartTotals.Of([]);
        Nfce = new NfceStatusViewModel(s);
        Payment = InitialPayment();
        // Neither call is awaited. The empty query makes the grid start in browse mode, using
        // BrowseLimit and the current category.
        SearchAsync("");
        LoadCategoriesAsync();
        // After a catalog sync the tabs are rebuilt and the current query runs again, so the grid
        // reflects the new data.
        s.CatalogSynced += (_, _) =>
        {
            LoadCategoriesAsync();
            SearchAsync(Query);
        };
        s.PropertyChanged += (_, e) =>
        {
            // A catalog problem or a user change can alter the warnings and whether a customer can
            // be picked.
            if (e.PropertyName is "CatalogProblem" or "Me")
            {
                OnPropertyChanged(nameof(CategoriesEmptyText));
                OnPropertyChanged(nameof(AccessWarning));
                OnPropertyChanged(nameof(CanPickCustomer));
            }
            // Only a user change affects the discount permission, so the sale-discount values are
            // re-raised just for "Me".
            if (e.PropertyName != "Me") return;
            OnPropertyChanged(nameof(CanDiscount));
            NotifySaleDiscount();
        };
        // ApplyPromotions is queued through Ui.Post rather than run inside the event handler.
        s.Promotions.Changed += (_, _) => Ui.Post(ApplyPromotions);
        s.Promotions.EnsureLoadedAsync();
        s.LoadPaymentMethodsAsync();
    }

    public AppServices Services => _s;

    /// <summary>
    /// Any open dialog counts, except a CounterSaleViewModel whose Pos is this same instance.
    /// RemoveItem and CancelItemByNumber use this to ignore input while another dialog is showing.
    /// </summary>
    public bool DialogOpen => _s.Dialog is { } dialog
        && !(dialog is CounterSaleViewModel counter && ReferenceEquals(counter.Pos, this));

    public NfceStatusViewModel Nfce { get; }

    [ObservableProperty] private string query = "";
    [ObservableProperty] public partial string? Message { get; private set; }

    // O bipe cancela a busca anterior; só a última digitação atualiza a grade.
    private async Task SearchAsync(string q)
    {
        _searchCts?.Cancel();
        var cts = _searchCts = new CancellationTokenSource();
        try
        {
            await Task.Delay(q.Length == 0 ? 0 : 90, cts.Token).ConfigureAwait(true);
            var found = q.Length > 0
                ? await _s.Products.SearchAsync(q, true, 80, null, false).ConfigureAwait(true)
                : await _s.Products.SearchAsync("", true, BrowseLimit, CategoryFilter, true).ConfigureAwait(true);
            if (cts.IsCancellationRequested) return;
            // Products registered as pizza sizes are removed from whatever list was found, in both
            // search and browse.
            var sizes = _s.PizzaSizeProducts;
            if (sizes is { Count: > 0 })
                found = found.Where(r => !sizes.Contains(r.Id)).ToList();
            Results.ReplaceAll(found);
        }
        catch (TaskCanceledException) { }
    }

    public Task RefreshResultsAsync() => SearchAsync(Query);

    public BulkCollection<LocalProduct> Results { get; } = new();

    // Categorias soltas primeiro (position, depois nome); subárvore a partir da seleção.
    private List<ProductCategorySync> _categories = [];
    public ObservableCollection<CategoryTile> CategoryTiles { get; } = new();
    public ObservableCollection<ChipOption> SubCategoryChips { get; } = new();
    private string _categoryTop = "";

    [ObservableProperty] public partial string? CategoryFilter { get; private set; }

    public bool HasCategories => CategoryTiles.Count > 0;
    /// <summary>
    /// A catalog problem takes precedence over the sell-denied warning; null hides the warning.
    /// </summary>
    public string? AccessWarning => _s.CatalogProblem
        ?? (_s.Me is { CanSell: false } ? SellDenied : null);
    public string CategoriesEmptyText => _s.CatalogProblem is null
        ? "Nenhuma categoria por aqui ainda. As categorias e a ordem dos botões são cadastradas no painel web (Produtos › Categorias)."
        : "Sem categorias: o catálogo não chegou a este PDV (veja o aviso acima).";
    public bool HasSubCategories => SubCategoryChips.Count > 0;

    // Carrega e monta (ou remonta) as abas — chamado no início e a cada
    // sync completo (CatalogSynced).
    private async Task LoadCategoriesAsync()
    {
        // A local database error leaves no categories, so the tabs disappear and
        // CategoriesEmptyText is shown.
        try { _categories = await _s.Products.CategoriesAsync().ConfigureAwait(true); }
        catch (SqliteException) { _categories = []; }
        BuildTiles();
    }

    private void BuildTiles()
    {
        // Only categories without a parent become tiles, ordered by Position and then by name
        // ignoring case.
        var tops = _categories.Where(c => c.ParentId is null)
            .OrderBy(c => c.Position).ThenBy(c => c.Name, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
        CategoryTiles.Clear();
        foreach (var c in tops)
            CategoryTiles.Add(new CategoryTile(c.Id, c.Name, CategoryPaints.For(c.Id, c.Color), TopChip));
        // Categoria removida enquanto estava selecionada: volta a "Todos".
        if (_categoryTop.Length > 0
            && _categories.All(c => c.Id != _categoryTop)) SelectCategory("");
        else BuildSubCategories();
        OnPropertyChanged(nameof(HasCategories));
    }

    public void ClickTile(CategoryTile tile) => ToggleCategory(tile.Id);

    private string TopChip() => _categoryTop;

    public void SelectCategory(string id)
    {
        _categoryTop = id;
        BuildSubCategories();
        // An empty id means no filter (null). When the filter already holds that value, assigning
        // it would raise no change, so the change handler is called directly to refresh tiles and
        // rerun the search.
        if (CategoryFilter == (id.Length == 0 ? null : id)) OnCategoryFilterChanged(CategoryFilter);
        else CategoryFilter = id.Length == 0 ? null : id;
    }

    public void BrowseAll()
    {
        SelectCategory("");
    }

    public void CloseBrowse()
    {
        // No-op when no tab is open and no filter is set; otherwise the same direct-call pattern
        // as SelectCategory applies.
        if (_categoryTop.Length == 0 && CategoryFilter is null) return;
        _categoryTop = "";
        BuildSubCategories();
        if (CategoryFilter is null) OnCategoryFilterChanged(null);
        else CategoryFilter = null;
    }

    public void ToggleCategory(string id)
    {
        // Clicking the tab that is already open closes it.
        if (_categoryTop == id) CloseBrowse();
        else SelectCategory(id);
    }

    private void BuildSubCategories()
    {
        SubCategoryChips.Clear();
        // Only direct children of the open tab get chips, and no chips are shown for a tab without
        // children.
        var kids = _categoryTop.Length == 0
            ? []
            : _categories.Where(c => c.ParentId == _categoryTop).ToList();
        // "Todas" sempre volta para a categoria da aba.
        if (kids.Count > 0)
        {
            // The first chip carries the tab's own id, so choosing "Todas" filters by the whole
            // tab. Chips read the filter through a getter where "" stands for null.
            SubCategoryChips.Add(new ChipOption(_categoryTop, "Todas",
                () => CategoryFilter ?? "", id => CategoryFilter = id));
            foreach (var k in kids)
                SubCategoryChips.Add(new ChipOption(k.Id, k.Name,
                    () => CategoryFilter ?? "", id => CategoryFilter = id));
        }
        // Tiles compare their id with _categoryTop, which may just have changed.
        foreach (var t in CategoryTiles) t.Refresh();
        OnPropertyChanged(nameof(HasSubCategories));
    }

    /// <summary>
    /// Runs on every edit, including the Query = "" done after a successful submit, which returns
    /// the grid to browse mode.
    /// </summary>
    partial void OnQueryChanged(string value) => SearchAsync(value);

    partial void OnCategoryFilterChanged(string? value)
    {
        // Tiles and chips read the selection through callbacks, so they must be told to re-read it
        // before the search reruns.
        foreach (var t in CategoryTiles) t.Refresh();
        foreach (var c in SubCategoryChips) c.Refresh();
        SearchAsync(Query);
    }

    // Reaplica as promoções ao cupom quando o livro de promoções muda.
    public void ApplyPromotions()
    {
        // An empty cart has nothing to price. Otherwise SetLines runs Promotions.Apply against the
        // current book and server time.
        if (_lines.Count > 0) SetLines(_lines);
    }

    public PromoMatch? PromoFor(string productId, long quantityMilli, long unitPriceCents)
        => _s.Promotions.Book.Best(productId, quantityMilli, unitPriceCents, _s.ServerNow);

    public async Task RefreshPromotionsAsync()
    {
        // Promotions and payment methods are synced one after the other; a failure in the first
        // skips the second.
        await _s.SyncPromotionsAsync().ConfigureAwait(true);
        await _s.SyncPaymentMethodsAsync().ConfigureAwait(true);
    }

    /// <summary>
    /// True when Totals carries any promotion amount from the last SetLines.
    /// </summary>
    public bool HasPromo => Totals.PromoCents > 0;
    public string PromoText => "Promoções −" + Money.Brl(Totals.PromoCents);

    // O carrinho em memória.
    public IReadOnlyList<CartLine> CartLines => _lines;

    /// <summary>
    /// Lines mirrors _lines one-to-one as CartRow; Receipt adds 1-based numbers and the last,
    /// selected and marked flags.
    /// </summary>
    public ObservableCollection<CartRow> Lines { get; } = new();
    public ObservableCollection<PdvLine> Receipt { get; } = new();

    /// <summary>
    /// Every new Totals re-raises the dependent texts and re-evaluates whether Charge and Clear can
    /// run; OnTotalsChanged also refreshes the sale-discount values.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(TotalText))]
    [NotifyPropertyChangedFor(nameof(ItemsText))]
    [NotifyPropertyChangedFor(nameof(ChargeText))]
    [NotifyPropertyChangedFor(nameof(HasItems))]
    [NotifyPropertyChangedFor(nameof(HasPromo))]
    [NotifyPropertyChangedFor(nameof(PromoText))]
    [NotifyCanExecuteChangedFor(nameof(ChargeCommand), nameof(ClearCommand))]
    public partial CartTotals Totals { get; private set; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(CustomerName))]
    public partial PickedCustomer? Customer { get; private set; }

    public string CustomerName => Customer?.Name ?? "Consumidor final";
    /// <summary>
    /// Both texts show ChargeCents, the total after the sale-level discount, not Totals.TotalCents.
    /// </summary>
    public string TotalText => Money.Brl(ChargeCents);
    public string ItemsText => Totals.Items == 1 ? "1 item" : $"{Totals.Items} itens";
    public string ChargeText => "Cobrar " + Money.Brl(ChargeCents);
    public bool HasItems => Totals.Items > 0;

    /// <summary>
    /// Key of the line most recently added or merged into; the receipt highlights it.
    /// </summary>
    [ObservableProperty] public partial long? LastKey { get; private set; }

    public bool CanPickCustomer => _s.Me?.CanPickCustomer ?? false;
    /// <summary>
    /// Read from the user's "max_discount_pct" policy. A missing user or policy gives 0, which
    /// turns discounts off through CanDiscount.
    /// </summary>
    public int MaxDiscountPct => _s.Me?.Policies?.GetValueOrDefault("max_discount_pct") ?? 0;
    public bool CanDiscount => MaxDiscountPct > 0;
    public bool CanChangePrice => _s.Me?.Allows("change_price") ?? false;
    public bool CanCredit => _s.Me?.Allows("sell_on_credit") ?? false;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(CashWarning))]
    public partial bool? CashOpen { get; private set; }   // null = desconhecido (API off / perfil sem acesso ao caixa)

    public bool CashWarning => CashOpen == false;

    // true = caixa da loja; false = caixa de quem está vendendo.
    [ObservableProperty, NotifyPropertyChangedFor(nameof(CashWarningText), nameof(CashClosedMessage))]
    public partial bool StoreCash { get; private set; }

    public string CashWarningText => StoreCash
        ? "Caixa da loja fechado — abra o caixa da loja (menu Caixa) para vender."
        : "Caixa fechado — abra o caixa (menu Caixa) para vender.";

    public string CashClosedMessage => StoreCash
        ? "Nenhum caixa aberto na loja. Abra o caixa para receber."
        : CashClosedText;

    /// <summary>
    /// Sent in SaleInput as true for counter sales and as null otherwise.
    /// </summary>
    public bool Counter { get; init; }

    // Seleção em massa — só o PDV de balcão.
    public bool MultiSelect { get; init; }

    /// <summary>
    /// A fresh snapshot of keys in cart order on every read.
    /// </summary>
    private IReadOnlyList<long> LineKeys => _lines.Select(l => l.Key).ToList();

    public int MarkedCount => _marked.Count;
    public bool HasMarked => _marked.Count > 0;

    /// <summary>
    /// Setting true marks every current line and setting false clears all marks; both refresh the
    /// receipt.
    /// </summary>
    public bool AllMarked
    {
        get => CartSelection.AllMarked(LineKeys, _marked);
        set
        {
            _marked.Clear();
            if (value)
                foreach (var key in LineKeys) _marked.Add(key);
            RefreshMarks();
        }
    }

    public string DeleteMarkedText => HasMarked ? $"Deletar ({_marked.Count})" : "Deletar";

    [RelayCommand]
    private void ToggleMark(PdvLine? line)
    {
        // Stale rows whose key has left the cart are ignored. A failed Remove means the key was
        // unmarked, so it gets marked.
        if (line is null || _lines.All(l => l.Key != line.Key)) return;
        if (!_marked.Remove(line.Key)) _marked.Add(line.Key);
        RefreshMarks();
    }

    private void RefreshMarks()
    {
        // Marks for removed lines are dropped first. Then only receipt rows whose flag differs are
        // replaced, through a with-copy, so unchanged rows stay put.
        _marked.IntersectWith(LineKeys);
        for (var i = 0; i < Receipt.Count; i++)
            if (Receipt[i].IsMarked != _marked.Contains(Receipt[i].Key))
                Receipt[i] = Receipt[i] with { IsMarked = _marked.Contains(Receipt[i].Key) };
        OnPropertyChanged(nameof(MarkedCount));
        OnPropertyChanged(nameof(HasMarked));
        OnPropertyChanged(nameof(AllMarked));
        OnPropertyChanged(nameof(DeleteMarkedText));
        // The delete command's enablement depends on HasMarked, so it is re-evaluated after every
        // change to the marks.
        DeleteMarkedCommand.NotifyCanExecuteChanged();
    }

    private bool CanDeleteMarked() => HasMarked && !Busy;

    [RelayCommand(CanExecute = nameof(CanDeleteMarked))]
    private void DeleteMarked()
    {
        var all = AllMarked;
        // The keys are fixed before the dialog opens, so confirming deletes what was marked when
        // the button was pressed. The customer is kept even when every line goes.
        var keys = CartSelection.ToDelete(LineKeys, _marked, all);
        if (keys.Count == 0) return;
        var detail = all
            ? "A venda fica sem itens; o cliente escolhido continua."
            : "Os itens marcados saem do cupom.";
        _s.ShowDialog(new ConfirmViewModel(_s, CartSelection.Question(keys.Count, all), detail, "Deletar", true, () =>
        {
            var gone = keys.ToHashSet();
            _marked.Clear();
            SetLines(_lines.Where(l => !gone.Contains(l.Key)).ToList());
            return Task.CompletedTask;
        }));
    }

    private void SetLines(List<CartLine> list)
    {
        // Promotions are applied before Totals are computed, so Totals always include them.
        list = Belbeza.Core.Sales.Promotions.Apply(list, _s.Promotions.Book, _s.ServerNow);
        _lines = list;
        Lines.Clear();
        foreach (var line in list) Lines.Add(new CartRow(line));
        Totals = CartTotals.Of(list);
        // If the highlighted line is gone, the highlight moves to the new last line, or to none
        // when the cart is empty. A selection pointing at a removed line is cleared.
        if (LastKey is { } k && list.All(l => l.Key != k))
            LastKey = list.Count > 0 ? list[^1].Key : null;
        if (SelectedKey is { } sk && list.All(l => l.Key != sk))
            SelectedKey = null;
        // Rebuilt here because LastKey may not have changed and so would not trigger its own
        // rebuild.
        RebuildReceipt();
        // Marks are only kept in sync in multi-select mode.
        if (MultiSelect) RefreshMarks();
    }

    [ObservableProperty] public partial long? SelectedKey { get; private set; }

    /// <summary>
    /// 1-based position of the selected line. Example: the selected key sits at index 2, so it is
    /// item 3. Null when nothing is selected or the key is gone.
    /// </summary>
    public int? SelectedNumber =>
        SelectedKey is { } k && _lines.FindIndex(l => l.Key == k) is var i and >= 0 ? i + 1 : null;

    public void SelectLine(CartRow row)
    {
        // A row from an older cart selects nothing.
        SelectedKey = _lines.Any(l => l.Key == row.Key) ? row.Key : null;
    }

    public void ClearSelection() => SelectedKey = null;

    private void RebuildReceipt()
    {
        Receipt.Clear();
        var number = 0;
        // Numbers run from 1 in the order of Lines, matching the numbers typed into the
        // item-number dialogs.
        foreach (var row in Lines)
            Receipt.Add(new PdvLine(++number, row, row.Key == LastKey)
            {
                IsSelected = row.Key == SelectedKey,
                IsMarked = _marked.Contains(row.Key),
            });
    }

    [RelayCommand]
    private void Add(LocalProduct? p) => Add(p, 1000);

    /// <summary>
    /// Weighing by label needs the scales module; reading a live scale needs the user's scale
    /// permission.
    /// </summary>
    private bool WeighEnabled => _s.Me?.HasModule("scales") ?? false;
    private bool WeighOnScale => _s.Me?.CanSeeScale ?? false;

    /// <summary>
    /// Quantities are in thousandths. A product without a price is accepted only for users who may
    /// change prices, and then enters at 0.
    /// </summary>
    private void Add(LocalProduct? p, long quantityMilli, bool weighed = false, bool scaleRead = false)
    {
        if (p is null) return;
        Message = null;
        if (p.PriceCents is null && !CanChangePrice)
        {
            Message = "“" + p.Description + "” está sem preço de venda no cadastro. Peça para cadastrar o preço.";
            return;
        }
        // A product sold by weight that has no weight yet goes through the weighing flow first,
        // which calls back here with weighed set.
        if (p.SoldByWeight && !weighed)
        {
            if (p.PriceCents is null)
            {
                Message = "“" + p.Description + "” está sem preço por kg no cadastro.";
                return;
            }
            OpenWeighAsync(p);
            return;
        }
        // Only whole, non-weighed quantities of at least one unit are passed on as units. Example:
        // 3000 becomes 3, while 1500 and 500 become null. When units exist, the quantity returned
        // by the callback replaces the original one, times 1000.
        int? units = weighed || quantityMilli % 1000 != 0 || quantityMilli < 1000
            ? null
            : (int)(quantityMilli / 1000);
        _s.LaunchWithObservations(p.Description, p.CategoryId, null, units, (note, quantity) =>
            AddProductLine(p, units is null ? quantityMilli : quantity * 1000L, weighed, scaleRead, note), null, 99999);
    }

    private void AddProductLine(LocalProduct p, long quantityMilli, bool weighed, bool scaleRead, string? note)
    {
        var key = _nextKey;
        // Unit price falls back to 0 when the product has no price; the line is marked scale-read
        // only if it was weighed.
        var line = new CartLine(key, p.Id, p.Description, p.Code, quantityMilli, p.PriceCents ?? 0, 0, p.PhotoId, 0,
            null, null, weighed, weighed && scaleRead, null, note);
        // Cart.Add may merge the line into an existing one for groupable products and then returns
        // that line's key. A null result is reported as the item limit.
        if (Cart.Add(_lines, line, p.Groupable) is not { } added)
        {
            Message = "Limite de 200 itens por venda.";
            return;
        }
        var (lines, addedKey) = added;
        // The counter moves only when the new key was used, so merges do not consume keys.
        if (addedKey == key) _nextKey++;
        // Selection is cleared so that later edits and discounts default to the newest line.
        SelectedKey = null;
        SetLines(lines);
        LastKey = addedKey;
    }

    /// <summary>
    /// Without scale permission the user types a weight or value. Otherwise the flow auto-detects
    /// once if the scale is not configured and was never searched, falls back to manual entry if it
    /// is still not configured, and probes the scale before reading it.
    /// </summary>
    private async Task OpenWeighAsync(LocalProduct p)
    {
        if (_weighing) return;
        if (!WeighOnScale)
        {
            _s.ShowDialog(new WeighValueViewModel(_s, p, grams => Add(p, grams, true), null, null, null));
            return;
        }
        _weighing = true;
        try
        {
            if (!_s.Scale.Configured && !_s.Scale.Searched)
            {
                Message = "Procurando a balança…";
                await _s.Scale.AutoDetectAsync().ConfigureAwait(true);
                Message = null;
            }
            if (!_s.Scale.Configured)
            {
                _s.ShowDialog(new WeighValueViewModel(_s, p, grams => Add(p, grams, true), null, null, null));
                return;
            }
            Message = "Lendo a balança…";
            var responds = await _s.Scale.RespondsAsync().ConfigureAwait(true);
            Message = null;
            if (responds)
            {
                // The first callback is for a live reading and marks the line as scale-read; the
                // second is for typed input.
                _s.ShowDialog(new WeighViewModel(_s, p, grams => Add(p, grams, true, true), grams => Add(p, grams, true), null));
                return;
            }
            _s.ShowDialog(new WeighValueViewModel(_s, p, grams => Add(p, grams, true),
                "A balança não respondeu (desligada ou sem cabo). Digite o peso ou o valor.", null, null));
        }
        finally
        {
            // Reset even if detection or probing throws, so the scale path is not locked.
            _weighing = false;
        }
    }

    // Código, etiqueta da balança, quantidade ou valor digitados na busca.
    public async Task<bool> SubmitAsync()
    {
        var text = Query.Trim();
        if (text.Length == 0) return false;
        var entry = PosEntry.Parse(text);
        if (entry.Kind == PosEntryKind.Error)
        {
            Message = entry.Error;
            return false;
        }
        var isCode = entry.Kind == PosEntryKind.Plain;
        var code = entry.Code;
        // Scale labels are tried only for plain codes and only when the scales module is on.
        // Candidate product codes are tried in order until one exists locally.
        if (isCode && WeighEnabled)
        {
            var label = ScaleLabel.Parse(_s.Scale.LabelMask, code);
            if (label is not null)
            {
                LocalProduct? product = null;
                foreach (var candidate in ScaleSale.ProductCodes(label.ProductCode))
                {
                    product = await _s.Products.ByCodeAsync(candidate).ConfigureAwait(true);
                    if (product is not null) break;
                }
                if (product is null)
                {
                    Message = "Etiqueta da balança: produto de código " + label.ProductCode.TrimStart('0') + " não encontrado.";
                    return false;
                }
                // A null quantity means the product has no price per kg to turn the label into a
                // weight.
                if (ScaleSale.QuantityFromLabel(label, product.PriceCents) is not { } quantity)
                {
                    Message = "Etiqueta da balança: “" + product.Description + "” está sem preço por kg no cadastro.";
                    return false;
                }
                Add(product, quantity, true);
                Query = "";
                return true;
            }
        }
        // Exact code lookup first, with inactive products rejected. Otherwise a search with a
        // limit of 2 accepts only a single match, which is enough to tell one match from several.
        var found = await _s.Products.ByCodeAsync(code).ConfigureAwait(true);
        if (found is not null)
        {
            if (!found.Active)
            {
                Message = "“" + found.Description + "” está inativo.";
                return false;
            }
            return AddEntry(found, entry);
        }
        var matches = await _s.Products.SearchAsync(code, true, 2, null, false).ConfigureAwait(true);
        if (matches is { Count: 1 }) return AddEntry(matches[0], entry);
        // The not-found hint is shown only for codes of at least 8 ASCII digits; other misses
        // return false silently.
        if (code.All(char.IsAsciiDigit) && code.Length >= 8)
            Message = "Código " + code + " não encontrado. Cadastre o produto no painel web (painel.example) e sincronize em Ajustes.";
        return false;
    }

    private bool AddEntry(LocalProduct p, PosEntry entry)
    {
        switch (entry.Kind)
        {
            // A typed quantity for a product sold by weight counts as already weighed and skips
            // the scale, but that still needs a price per kg.
            case PosEntryKind.Quantity:
                if (p.SoldByWeight && p.PriceCents is null)
                {
                    Message = "“" + p.Description + "” está sem preço por kg no cadastro.";
                    return false;
                }
                Add(p, entry.QuantityMilli, p.SoldByWeight);
                break;
            case PosEntryKind.Value:
                // Converts a typed money value into a quantity; a null quantity carries the
                // message to show.
                var (quantity, error) = PosEntry.QuantityForValue(entry.ValueCents, p.PriceCents, p.SoldByWeight, p.Description);
                if (quantity is null)
                {
                    Message = error;
                    return false;
                }
                Add(p, quantity.Value, p.SoldByWeight);
                break;
            default:
                Add(p, 1000);
                break;
        }
        // Clearing the query also reruns the grid search through OnQueryChanged.
        Query = "";
        return true;
    }

    [RelayCommand]
    private void Step((long Key, int Delta) arg)
    {
        SetLines(_lines.Select(l => l.Key != arg.Key || l.Weighed
            ? l
            : l.Pizza is null
                ? l with { QuantityMilli = Math.Min(Math.Max(1, l.QuantityMilli / 1000 + arg.Delta) * 1000, Money.SaleMaxQuantityMilli) }
                : l with { QuantityMilli = PizzaCart.StepQuantity(l, arg.Delta) }).ToList());
    }

    [RelayCommand]
    private void Increase(CartRow row) => Step((row.Key, 1));

    [RelayCommand]
    private void Decrease(CartRow row)
    {
        // At one unit or less, or on a weighed line, decreasing removes the line. Example: 1000
        // goes away instead of stepping down.
        if (row.Line.QuantityMilli <= 1000 || row.Line.Weighed)
        {
            Remove(row);
            return;
        }
        Step((row.Key, -1));
    }

    [RelayCommand]
    private void Remove(CartRow row)
    {
        SetLines(_lines.Where(l => l.Key != row.Key).ToList());
    }

    [RelayCommand]
    private void RemoveItem(CartRow? row)
    {
        // Ignored while a dialog is showing, so the action does not act behind it.
        if (row is null || DialogOpen) return;
        Remove(row);
    }

    public void Update(long key, long quantityMilli, long unitPriceCents, long discountCents)
    {
        // Combo pizzas take only a discount, capped at their unit price. Other pizzas keep their
        // price and get the quantity rounded to the nearest unit within 1 to 99. Example: 2400
        // gives (2400 + 500) / 1000 = 2, so 2000; 2500 gives 3000. Plain lines take all three
        // values.
        SetLines(_lines.Select(l => l.Key != key
            ? l
            : l.Pizza is { IsCombo: true }
                ? l with { DiscountCents = Math.Min(discountCents, l.UnitPriceCents) }
                : l.Pizza is null
                    ? l with { QuantityMilli = quantityMilli, UnitPriceCents = unitPriceCents, DiscountCents = discountCents }
                    : l with { QuantityMilli = Math.Clamp((quantityMilli + 500) / 1000, 1L, 99L) * 1000, DiscountCents = discountCents }).ToList());
    }

    public bool PizzaKitchen { get; init; }
    public ComposedLine? PizzaMenu { get; init; }

    /// <summary>
    /// The line is built with the current _nextKey, and AddLine advances it after a successful add.
    /// </summary>
    public bool AddPizza(PizzaInput input, PizzaQuote quote, int quantity, string? note)
        => AddLine(PizzaCart.PizzaLine(_nextKey, input, quote, quantity, note, PizzaMenu));

    public bool AddPizzaCombo(PizzaComboInput input, PizzaComboQuote quote)
        => AddLine(PizzaCart.ComboLine(_nextKey, input, quote, PizzaMenu));

    private bool AddLine(CartLine line)
    {
        Message = null;
        // Pizza lines are added as not groupable, so a success always consumes the key.
        if (Cart.Add(_lines, line, false) is not { } added)
        {
            Message = "Limite de 200 itens por venda.";
            return false;
        }
        _nextKey++;
        SelectedKey = null;
        SetLines(added.Item1);
        LastKey = added.Item2;
        return true;
    }

    public bool RepricePizzas(PizzaCatalog catalog) => RepricePizzas(catalog, PizzaMenu);

    public bool RepricePizzas(PizzaCatalog catalog, ComposedLine? line)
    {
        // A cart without pizza lines is left alone. SetLines runs only when something changed, and
        // any problem is shown as Message.
        if (_lines.All(l => l.Pizza is null)) return false;
        var result = PizzaCart.Reprice(_lines, catalog, line);
        if (result.Changed) SetLines(result.Lines);
        if (result.Problem is { } problem) Message = problem;
        return result.Changed;
    }

    [RelayCommand]
    private void EditLine(CartRow row)
    {
        _s.ShowDialog(new LineEditorViewModel(_s, this, row.Line));
    }

    [RelayCommand]
    private void NewSale()
    {
        if (!HasItems)
        {
            Restart();
            return;
        }
        _s.ShowDialog(new ConfirmViewModel(_s, "Começar uma nova venda?", "Os itens desta venda serão descartados.", "Nova venda", true, () =>
        {
            Restart();
            return Task.CompletedTask;
        }));
    }

    public void EditLast(bool discount)
    {
        if (_lines.Count == 0)
        {
            Message = discount
                ? "Nenhum item na venda para dar desconto."
                : "Nenhum item na venda para mudar a quantidade.";
            return;
        }
        if (!discount)
        {
            // The quantity editor opens on the selected line, or on the last line in the cart.
            var line = SelectedNumber is { } n ? _lines[n - 1] : _lines[^1];
            _s.ShowDialog(new LineEditorViewModel(_s, this, line));
            return;
        }
        if (!CanDiscount)
        {
            Message = "Seu perfil não permite dar desconto. Peça a quem tem permissão.";
            return;
        }
        // The number dialog is prefilled with the selected item, or with the last added one.
        _s.ShowDialog(new ItemNumberViewModel(_s, this, ItemNumberPurpose.Discount, SelectedNumber ?? LastNumber));
    }

    public int ItemCount => _lines.Count;

    /// <summary>
    /// Falls back to the line count when the highlighted key is missing.
    /// </summary>
    public int LastNumber =>
        LastKey is { } k && _lines.FindIndex(l => l.Key == k) is var i and >= 0 ? i + 1 : _lines.Count;

    /// <summary>
    /// Null for numbers outside 1 to ItemCount.
    /// </summary>
    public string? ItemDescription(int number)
        => number < 1 || number > _lines.Count ? null : _lines[number - 1].Description;

    public void DiscountItem(int number)
    {
        if (number < 1 || number > _lines.Count) return;
        _s.ShowDialog(new LineEditorViewModel(_s, this, _lines[number - 1]) { FocusDiscount = true });
    }

    [RelayCommand]
    private void CancelItemByNumber()
    {
        if (DialogOpen) return;
        if (_lines.Count == 0)
        {
            Message = "Nenhum item na venda para cancelar.";
            return;
        }
        _s.ShowDialog(new ItemNumberViewModel(_s, this, ItemNumberPurpose.Cancel, SelectedNumber));
    }

    public void CancelItem(int number)
    {
        // The line is wrapped in a CartRow only to reuse Remove by key. The dialog closes even
        // when the number is out of range.
        if (number >= 1 && number <= _lines.Count)
            Remove(new CartRow(_lines[number - 1]));
        _s.CloseDialog();
    }

    [RelayCommand(CanExecute = nameof(HasItems))]
    private void Clear()
    {
        _s.ShowDialog(new ConfirmViewModel(_s, "Limpar a venda?", "Os itens e o cliente escolhidos saem do carrinho.", "Limpar", true, () =>
        {
            Restart();
            return Task.CompletedTask;
        }));
    }

    [RelayCommand]
    private void ZoomReceipt()
    {
        _s.ShowDialog(new ReceiptZoomViewModel(_s, this));
    }

    [RelayCommand]
    private void PickCustomer()
    {
        if (CanPickCustomer)
        {
            _s.ShowDialog(new CustomerPickerViewModel(_s, this));
            return;
        }
        Message = "Este usuário não escolhe cliente na venda (precisa de Clientes › Visualizar ou PDV › Editar). Peça ao administrador em Usuários.";
    }

    public void SetCustomer(PickedCustomer? value)
    {
        // Credit depends on the customer, so it is reloaded.
        Customer = value;
        LoadCredit();
    }

    [ObservableProperty] private string saleDiscount = "";
    [ObservableProperty] private bool saleDiscountPercent;

    /// <summary>
    /// A null result is reported by SaleDiscountError as an invalid percentage.
    /// </summary>
    private long? SaleDiscountRaw => Discounts.SaleDiscountCents(SaleDiscount, SaleDiscountPercent, Totals.TotalCents);

    public string? SaleDiscountError
    {
        get
        {
            // Users who cannot give discounts see no error, and SaleDiscountCents is 0 for them.
            if (!CanDiscount) return null;
            var raw = SaleDiscountRaw;
            if (raw is null) return "Percentual inválido (até 100%, com até 2 casas).";
            if (raw > Totals.TotalCents) return "Desconto maior que o total da venda.";
            // The policy check counts item discounts without promotions, plus this discount,
            // against the subtotal. Example: 500 in discounts of which 200 is promotion, plus 400
            // here, gives 700 checked against MaxDiscountPct of SubtotalCents.
            if (raw > 0 && !Discounts.WithinPolicy(Totals.DiscountCents - Totals.PromoCents + raw.Value, Totals.SubtotalCents, MaxDiscountPct))
                return $"O desconto passa do limite do seu perfil ({MaxDiscountPct}% do subtotal).";
            return null;
        }
    }

    /// <summary>
    /// An invalid discount counts as 0, so the charge stays at the full total while the error is
    /// shown.
    /// </summary>
    public long SaleDiscountCents => !CanDiscount || SaleDiscountError is not null ? 0 : SaleDiscountRaw ?? 0;
    public long ChargeCents => Totals.TotalCents - SaleDiscountCents;
    public bool HasSaleDiscount => SaleDiscountCents > 0;
    public string SaleDiscountText => "Desconto no total −" + Money.Brl(SaleDiscountCents);

    /// <summary>
    /// These values are computed, so their changes must be raised by hand.
    /// </summary>
    private void NotifySaleDiscount()
    {
        OnPropertyChanged(nameof(SaleDiscountError));
        OnPropertyChanged(nameof(SaleDiscountCents));
        OnPropertyChanged(nameof(HasSaleDiscount));
        OnPropertyChanged(nameof(SaleDiscountText));
        OnPropertyChanged(nameof(ChargeCents));
        OnPropertyChanged(nameof(TotalText));
        OnPropertyChanged(nameof(ChargeText));
    }

    [ObservableProperty] public partial PaymentState Payment { get; private set; }
    [ObservableProperty] public partial CustomerCredit? Credit { get; private set; }

    /// <summary>
    /// The default due date is 30 days after today, as given by Payments.TodaySp.
    /// </summary>
    private static PaymentState InitialPayment() => Payments.Initial(Payments.TodaySp().AddDays(30));

    public PaymentCheck CurrentCheck()
        => Payments.Check(Payment, ChargeCents, Customer is not null, Credit, Payments.TodaySp(), Money.SaleMaxPayments);

    /// <summary>
    /// The "credit" method appears only for users allowed to sell on credit; the same rule filters
    /// the store's active methods.
    /// </summary>
    public IReadOnlyList<string> PayMethods =>
        PaymentMethods.All.Where(m => m != "credit" || CanCredit).ToList();

    public IReadOnlyList<PaymentMethodConfig> CompanyPayMethods =>
        _s.CompanyPayMethods.Where(m => m.Active && (m.Base != "credit" || CanCredit)).ToList();

    /// <summary>
    /// The "pm:" prefix keeps store-specific method chips apart from base method names.
    /// </summary>
    public static string CompanyChip(string id) => "pm:" + id;

    public string CurrentPayChip => Payment.MethodId is { } id ? CompanyChip(id) : Payment.Method;

    public void SetPayMethod(string chip)
    {
        // Choosing the current chip, an unknown store method or a method that Payments.UsedOnce
        // reports as taken does nothing. Otherwise the typed amount is cleared and credit is
        // reloaded.
        if (chip == CurrentPayChip) return;
        PaymentState next;
        if (chip.StartsWith("pm:", StringComparison.Ordinal))
        {
            var method = CompanyPayMethods.FirstOrDefault(m => CompanyChip(m.Id) == chip);
            if (method is null || Payments.UsedOnce(Payment, method.Base)) return;
            next = Payment with { Method = method.Base, MethodId = method.Id, MethodName = method.Name, Amount = "" };
        }
        else
        {
            if (Payments.UsedOnce(Payment, chip)) return;
            next = Payment with { Method = chip, MethodId = null, MethodName = null, Amount = "" };
        }
        Payment = next;
        LoadCredit();
    }

    public void SetPayAmount(string value) => Payment = Payment with { Amount = value };

    public bool ConfirmPayment()
    {
        // Payments.Confirm returning the same instance means it declined. The key comes from the
        // counter shared with cart lines.
        var next = Payments.Confirm(Payment, ChargeCents, PayMethods, _nextKey++);
        if (ReferenceEquals(next, Payment)) return false;
        Payment = next;
        LoadCredit();
        return true;
    }

    public void RemovePayment(long key)
    {
        Payment = Payments.Remove(Payment, key);
        LoadCredit();
    }

    public void SetDueDate(DateOnly value) => Payment = Payment with { DueDate = value };

    private bool UsesCredit => Payment.Method == "credit" || Payment.Lines.Any(l => l.Method == "credit");

    /// <summary>
    /// Clears the credit and only the error this method set. It looks up the limit only when a
    /// customer is picked and credit is in use, and cancels any earlier lookup. Results and errors
    /// are applied only if the lookup was not superseded.
    /// </summary>
    private async void LoadCredit()
    {
        _creditCts?.Cancel();
        Credit = null;
        if (Error is not null && Error == _creditError) Error = null;
        _creditError = null;
        var customer = Customer;
        if (customer is null || !UsesCredit) return;
        var cts = _creditCts = new CancellationTokenSource();
        try
        {
            var credit = await _s.Sales.CreditAsync(customer.Id, cts.Token).ConfigureAwait(true);
            if (!cts.IsCancellationRequested) Credit = credit;
        }
        catch (ApiException e)
        {
            if (!cts.IsCancellationRequested)
                Error = _creditError = e.Offline
                    ? "Sem internet: não dá para consultar o limite de fiado agora. Escolha outra forma."
                    : "Não foi possível consultar o limite de fiado: " + e.Message;
        }
        catch (OperationCanceledException) { }
    }

    [RelayCommand(CanExecute = nameof(HasItems))]
    private void Charge()
    {
        // Promotions are reapplied first, so the checks below and the payment dialog see current
        // totals.
        ApplyPromotions();
        if (_s.Me is { CanSell: false })
        {
            Message = SellDenied;
            return;
        }
        if (CashOpen == false)
        {
            Message = CashClosedMessage;
            return;
        }
        if (!Totals.Ok)
        {
            Message = Totals.Items > Money.SaleMaxItems
                ? "Limite de 200 itens por venda."
                : "Algum item está com quantidade ou desconto fora do permitido. Confira os itens do cupom.";
            return;
        }
        // Checked here on Totals.TotalCents; FinishAsync checks again on ChargeCents, after the
        // sale discount.
        if (Payments.ZeroTotalBlocked(Totals.TotalCents, _s.AllowZeroTotal))
        {
            Message = "Esta loja não vende com o valor igual a R$ 0,00. Confira os preços ou o desconto (Ajustes › Vendas).";
            return;
        }
        _s.ShowDialog(new PaymentViewModel(_s, this));
    }

    [ObservableProperty] public partial bool Busy { get; private set; }
    [ObservableProperty] private string? error;
    [ObservableProperty] public partial Finished? Done { get; private set; }

    // Envia a venda; nas recusas do servidor atualiza o que ficou velho
    // (preços, formas de pagamento, cardápio, promoções) e pede nova conferência.
    public async Task<bool> FinishAsync()
    {
        if (SaleDiscountError is { } invalid)
        {
            Error = invalid;
            return false;
        }
        if (Payments.ZeroTotalBlocked(ChargeCents, _s.AllowZeroTotal))
        {
            Error = "Esta loja não vende com o valor igual a R$ 0,00. Confira os preços ou o desconto (Ajustes › Vendas).";
            return false;
        }
        var check = CurrentCheck();
        if (!Totals.Ok || !check.Ok || Busy) return false;
        var saleDiscount = SaleDiscountCents;
        // The sale discount is folded into the totals that are sent. Example: total 5000 with 500
        // off gives DiscountCents plus 500 and TotalCents 4500.
        var totals = saleDiscount <= 0
            ? Totals
            : Totals with
            {
                DiscountCents = Totals.DiscountCents + saleDiscount,
                TotalCents = Totals.TotalCents - saleDiscount,
            };
        var customer = Customer;
        var input = new SaleInput(_requestId, customer?.Id, _lines.Select(PizzaCart.ToSaleItem).ToList(), check.Payload,
            saleDiscount <= 0 ? null : saleDiscount, null, Counter ? true : null, null);
        // The sale discount is spread over the lines for the summary and for Done. The summary is
        // cut to 300 characters.
        var lines = Discounts.Spread(_lines, saleDiscount);
        var summary = string.Join(" · ", lines.Select(l => Money.FormatQuantity(l.QuantityMilli) + "× " + l.Description));
        if (summary.Length > 300) summary = summary[..300];
        Busy = true;
        Error = null;
        try
        {
            var outcome = await _s.Sales.CreateAsync(input, summary, totals.TotalCents, default).ConfigureAwait(true);
            Done = new Finished(outcome, lines, totals, check, customer);
            // Only a Done outcome reports the connection as good, starts a background sync and
            // starts the NFC-e for the new sale id; other outcomes reset the NFC-e status.
            _s.ReportConnection(outcome is SaleOutcome.Done);
            if (outcome is SaleOutcome.Done) _ = _s.BackgroundSyncAsync();
            if (outcome is SaleOutcome.Done done) _ = Nfce.StartAsync(done.Sale.Id);
            else Nfce.Reset();
            return true;
        }
        catch (ApiException e)
        {
            // Error starts as the server text. The branches below may replace it after refreshing
            // whatever the refusal code points to.
            Error = e.Message;
            if (e.Code == "cash_closed")
            {
                CashOpen = false;
                // Switches the cash warning on and records whether the closed cash belongs to the
                // store.
                StoreCash = e.Scope == "store";
            }
            if (e.Code == "price_not_allowed" && await RefreshPricesAsync().ConfigureAwait(true))
                Error = "Os preços foram atualizados conforme o cadastro. Confira o total e finalize de novo.";
            if (e.Code == "zero_total_blocked") _s.AllowZeroTotal = false;
            if (e.Code == "payment_method_invalid")
                await _s.SyncPaymentMethodsAsync().ConfigureAwait(true);
            // A refusal code tied to a composed menu resyncs that menu and reprices its lines. A
            // price-change code gets its own message; other menu codes show any repricing problem.
            var menu = ComposedLine.All.FirstOrDefault(l => l.IsMenuError(e.Code));
            var catalog = menu is null ? null : await _s.SyncMenuAsync(menu, true).ConfigureAwait(true);
            if (menu is not null && catalog is not null)
            {
                var repriced = RepricePizzas(catalog, menu);
                if (e.Code == menu.PriceChangedCode)
                    Error = repriced
                        ? $"O {menu.MenuName} mudou: o total agora é {TotalText}. Confira com o cliente e finalize de novo."
                        : $"O preço de {menu.SomeItem} mudou no servidor. Confira {menu.TheItems} do pedido e finalize de novo.";
                else if (Message is { } message)
                    Error = message;
            }
            if (e.Code == "promotion_invalid")
            {
                await RefreshPromotionsAsync().ConfigureAwait(true);
                ApplyPromotions();
            }
            return false;
        }
        finally
        {
            Busy = false;
        }
    }

    private async Task<bool> RefreshPricesAsync()
    {
        // If the sync fails, local prices are used. Lines with no product or no price are kept
        // unchanged; the result says whether any price differed.
        try { await _s.Products.SyncAsync(default).ConfigureAwait(true); }
        catch (ApiException) { }
        var products = await _s.Products.ByIdsAsync(_lines.Select(l => l.ProductId).ToList()).ConfigureAwait(true);
        var current = products.ToDictionary(p => p.Id);
        var changed = false;
        SetLines(_lines.Select(l =>
        {
            if (!current.TryGetValue(l.ProductId, out var p) || p.PriceCents is not { } price) return l;
            if (price != l.UnitPriceCents) changed = true;
            return l with { UnitPriceCents = price };
        }).ToList());
        return changed;
    }

    public void Restart()
    {
        // The new request id comes first, so the next sale is never sent under the old id.
        _requestId = Guid.NewGuid().ToString();
        SetLines([]);
        // Percent mode is turned off before the text is cleared, because changing the mode also
        // clears the text.
        SaleDiscountPercent = false;
        SaleDiscount = "";
        Customer = null;
        Payment = InitialPayment();
        Credit = null;
        Done = null;
        Nfce.Reset();
        Error = null;
        Message = null;
        Query = "";
        // Also closes any open category tab and filter.
        BrowseAll();
    }

    public async Task RefreshCashAsync()
    {
        // Checked only for users with cash access level 1 or more. A failed call leaves the state
        // unknown (null), which does not block Charge.
        if (_s.Me is not { } me || me.Level("cash") < 1) return;
        try
        {
            var cash = await _s.Api.GetAsync<CashOverview>("/cash", BelbezaJson.Default.CashOverview, default).ConfigureAwait(true);
            CashOpen = cash.Current is not null;
            StoreCash = cash.StoreCash;
        }
        catch (ApiException)
        {
            CashOpen = null;
        }
    }

    /// <summary>
    /// Fixed day/month/year format whatever the current culture.
    /// </summary>
    public static string DueDateText(DateOnly d) => d.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

    partial void OnTotalsChanged(CartTotals value) => NotifySaleDiscount();

    /// <summary>
    /// Moving the highlight needs a full receipt rebuild.
    /// </summary>
    partial void OnLastKeyChanged(long? value) => RebuildReceipt();

    partial void OnSelectedKeyChanged(long? value)
    {
        // Only rows whose selection flag changed are replaced.
        for (var i = 0; i < Receipt.Count; i++)
            if (Receipt[i].IsSelected != (Receipt[i].Key == value))
                Receipt[i] = Receipt[i] with { IsSelected = Receipt[i].Key == value };
    }

    partial void OnSaleDiscountChanged(string value)
    {
        // When masking changes the text, the reassignment runs this handler again with the masked
        // text, and the notification happens on that pass.
        var masked = SaleDiscountPercent ? Discounts.MaskPercent(value) : Money.MaskMoney(value);
        if (masked != value)
        {
            SaleDiscount = masked;
            return;
        }
        NotifySaleDiscount();
    }

    partial void OnSaleDiscountPercentChanged(bool value)
    {
        // Money and percent texts use different masks, so the text is cleared when the mode
        // changes.
        SaleDiscount = "";
        NotifySaleDiscount();
    }
}
