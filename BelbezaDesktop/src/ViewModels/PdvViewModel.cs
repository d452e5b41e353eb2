using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// Item do cupom na lateral do PDV: o número 1‑based na venda e a linha
/// do carrinho.
/// </summary>
public sealed record PdvLine(int Number, CartRow Row, bool IsLast)
{
    /// <inheritdoc cref="CartRow.Key"/>
    public long Key => Row.Key;
    /// <summary>A linha selecionada no modo multi.</summary>
    public bool IsSelected { get; init; }
    public bool IsMarked { get; init; }
    public string ProductId => Row.Line.ProductId;
    public string? PhotoId => Row.Line.PhotoId;
    public string NumberText => Number.ToString("000", CultureInfo.InvariantCulture);
    public string Description => Row.Description;
    public string Code => Row.Line.Code;
    /// <summary>
    /// Weighed lines go through the scale formatter with the quantity cast to int; other lines use
    /// the thousandths formatter.
    /// </summary>
    public string Quantity => Row.Line.Weighed
        ? Belbeza.Core.Scales.ScaleFormat.Kg((int)Row.Line.QuantityMilli)
        : Money.FormatQuantity(Row.Line.QuantityMilli);
    public string UnitPrice => Money.Brl(Row.Line.UnitPriceCents);
    public string Total => Row.Total;
    /// <summary>Desconto de item.</summary>
    public bool HasDiscount => Row.Line.DiscountCents > 0;
    /// <summary>
    /// Null when there is no item discount, so the discount row can be hidden.
    /// </summary>
    public string? Discount => Row.Line.DiscountCents > 0
        ? "desconto " + Money.Brl(Row.Line.DiscountCents)
        : null;
    public bool Ok => Row.Line.Ok;
    /// <inheritdoc cref="CartRow.Promo"/>
    public string? Promo => Row.Promo;
    public string? WasTotal => Row.WasTotal;

    /// <summary>Os sabores da pizza, como aparecem na tela.</summary>
    public string? PizzaDetail => PizzaCart.ScreenDetail(Row.Line);

    /// <summary>A observação do produto, na linha de baixo — só aparece quando
    /// houver.</summary>
    public string? NoteText => Row.Line.Note is { Length: > 0 } n ? "Obs.: " + n : null;
}

/// <summary>
/// A tela de venda (Belbeza PDV): o cupom à esquerda vivo, o produto em destaque ao
/// centro e o passo da venda à direita. O carrinho é o do <see cref="PosViewModel"/>
/// recebido — esta tela e a busca cheia (<see cref="PosPage"/>) compartilham
/// a venda em curso.
/// </summary>
public sealed partial class PdvViewModel : ObservableObject, IActivatable, ISalePage, IDisposable
{
    private readonly AppServices _s;
    private readonly System.Windows.Threading.DispatcherTimer _clock;

    /// <summary>
    /// This overload gets a PosViewModel of its own, so it shares the sale with no other screen.
    /// </summary>
    public PdvViewModel(AppServices s) : this(s, new PosViewModel(s), false)
    {
    }

    /// <param name="inDialog">True quando esta tela abre dentro do dialog de vendas.</param>
    public PdvViewModel(AppServices s, PosViewModel pos, bool inDialog)
    {
        _s = s;
        Pos = pos;
        InDialog = inDialog;
        // The subscriptions are made before the first Rebuild, so no change after construction is
        // missed.
        Pos.PropertyChanged += OnPosChanged;
        Pos.Results.CollectionChanged += OnResultsChanged;
        _s.PropertyChanged += OnServicesChanged;
        // O relógio da tela inicial, batendo devagar o bastante para não atrapalhar.
        _clock = new System.Windows.Threading.DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(20),
        };
        _clock.Tick += OnClock;
        _clock.Start();
        Rebuild();
    }

    private void OnClock(object? sender, EventArgs e) => OnPropertyChanged(nameof(Now));

    private void OnResultsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        OnPropertyChanged(nameof(ResultsTitle));
        OnPropertyChanged(nameof(ResultsKeys));
        OnPropertyChanged(nameof(ResultsEmpty));
    }

    public PosViewModel Pos { get; }
    public bool InDialog { get; }
    /// <summary>A tela cheia é do modo janela — dentro do dialog de vendas ela esconderia a moldura do dialog.</summary>
    public bool CanFullScreen => !InDialog;

    /// <summary>O modo de seleção múltipla da venda em curso.</summary>
    public bool MultiSelect => Pos.MultiSelect;

    /// <summary>O ShellViewModel deste terminal — a tela cheia mora lá.</summary>
    public ShellViewModel? Shell { get; init; }
    [RelayCommand]
    private void ToggleFullScreen() => Shell?.ToggleFullScreen();

    /// <summary>A venda em curso.</summary>
    public PosViewModel ActivePos => Pos;

    /// <summary>O item lançado por último — destacado no cupom. Mantém o nome
    /// <see cref="Last"/> para não mexer no XAML.</summary>
    [ObservableProperty]
    public partial PdvLine? Last { get; private set; }
    public bool HasLast => Last is not null;

    /// <summary>O cupom: todos os itens, o lançado por último por último.</summary>
    public ObservableCollection<PdvLine> Items { get; } = [];

    /// <summary>Itens na venda.</summary>
    public string ItemsCount => Pos.Totals.Items.ToString(CultureInfo.InvariantCulture);
    /// <summary>"item na venda"/"itens na venda".</summary>
    public string ItemsLabel => Pos.Totals.Items == 1 ? "item na venda" : "itens na venda";
    public string Units
    {
        get
        {
            // QuantityMilli is in thousandths, so 1000 is exactly one unit; 2500 prints as 2,5
            // unidades. Weighed lines are summed in the same thousandths.
            var qty = Pos.Lines.Sum(l => l.Line.QuantityMilli);
            return qty == 0
                ? "Nenhuma unidade"
                : Money.FormatQuantity(qty) + " " + (qty == 1000 ? "unidade" : "unidades");
        }
    }
    public string Subtotal => Money.Brl(Pos.Totals.SubtotalCents);

    /// <summary>Desconto aplicado — soma o de item e o da venda.</summary>
    private long AllDiscounts => Pos.Totals.DiscountCents + Pos.SaleDiscountCents;
    public string Discount => AllDiscounts > 0 ? "− " + Money.Brl(AllDiscounts) : Money.Brl(0);
    public bool HasDiscount => AllDiscounts > 0;
    /// <summary>O que compõe o desconto — promoções e desconto no total.</summary>
    public string DiscountHint => Pos.Totals.PromoCents > 0
        ? (Pos.SaleDiscountCents > 0
            ? $"promoções {Money.Brl(Pos.Totals.PromoCents)}\nno total {Money.Brl(Pos.SaleDiscountCents)}"
            : $"promoções\n{Money.Brl(Pos.Totals.PromoCents)}")
        : Pos.SaleDiscountCents > 0
            ? $"no total\n{Money.Brl(Pos.SaleDiscountCents)}"
            : "tecla F9";
    public string Total => Pos.TotalText;

    /// <summary>O título da lista de produtos.</summary>
    public string ResultsTitle =>
        Pos.Query.Length > 0 ? "PRODUTOS ENCONTRADOS"
        : Pos.Results.Count == 1 ? "1 PRODUTO"
        : Pos.Results.Count.ToString("N0", Money.PtBr) + " PRODUTOS";

    public string ResultsKeys =>
        Pos.Query.Length > 0
            ? "↓ escolhe  ·  Enter lança  ·  Esc limpa"
            : "↓ escolhe  ·  Enter lança  ·  Esc mostra todos";

    /// <summary>
    /// A catalog problem takes precedence over the other empty messages, because in that case no
    /// search could find anything.
    /// </summary>
    public string ResultsEmpty =>
        _s.CatalogProblem is not null
            ? "Sem produtos: o catálogo não chegou a este PDV (veja o aviso acima)."
            : Pos.Query.Length > 0
                ? "Nenhum produto com esse nome ou código. Cadastre o produto no painel web (painel-web.example)."
                : "Nenhum produto com preço aqui. Cadastre no painel web (painel-web.example) e sincronize em Ajustes.";

    /// <summary>
    /// The logged-in user's name comes first, the local operator name next, and an empty string
    /// when neither is known.
    /// </summary>
    public string Operator => _s.Me?.User?.Name ?? _s.Operator ?? "";
    public string Store => _s.Me?.Company?.TradeName ?? _s.Me?.Company?.Name ?? "";
    /// <summary>
    /// The clock shows only minutes, so a 20 second tick keeps it at most that far behind.
    /// </summary>
    public string Now => DateTime.Now.ToString("ddd, dd 'de' MMM · HH:mm", Money.PtBr);
    public string Connection => _s.Online ? "Online" : "Sem internet · as vendas ficam guardadas";
    public bool Online => _s.Online;

    private void OnPosChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            // Totals or LastKey changing means lines were added, removed or edited, so the whole
            // receipt and every count and total is rebuilt.
            case nameof(Pos.Totals) or nameof(Pos.LastKey):
                Rebuild();
                break;
            // A change in ChargeCents only touches the discount and total, so the item list is
            // left alone.
            case nameof(Pos.ChargeCents):
                OnPropertyChanged(nameof(Discount));
                OnPropertyChanged(nameof(HasDiscount));
                OnPropertyChanged(nameof(DiscountHint));
                OnPropertyChanged(nameof(Total));
                break;
        }
    }

    private void OnServicesChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(AppServices.Online))
        {
            OnPropertyChanged(nameof(Online));
            OnPropertyChanged(nameof(Connection));
        }
        if (e.PropertyName == nameof(AppServices.CatalogProblem))
            OnPropertyChanged(nameof(ResultsEmpty));
        if (e.PropertyName is nameof(AppServices.Me) or nameof(AppServices.Operator))
        {
            OnPropertyChanged(nameof(Operator));
            OnPropertyChanged(nameof(Store));
        }
    }

    private void Rebuild()
    {
        // The receipt is rebuilt from scratch on every change, so each PdvLine is a fresh record
        // and numbering always runs 1..n in cart order; a removed item renumbers the ones after
        // it.
        var last = Pos.LastKey;
        Items.Clear();
        var n = 0;
        foreach (var l in Pos.Lines)
            Items.Add(new PdvLine(++n, l, l.Key == last));
        // When no line matches LastKey (for instance it was removed), the highlight falls back to
        // the final line; on an empty cart Last becomes null and HasLast false.
        Last = Items.FirstOrDefault(i => i.IsLast) ?? Items.LastOrDefault();
        OnPropertyChanged(nameof(HasLast));
        OnPropertyChanged(nameof(ItemsCount));
        OnPropertyChanged(nameof(ItemsLabel));
        OnPropertyChanged(nameof(Units));
        OnPropertyChanged(nameof(Subtotal));
        OnPropertyChanged(nameof(Discount));
        OnPropertyChanged(nameof(HasDiscount));
        OnPropertyChanged(nameof(DiscountHint));
        OnPropertyChanged(nameof(Total));
    }

    /// <summary>
    /// When the cart is empty and there is no query, the full list is shown; otherwise the current
    /// search is refreshed so a sale in progress keeps its results.
    /// </summary>
    public void Activated()
    {
        Pos.RefreshCashAsync();
        _s.SyncSaleSettingsAsync();
        if (!Pos.HasItems && Pos.Query.Length == 0) Pos.BrowseAll();
        else Pos.RefreshResultsAsync();
        Pos.RefreshPromotionsAsync();
        // Volta de outra tela: o relógio não espera os 20s do próximo tique.
        OnPropertyChanged(nameof(Now));
    }

    /// <summary>
    /// The handlers on Pos and services are removed because Pos can outlive this screen when it is
    /// shared with the full search, and it would otherwise keep this view model alive.
    /// </summary>
    public void Dispose()
    {
        _clock.Stop();
        _clock.Tick -= OnClock;
        Pos.PropertyChanged -= OnPosChanged;
        Pos.Results.CollectionChanged -= OnResultsChanged;
        _s.PropertyChanged -= OnServicesChanged;
    }
}

/// <summary>Uma opção da escolha de pizza (tamanho, borda…).</summary>
public sealed partial class PizzaChoice(string id, string label, Action<PizzaChoice> pick) : ObservableObject
{
    public string Id { get; } = id;
    public string Label { get; } = label;
    public string? Detail { get; init; }
    public string? Price { get; init; }
    public string? Hotkey { get; init; }
    public System.Windows.Media.ImageSource? Image { get; init; }

    [ObservableProperty]
    public partial bool IsSelected { get; set; }

    [RelayCommand]
    private void Pick() => pick(this);
}

/// <summary>Um sabor da escolha de pizza.</summary>
public sealed partial class FlavorTile(PizzaFlavor flavor, int code, string price, Action<FlavorTile> pick) : ObservableObject
{
    public PizzaFlavor Flavor { get; } = flavor;
    public string Id => Flavor.Id;
    public int Code { get; } = code;
    public string CodeText => Code.ToString(CultureInfo.InvariantCulture);
    public string Name => Flavor.Name;
    public string Description => Flavor.Description;
    public string Price { get; } = price;
    public bool IsSweet => Flavor.IsSweet;
    /// <summary>
    /// Every tile defaults to the same badge text whatever the flavour kind; KindLabel is the one
    /// that follows IsSweet.
    /// </summary>
    public string Badge { get; init; } = "doce";
    public string KindLabel { get; init; }
        = flavor.IsSweet ? "Doce" : "Salgada";

    [ObservableProperty]
    public partial System.Windows.Media.ImageSource? Image { get; set; }

    /// <summary>
    /// Setting Slot also raises IsChosen, so a tile's chosen state changes with its slot.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsChosen))]
    public partial int? Slot { get; set; }

    public bool IsChosen => Slot is not null;

    [ObservableProperty]
    public partial string? SlotText { get; set; }

    [RelayCommand]
    private void Pick() => pick(this);
}

/// <summary>Um pedaço da pizza em montagem.</summary>
public sealed partial class FlavorSlot(int index, Action<FlavorSlot, string> act) : ObservableObject
{
    public int Index { get; } = index;
    /// <summary>
    /// Index is 0-based, and the title shows it 1-based.
    /// </summary>
    public string Title => $"Sabor {Index + 1}";
    public string? Name { get; init; }
    public string Fraction { get; init; } = "";
    public System.Windows.Media.ImageSource? Image { get; init; }
    /// <summary>
    /// A slot with no Name counts as empty and asks for a flavour to be chosen.
    /// </summary>
    public bool IsEmpty => Name is null;
    public string Display => Name ?? "Escolha o sabor";
    /// <summary>"doce  ·  R$ 39,00 · part. 2/2" / "salgada  ·  escolhido por R$ 39,00". Vazio sem sabor.</summary>
    public string? Summary { get; init; }
    public bool HasSummary => Summary is { Length: > 0 };
    public bool IsActive { get; init; }

    /// <summary>
    /// The three commands hand the same callback a different action string, so the owner decides
    /// what each one does.
    /// </summary>
    [RelayCommand]
    private void Select() => act(this, "select");

    [RelayCommand]
    private void Remove() => act(this, "remove");

    [RelayCommand]
    private void Ingredients() => act(this, "ingredients");
}
