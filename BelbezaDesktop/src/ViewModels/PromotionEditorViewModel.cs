/*
 * Backs the window that creates or edits one promotion. It holds the name, the masked start and
 * end date and time text, the weekdays, and the product items with their discounts, and turns all
 * of it into a Problem text that gates SaveCommand. A new promotion starts from a default period;
 * an existing one shows the list row at once, then LoadAsync fetches it and Apply replaces every
 * field and item. Items come one at a time from a debounced search or a code lookup, or in bulk
 * from a category with the typed discount. Each server call sets Busy, puts any ApiException into
 * Error and then refreshes the owner's list.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Data;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// A promoção (`/promoções/:id`, aberta como janela na central). Três
/// faixas: o que é (nome, datas, dias), os produtos com o preço
/// promocional (um a um ou todos de uma vez) e as ações de ciclo —
/// organizadas em seções para ninguém precisar decifrar uma lista
/// única. Pausar/encerrar/excluir confirmam na tela, como a venda.
public sealed partial class PromotionEditorViewModel : ObservableObject
{
    /// <summary>
    /// Shared services used for products, promotions, server time and closing the dialog.
    /// </summary>
    private readonly AppServices _s;
    private readonly PromotionsViewModel _owner;
    /// <summary>
    /// Only Apply sets this: while it is null SaveAsync creates instead of updating, and RunAsync
    /// and DeleteAsync return without doing anything.
    /// </summary>
    private Promotion _promo; // null na criação
    /// <summary>
    /// Source of the latest search; each new query cancels the previous one, so only the newest
    /// text fills ProductResults.
    /// </summary>
    private CancellationTokenSource _searchCts;

    /// <summary>
    /// A null row means a new promotion. In that case nothing is fetched and Loading is cleared at
    /// once. Otherwise the row fills the header immediately while the full promotion loads.
    /// </summary>
    public PromotionEditorViewModel(AppServices s, PromotionsViewModel owner,
        PromotionRow row)
    {
        _s = s;
        _owner = owner;
        if (row == null)
        {
            // The period comes from the server clock, so the default start does not depend on this
            // machine's time.
            DefaultPeriod();
            Loading = false;
            LoadCategoriesAsync();
            return;
        }
        Name = row.Name;
        SetPeriod(row.StartsAt, row.EndsAt);
        SetDays(row.Weekdays);
        Number = row.Number;
        Status = row.Status;
        Result = PromoText.Result(row.SalesCount, row.DiscountGivenCents);
        // Not awaited: when the fetch finishes, Apply overwrites everything set above from the
        // row, and Loading stays true until it does, which keeps Save disabled.
        _ = LoadAsync(row.Id);
        LoadCategoriesAsync();
    }

    /// <summary>
    /// Number is 0 until a row or a loaded promotion supplies one.
    /// </summary>
    public bool IsNew => Number == 0;
    /// <summary>
    /// Title, IsNew and the Can* flags are computed from Number, so they are re-announced whenever
    /// Number changes.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Title),
        nameof(IsNew), nameof(CanPause), nameof(CanResume), nameof(CanEnd),
        nameof(CanRemove))]
    public partial int Number { get; private set; }
    public string Title => IsNew ? "Nova promoção" : $"Promoção #{Number}";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(StatusLabel),
        nameof(CanPause), nameof(CanResume), nameof(CanEnd), nameof(Ended))]
    public partial string Status { get; private set; } = "";
    public string StatusLabel => Promotions.StatusLabel(Status);
    public bool Ended => Status == "ended";

    [ObservableProperty] public partial string Result { get; private set; }
    [ObservableProperty] public partial string CreatedBy { get; private set; }

    /// Ler ou mudar. O escopo vem do dono (estabelecimento ou matriz).
    public bool CanEdit => _owner.CanEdit;
    /// <summary>
    /// Because `is` binds the or-pattern, pausing is allowed only from "active" or "scheduled". For
    /// example, "paused" fails here but passes CanResume.
    /// </summary>
    public bool CanPause => CanEdit && !IsNew &&
        Status is "active" or "scheduled";
    public bool CanResume => CanEdit && !IsNew && Status == "paused";
    public bool CanEnd => CanEdit && !IsNew &&
        Status is "active" or "paused" or "scheduled";
    /// <summary>
    /// Takes delete permission from the owner rather than from CanEdit, and does not look at
    /// Status.
    /// </summary>
    public bool CanRemove => _owner.CanDelete && !IsNew;

    // ---------- dados ----------

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand)),
        NotifyPropertyChangedFor(nameof(Problem))]
    private string name = "";
    /// <summary>
    /// The four text fields share these attributes: every keystroke re-evaluates Problem and
    /// PeriodText and asks SaveCommand to re-check.
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand)),
        NotifyPropertyChangedFor(nameof(Problem), nameof(PeriodText))]
    private string startDate = "", startTime = "", endDate = "", endTime = "";

    /// Mesmo jeito dos pagamentos e do cupom: a tela mascara enquanto
    /// o caixa digita, então o
    /// texto que chega aqui já vem no formato — e precisa ser reescrito.
    /// Reentrar só com o texto já no formato para e a tela não recicla
    /// o que está escrevendo.
    private static void Remask(string value, Func<string, string> mask,
        Action<string> set)
    {
        var masked = mask(value);
        if (masked != value) set(masked);
    }

    /// <summary>
    /// Each field goes through Remask with the date or time mask. Writing the masked text back
    /// raises this handler once more, and it stops there because the text no longer changes.
    /// </summary>
    partial void OnStartDateChanged(string value) =>
        Remask(value, Docs.MaskDate, v => StartDate = v);
    partial void OnStartTimeChanged(string value) =>
        Remask(value, PromoText.MaskTime, v => StartTime = v);
    partial void OnEndDateChanged(string value) =>
        Remask(value, Docs.MaskDate, v => EndDate = v);
    partial void OnEndTimeChanged(string value) =>
        Remask(value, PromoText.MaskTime, v => EndTime = v);

    /// <summary>
    /// Null when Compose cannot build an instant from the pair; PeriodText and Problem both treat
    /// null as an incomplete period.
    /// </summary>
    private DateTimeOffset? Start => PromoText.Compose(StartDate, StartTime);
    private DateTimeOffset? End => PromoText.Compose(EndDate, EndTime);

    /// "Dura 4 dias" / "O fim precisa ser depois do início." — sob as
    /// datas, atualizada a cada tecla.
    public string PeriodText
    {
        get
        {
            var s = Start;
            var e = End;
            if (s is null || e is null)
                return "Data dd/mm/aaaa e hora hh:mm (horário de São Paulo).";
            // Matches the ordering check in Problem, so the hint and the blocked Save give the
            // same message.
            if (e <= s) return "O fim precisa ser depois do início.";
            var span = e.Value - s.Value;
            // Spans under a day show hours with at most one decimal, so 2h30 gives 2.5 hours.
            // Longer spans round the day count with Math.Round's default to-even rule: 60 hours is
            // 2.5 days and shows "Dura 2 dias".
            return span.TotalHours < 24
                ? "Dura " + Math.Round(span.TotalHours, 1).ToString(
                    "0.#", Money.PtBr) + " h"
                : $"Dura {(int)Math.Round(span.TotalDays)} dias";
        }
    }

    /// <summary>
    /// Parses the server's ISO instants and converts them to São Paulo time before formatting. A
    /// value that does not parse leaves that side's text as it was.
    /// </summary>
    private void SetPeriod(string startIso, string endIso)
    {
        var start = Promotions.ParseInstant(startIso);
        if (start is not null)
        {
            var sp = PromoText.ToSp(start.Value);
            StartDate = sp.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            StartTime = sp.ToString("HH:mm", CultureInfo.InvariantCulture);
        }
        var end = Promotions.ParseInstant(endIso);
        if (end is not null)
        {
            var sp = PromoText.ToSp(end.Value);
            EndDate = sp.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            EndTime = sp.ToString("HH:mm", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Takes values that are already local and formats them as they are, with no conversion.
    /// </summary>
    private void SetPeriod(DateTime start, DateTime end)
    {
        StartDate = start.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        StartTime = start.ToString("HH:mm", CultureInfo.InvariantCulture);
        EndDate = end.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        EndTime = end.ToString("HH:mm", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The start is the current São Paulo time cut to the minute, and the end is 23:59 six days
    /// later. For example, day 3 at 10:37:42 gives day 3 10:37 through day 9 23:59.
    /// </summary>
    private void DefaultPeriod()
    {
        var now = PromoText.ToSp(_s.ServerNow).DateTime;
        var start = new DateTime(now.Year, now.Month, now.Day,
            now.Hour, now.Minute, 0);
        SetPeriod(start, start.Date.AddDays(6).AddHours(23).AddMinutes(59));
    }

    // ---------- dias ----------

    /// As sete bolinhas, segunda à frente. Como o POS: a primeira só
    /// desce por um duplo toque, para o caixa não desligar rodando.
    public IReadOnlyList<WeekdayOption> WeekdayOptions => _weekdayOptions ??=
        Promotions.WeekdaysMondayFirst
            .Select(d => new WeekdayOption(this, d)).ToList();
    /// <summary>
    /// Built on the first read and then reused, so DaysChanged refreshes the same option instances
    /// the screen is bound to.
    /// </summary>
    private List<WeekdayOption> _weekdayOptions;

    /// <summary>
    /// A fresh list on every read, Monday first, with true where that day is selected.
    /// </summary>
    public IReadOnlyList<bool> WeekdayDots =>
        Promotions.WeekdaysMondayFirst.Select(_days.Contains).ToList();
    public string RepeatText => Promotions.WeekdaysText(_days);
    [ObservableProperty] private bool repeatOpen;

    internal bool HasDay(int day) => _days.Contains(day);
    /// <summary>
    /// HashSet.Add returns true when the day was off, which turns it on. Otherwise the day was on
    /// and is removed, unless it is the only one left, so at least one day always stays selected.
    /// </summary>
    internal void ToggleDay(int day)
    {
        if (_days.Add(day)) { }
        else if (_days.Count == 1) return;  // a última não desliga
        else _days.Remove(day);
        DaysChanged();
    }
    /// <summary>
    /// Values outside 0–6 are dropped. A null list, or one with nothing left after filtering such
    /// as [7, -1], falls back to every weekday.
    /// </summary>
    private void SetDays(IEnumerable<int> days)
    {
        var list = (days ?? []).Where(d => d is >= 0 and <= 6).ToList();
        _days.Clear();
        foreach (var d in list.Count == 0 ? Promotions.AllWeekdays : list)
            _days.Add(d);
        DaysChanged();
    }
    /// <summary>
    /// Starts with every day. This set alone feeds the dots, RepeatText and the Weekdays that are
    /// saved.
    /// </summary>
    private readonly HashSet<int> _days = [.. Promotions.AllWeekdays];
    /// <summary>
    /// The option objects and the two computed properties do not watch the set, so every change to
    /// it must end here.
    /// </summary>
    private void DaysChanged()
    {
        foreach (var o in WeekdayOptions) o.Refresh();
        OnPropertyChanged(nameof(RepeatText));
        OnPropertyChanged(nameof(WeekdayDots));
    }

    [RelayCommand] private void EveryDay() => SetDays(Promotions.AllWeekdays);
    /// <summary>
    /// Day numbers here use 1–5 for weekdays and 0 and 6 for the weekend.
    /// </summary>
    [RelayCommand] private void WorkDays() => SetDays([1, 2, 3, 4, 5]);
    [RelayCommand] private void Weekends() => SetDays([0, 6]);

    /// <summary>
    /// Sorted ascending for the request, whatever order the days were toggled in.
    /// </summary>
    private List<int> Weekdays => _days.Order().ToList();

    // ---------- produtos ----------

    public ObservableCollection<PromotionItemViewModel> Items { get; } = [];
    /// <summary>
    /// Exactly one item uses the singular; zero reads "0 produtos".
    /// </summary>
    public string ItemsText => Items.Count == 1 ? "1 produto"
        : $"{Items.Count} produtos";

    [ObservableProperty]
    private string productQuery = "";

    public ObservableCollection<LocalProduct> ProductResults { get; } = [];

    partial void OnProductQueryChanged(string value) =>
        _ = SearchProductsAsync(value);

    /// <summary>
    /// Debounce: each call cancels the previous one and waits 120 ms. A keystroke during the wait
    /// cancels the delay, and the TaskCanceledException is swallowed below.
    /// </summary>
    private async Task SearchProductsAsync(string q)
    {
        _searchCts?.Cancel();
        var cts = _searchCts = new CancellationTokenSource();
        try
        {
            await Task.Delay(120, cts.Token);
            ProductResults.Clear();
            // A blank query leaves the results empty, because they were cleared just before.
            if (q.Trim().Length == 0) return;
            // Products already in the list are left out, so up to 12 are requested and at most 8
            // of the rest are shown.
            var taken = Items.Select(i => i.ProductId).ToHashSet();
            var found = await _s.Products.SearchAsync(q, limit: 12);
            // SearchAsync is not given the token, so a query typed while the search ran is only
            // noticed here, and the stale results are dropped.
            if (cts.IsCancellationRequested) return;
            foreach (var p in found.Where(p => !taken.Contains(p.Id)).Take(8))
                ProductResults.Add(p);
        }
        catch (TaskCanceledException) { }
    }

    [RelayCommand]
    private void AddProduct(LocalProduct p)
    {
        // Null and duplicate products are ignored, and the 1,000-item limit is checked before
        // anything is added.
        if (p == null || Items.Any(i => i.ProductId == p.Id)) return;
        if (Items.Count >= 1000)
        {
            Error = "Uma campanha pode ter até 1.000 produtos.";
            return;
        }
        // The new item takes the current bulk kind. When the bulk value parses, it is rewritten
        // from its units (basis points via PercentInput, cents via CentsToMask); otherwise the
        // item starts empty.
        Items.Add(new PromotionItemViewModel(this, p.Id, p.Code, p.Description,
            p.PriceCents, p.Active, BulkKind,
            BulkUnits is { } u ? (BulkKind == "percent"
                ? PromoText.PercentInput(u) : Money.CentsToMask(u)) : ""));
        // Dropping it from the results keeps a second click from targeting the same product.
        ProductResults.Remove(p);
        ItemChanged();
    }

    /// Enter adiciona o produto exato do código que o caixa bipou —
    /// bipagem vale mesmo aqui, fora da venda.
    public async Task AddFromQueryAsync()
    {
        // An exact code comes first. If there is none, a search limited to 2 tells whether the
        // text matches a single product: exactly one is added, while two or none add nothing.
        var q = ProductQuery.Trim();
        if (q.Length == 0) return;
        var one = await _s.Products.ByCodeAsync(q);
        if (one == null)
        {
            // Uma busca por nome/referência que devolveu um produto só:
            // os dois gestos convergem para o mesmo clique.
            var found = await _s.Products.SearchAsync(q, limit: 2);
            if (found is { Count: 1 }) one = found[0];
        }
        if (one == null) return;
        AddProduct(one);
        // Clearing the query starts a new search with empty text, which empties the results.
        ProductQuery = "";
    }

    /// <summary>
    /// Any item can be removed. When it came in through a category, that category's chip is rebuilt
    /// with the count that remains.
    /// </summary>
    internal void RemoveItem(PromotionItemViewModel item)
    {
        Items.Remove(item);
        var via = item.ViaCategory;
        if (via is not null)
        {
            // Quem saiu da categoria: o selo conta o que sobrou, e some
            // quando não sobrou ninguém.
            var chip = AddedCategories.FirstOrDefault(c => c.Id == via);
            if (chip is not null)
            {
                // The chip is replaced at the same index rather than changed, which keeps its
                // place in the row. A chip showing 5 becomes 4, and it is simply dropped when 0
                // remain.
                var i = AddedCategories.IndexOf(chip);
                var left = Items.Count(x => x.ViaCategory == via);
                AddedCategories.RemoveAt(i);
                if (left > 0)
                    AddedCategories.Insert(i, new CategoryChip(this, via,
                        chip.Name, left));
            }
        }
        ItemChanged();
    }
    /// <summary>
    /// ItemsText and Problem do not watch Items or item values, so every change to the list must
    /// call this to refresh them and Save.
    /// </summary>
    internal void ItemChanged()
    {
        OnPropertyChanged(nameof(ItemsText));
        OnPropertyChanged(nameof(Problem));
        SaveCommand.NotifyCanExecuteChanged();
    }

    // ---------- desconto de todos ----------

    [ObservableProperty,
        NotifyPropertyChangedFor(nameof(BulkIsPercent), nameof(BulkIsAmount),
            nameof(BulkPlaceholder)),
        NotifyCanExecuteChangedFor(nameof(ApplyAllCommand)),
        NotifyCanExecuteChangedFor(nameof(AddCategoryCommand))]
    private string bulkKind = "percent";
    [ObservableProperty,
        NotifyCanExecuteChangedFor(nameof(ApplyAllCommand)),
        NotifyCanExecuteChangedFor(nameof(AddCategoryCommand))]
    private string bulkValue = "";

    /// <summary>
    /// Setting false does nothing, so only the option being switched on changes the kind.
    /// </summary>
    public bool BulkIsPercent
    {
        get => BulkKind == "percent";
        set { if (value) BulkKind = "percent"; }
    }
    public bool BulkIsAmount
    {
        get => BulkKind == "amount";
        set { if (value) BulkKind = "amount"; }
    }
    public string BulkPlaceholder => BulkIsPercent ? "10" : "0,00";

    /// Qualquer mudança do tipo zera o que o caixa digitou no outro.
    partial void OnBulkKindChanged(string value) => BulkValue = "";

    /// <summary>
    /// The same remasking as the date fields, with the mask chosen by the current kind.
    /// </summary>
    partial void OnBulkValueChanged(string value)
    {
        var masked = BulkIsPercent
            ? PromoText.MaskPercent(value) : Money.MaskMoney(value);
        if (masked != value) BulkValue = masked;
    }

    /// O que o caixa digitou, em unidades da regra: basis points para a
    /// porcentagem, centavos para o preço. 0 ou vazio → não vale.
    private long? BulkUnits => BulkIsPercent
        ? PromoText.ParsePercentBp(BulkValue)
        : Money.MaskToCents(BulkValue) is > 0 and var c ? c : null;

    /// <summary>
    /// Needs a positive parsed value and at least one item; an amount of "0,00" gives null units
    /// and keeps the command off.
    /// </summary>
    private bool CanApplyAll() => BulkUnits is not null && Items.Count > 0;

    // ---------- duas maneiras de montar a lista ----------

    /// "Produto" ou "Categoria": o seletor grande na cara da janela.
    [ObservableProperty,
        NotifyPropertyChangedFor(nameof(ByCategory), nameof(ByProduct),
            nameof(BulkLabel))]
    private string addMode = "category";

    /// <summary>
    /// Starts in category mode.
    /// </summary>
    public bool ByCategory => AddMode == "category";
    public bool ByProduct => AddMode == "product";

    /// Aplicar a categoria traz produto cujo preço o caixa nunca viu:
    /// o rótulo só fala "desconto" até escolher a categoria.
    public string BulkLabel => ByCategory
        ? "Desconto para a categoria:" : "Desconto ao adicionar:";

    /// Categorias vendíveis do catálogo cacheado: a raiz com as filhas
    /// no nível abaixo — como a busca do caixa e o estoque agrupam.
    public ObservableCollection<PromoCategoryOption> Categories { get; } = [];
    /// <summary>
    /// Categories does not report this itself; LoadCategoriesAsync raises it after filling the
    /// list.
    /// </summary>
    public bool HasCategories => Categories.Count > 0;

    [ObservableProperty,
        NotifyCanExecuteChangedFor(nameof(AddCategoryCommand))]
    private PromoCategoryOption selectedCategory;

    public ObservableCollection<CategoryChip> AddedCategories { get; } = [];

    [ObservableProperty] public partial string CategoryMessage { get; private set; }

    /// <summary>
    /// Builds a flat list in which each root is followed by its direct children, labelled "Root ›
    /// Child". A category whose parent is not a root is never listed.
    /// </summary>
    private async Task LoadCategoriesAsync()
    {
        var all = await _s.Products.CategoriesAsync();
        Categories.Clear();
        foreach (var root in all.Where(c => c.ParentId is null))
        {
            Categories.Add(new PromoCategoryOption(root.Id, root.Name, root.Name));
            foreach (var sub in all.Where(x => x.ParentId == root.Id))
                Categories.Add(new PromoCategoryOption(sub.Id,
                    root.Name + " › " + sub.Name, sub.Name));
        }
        OnPropertyChanged(nameof(HasCategories));
    }

    /// <summary>
    /// Blocked without a category, without a positive discount, or while Busy.
    /// </summary>
    private bool CanAddCategory() =>
        SelectedCategory is not null && BulkUnits is not null && !Busy;

    /// Os produtos ativos da categoria entram com o desconto digitado,
    /// de uma vez só. Produto que já estava na lista não é duplicado:
    /// o mesmo desconto vale para ele também.
    [RelayCommand(CanExecute = nameof(CanAddCategory))]
    private async Task AddCategoryAsync()
    {
        // The category and units are read once, so changes made during the search do not affect
        // this run.
        var cat = SelectedCategory;
        if (cat is null || BulkUnits is not { } units) return;
        // Empty text with a category filter lists the category's active products, up to 5,000.
        var found = await _s.Products.SearchAsync("", onlyActive: true,
            limit: 5000, category: cat.Id);
        if (found.Count == 0)
        {
            CategoryMessage = cat.Name + ": nenhum produto ativo nesta categoria.";
            return;
        }
        var byId = Items.ToDictionary(i => i.ProductId);
        var novos = found.Where(p => !byId.ContainsKey(p.Id)).ToList();
        // Only products not already listed count toward the limit. For example, 990 items plus 15
        // new ones makes 1,005, so the error is shown and nothing is added.
        if (Items.Count + novos.Count > 1000)
        {
            Error = "Uma campanha pode ter até 1.000 produtos. " +
                    $"Esta categoria levaria a {Items.Count + novos.Count}.";
            return;
        }
        Error = null;
        foreach (var p in found)
        {
            // A product that was already listed gets the new kind and text, but keeps its
            // ViaCategory, so it is not counted under this chip.
            if (byId.TryGetValue(p.Id, out var existing))
            {
                existing.Kind = BulkKind;
                existing.Value = BulkValue;
            }
            else
            {
                Items.Add(new PromotionItemViewModel(this, p.Id, p.Code,
                    p.Description, p.PriceCents, p.Active, BulkKind, BulkValue)
                {
                    ViaCategory = cat.Id,
                });
            }
        }
        // The chip counts only items tagged with this category. If every product found was already
        // listed, the count can be 0 and no chip appears.
        var count = Items.Count(i => i.ViaCategory == cat.Id);
        var old = AddedCategories.FirstOrDefault(c => c.Id == cat.Id);
        if (old is not null) AddedCategories.Remove(old);
        if (count > 0)
            AddedCategories.Add(new CategoryChip(this, cat.Id, cat.Name, count));
        // The message counts every product found, including ones that were already in the list.
        CategoryMessage = $"{cat.Name}: " +
            (found.Count == 1 ? "1 produto" : $"{found.Count} produtos") +
            $" com {Promotions.FormatDiscount(BulkKind, units)} de desconto.";
        ItemChanged();
    }

    /// Tira da lista todos os produtos que entraram por esta categoria.
    internal void RemoveCategory(CategoryChip chip)
    {
        foreach (var i in Items.Where(x => x.ViaCategory == chip.Id).ToList())
            Items.Remove(i);
        AddedCategories.Remove(chip);
        CategoryMessage = null;
        ItemChanged();
    }

    /// <summary>
    /// Copies the kind and the raw text to every item, overwriting any discount set one by one.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanApplyAll))]
    private void ApplyAll()
    {
        foreach (var i in Items)
        {
            i.Kind = BulkKind;
            i.Value = BulkValue;
        }
        ItemChanged();
    }

    // ---------- estado ----------

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    public partial bool Loading { get; private set; } = true;
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    public partial bool Busy { get; private set; }
    [ObservableProperty] public partial string Error { get; private set; }

    /// O que falta para liberar o botão salvar — o texto some do caixa
    /// assim que falta nada (mesma sede do PriceEditorViewModel).
    public string Problem
    {
        get
        {
            // Spaces are collapsed and trimmed before measuring, so "  Black   Friday " counts as
            // "Black Friday", 12 characters. Only spaces are collapsed. The checks run in order,
            // and the first failure is the message shown.
            var nm = string.Join(' ', Name.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            if (nm.Length == 0) return "Dê um nome à promoção.";
            if (nm.Length > 80)
                return "O nome pode ter até 80 caracteres.";
            var s = Start;
            var e = End;
            if (s is null || e is null) return "Confira as datas e horas de início e fim.";
            if (e <= s) return "O fim precisa ser depois do início.";
            // The end is compared with server time, so a promotion that has already ended cannot
            // be saved again.
            if (e <= _s.ServerNow) return "O fim precisa ser no futuro.";
            // 1,095 days is the limit; a span of 1,095.5 days already fails.
            if ((e.Value - s.Value).TotalDays > 1095)
                return "A campanha pode durar até 3 anos.";
            if (Items.Count == 0) return "Adicione ao menos um produto.";
            if (Items.Any(i => !i.Valid))
                return "Informe o desconto de todos os produtos (% até 100 ou R$).";
            // Null means nothing is missing, and CanSave relies on exactly that.
            return null;
        }
    }

    /// <summary>
    /// Needs edit permission, no request in flight, a finished load, and no Problem.
    /// </summary>
    private bool CanSave() => CanEdit && !Busy && !Loading && Problem == null;

    [RelayCommand(CanExecute = nameof(CanSave))]
    private async Task SaveAsync()
    {
        Busy = true;
        Error = null;
        // The name is normalized the same way Problem checked it, so what was validated is what
        // gets sent.
        var nm = string.Join(' ', Name.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        // Units, Start and End are dereferenced directly; the command only runs once Problem has
        // passed, which needs both dates and every item Valid.
        var items = Items.Select(i =>
            new PromotionItemInput(i.ProductId, i.Kind, i.Units!.Value)).ToList();
        try
        {
            // With nothing loaded this is a create. Otherwise the update carries the Version from
            // the last Apply.
            if (_promo == null)
                await _s.Promotions.CreateAsync(new PromotionInput(nm,
                    Promotions.ToIso(Start!.Value), Promotions.ToIso(End!.Value),
                    items, Weekdays));
            else
                await _s.Promotions.UpdateAsync(_promo.Id, new PromotionUpdate(nm,
                    Promotions.ToIso(Start!.Value), Promotions.ToIso(End!.Value),
                    items, Weekdays, _promo.Version));
            // On success the dialog closes before the list refreshes. On an ApiException it stays
            // open and shows the error.
            _s.CloseDialog();
            await _owner.RefreshAsync();
        }
        catch (ApiException e)
        {
            Error = PromoText.Error(e);
        }
        finally
        {
            Busy = false;
        }
    }

    // Ciclo. Sem generator — a ação vira a string que o back espera.
    [RelayCommand] private Task PauseAsync() => RunAsync("pause");
    /// <summary>
    /// Pause and resume go straight to the server with no confirmation.
    /// </summary>
    [RelayCommand] private Task ResumeAsync() => RunAsync("resume");

    /// Pausar e retomar são imediatos; encerrar e excluir passam pelas
    /// duas telas de confirmação, como vender na retaguarda.
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ConfirmText),
        nameof(ConfirmAction), nameof(Confirming))]
    public partial string Pending { get; private set; }
    /// <summary>
    /// Pending is "end", "delete" or null, and the confirmation panel shows while it is set.
    /// </summary>
    public bool Confirming => Pending != null;
    public string ConfirmText => Pending == "delete"
        ? "Excluir esta promoção? Ela some da lista e deixa de valer na venda. " +
          "As vendas feitas continuam com o desconto."
        : "Encerrar agora? A promoção deixa de valer na venda a partir deste momento.";
    public string ConfirmAction => Pending == "delete" ? "Excluir" : "Encerrar agora";

    [RelayCommand] private void AskEnd() => Pending = "end";
    [RelayCommand] private void AskDelete() => Pending = "delete";
    [RelayCommand] private void CancelConfirm() => Pending = null;

    /// <summary>
    /// Pending is cleared after the action finishes, whether it succeeded or failed, because both
    /// actions catch ApiException themselves.
    /// </summary>
    [RelayCommand]
    private async Task ConfirmAsync()
    {
        if (Pending == "end") await RunAsync("end");
        else if (Pending == "delete") await DeleteAsync();
        Pending = null;
    }

    /// <summary>
    /// Returns silently before the promotion is loaded or while a request is running, which also
    /// stops double clicks.
    /// </summary>
    private async Task RunAsync(string action)
    {
        if (_promo == null || Busy) return;
        Busy = true;
        Error = null;
        try
        {
            var p = await _s.Promotions.ActionAsync(_promo.Id, action);
            // The server returns the updated promotion, and Apply replaces every field and item
            // with it, including edits that were not saved.
            Apply(p);
            await _owner.RefreshAsync();
        }
        catch (ApiException e)
        {
            Error = PromoText.Error(e);
        }
        finally
        {
            Busy = false;
        }
    }

    /// <summary>
    /// Unlike the lifecycle actions, a successful delete closes the window before the owner's list
    /// refreshes.
    /// </summary>
    private async Task DeleteAsync()
    {
        if (_promo == null || Busy) return;
        Busy = true;
        Error = null;
        try
        {
            await _s.Promotions.DeleteAsync(_promo.Id);
            _s.CloseDialog();
            await _owner.RefreshAsync();
        }
        catch (ApiException e)
        {
            Error = PromoText.Error(e);
        }
        finally
        {
            Busy = false;
        }
    }

    /// <summary>
    /// Ignored while Busy, so the window cannot close in the middle of a request.
    /// </summary>
    [RelayCommand] private void Cancel()
    {
        if (!Busy) _s.CloseDialog();
    }

    /// <summary>
    /// An offline failure gets its own message, and Loading stays true, so nothing can be saved
    /// from a partial state.
    /// </summary>
    private async Task LoadAsync(string id)
    {
        Loading = true;
        try
        {
            Apply(await _s.Promotions.GetAsync(id));
            Loading = false;
        }
        catch (ApiException e)
        {
            Error = e.Offline
                ? "Sem internet: abra a promoção quando a conexão voltar."
                : PromoText.Error(e);
        }
    }

    /// <summary>
    /// Keeps the promotion for its Id and Version and rebuilds the items from the server. The
    /// rebuilt items have no ViaCategory, and each stored value is converted back to input text
    /// according to its kind.
    /// </summary>
    private void Apply(Promotion p)
    {
        _promo = p;
        Number = p.Number;
        Status = p.Status;
        Name = p.Name;
        SetPeriod(p.StartsAt, p.EndsAt);
        SetDays(p.Weekdays);
        Result = PromoText.Result(p.SalesCount, p.DiscountGivenCents);
        // CreatedBy is null when there is no creator name, and the date is appended only when
        // CreatedAt is present.
        CreatedBy = string.IsNullOrEmpty(p.CreatedByName) ? null
            : "Criada por " + p.CreatedByName
              + (p.CreatedAt != null ? " em " + PromoText.Stamp(p.CreatedAt) : "");
        Items.Clear();
        foreach (var it in p.Items)
            Items.Add(new PromotionItemViewModel(this, it.ProductId, it.Code,
                it.Description, it.PriceCents, it.ProductStatus == "active",
                it.Kind, it.Kind == "percent"
                    ? PromoText.PercentInput(it.Value) : Money.CentsToMask(it.Value)));
        ItemChanged();
    }
}
