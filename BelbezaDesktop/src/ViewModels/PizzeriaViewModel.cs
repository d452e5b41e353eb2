/*
 * Builds one composed item (size, dough, crust, flavors, add-ons) or a multi-slot combo for the
 * product line given at construction, and drops the result into the shared cart in Pos. A catalog
 * arrives from a preview, the cached menu or an async sync, and UseCatalog feeds it to the session
 * editor and to the combo cards. Every editor change flows through OnEditorChanged: it refreshes
 * the price shown, clears the server check and, when online and addable, restarts a debounce that
 * asks the server to quote the same input. HandleKey maps function keys, digits, +/-, Enter and
 * Esc onto modes, sections, flavor codes and cart actions, buffering digits until a code is
 * unambiguous.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Core.Services;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
///     Monta a pizza e lança no caixa: tamanho, massa, borda, sabores e adicionais.
///     Os dígitos escolhem o sabor pelo número da grade; fora da grade, o tamanho.
///     O preço é calculado pelo cardápio local e conferido com o servidor.
/// </summary>
public sealed partial class PizzeriaViewModel : ObservableObject, IActivatable, ISalePage, IDisposable
{
    /// <summary>
    /// Shared services: menu per line, products, dialogs, online state and the operator; its events
    /// are subscribed here and released in Dispose.
    /// </summary>
    private readonly AppServices _s;
    /// <summary>
    /// Product line this page sells; every label, icon and menu lookup is keyed on it.
    /// </summary>
    private readonly ComposedLine _line;
    private readonly ArtKit _kit;
    /// <summary>
    /// Debounce for typed flavor codes: it fires CommitDigits when no further digit arrives within
    /// 750 ms.
    /// </summary>
    private readonly DispatcherTimer _digitsTimer;
    /// <summary>
    /// Debounce for the server price check, restarted by each editor change so a burst of clicks
    /// sends a single quote.
    /// </summary>
    private readonly DispatcherTimer _quoteTimer;
    private readonly DispatcherTimer _toastTimer;
    /// <summary>
    /// Refreshes the footer clock text every 20 seconds.
    /// </summary>
    private readonly DispatcherTimer _clock;
    /// <summary>O montador da sessão: as escolhas persistem entre as abas Pizza e Combo.</summary>
    private PizzaEditorViewModel _pizzaEditor;
    /// <summary>Um montador por item do combo: os pedaços escolhidos persistem ao trocar de aba.</summary>
    private readonly Dictionary<int, PizzaEditorViewModel> _comboEditors = new();
    /// <summary>
    /// Source of the latest server quote; cancelling it makes an earlier, slower answer drop its
    /// result.
    /// </summary>
    private CancellationTokenSource _quoteCts;
    /// <summary>
    /// Set by Dispose so late catalog loads and cloud updates are ignored.
    /// </summary>
    private bool _disposed;
    /// <summary>
    /// True when built with a preview catalog: menu syncing on activation and launching to a table
    /// are then skipped.
    /// </summary>
    private readonly bool _preview;
    /// <summary>
    /// Flavor-code digits typed so far, mirrored to DigitsText until committed or cleared.
    /// </summary>
    private string _digits = "";

    public PizzeriaViewModel(AppServices s) : this(s, null, null)
    {
    }

    public PizzeriaViewModel(AppServices s, ComposedLine line) : this(s, null, line)
    {
    }

    /// <summary>
    /// The catalog comes from one of three sources in order: the preview passed in, the line's
    /// already-cached catalog, or an async load that fills it later.
    /// </summary>
    public PizzeriaViewModel(AppServices s, PizzaCatalog preview, ComposedLine line = null)
    {
        _s = s;
        // A null line falls back to the pizza line, so the two shorter constructors produce the
        // pizza page.
        _line = line ?? ComposedLine.Pizza;
        _kit = ArtKit.Of(_line);
        // The cart is flagged as a pizza kitchen; the line is attached as its menu only when the
        // line is marked.
        Pos = new PosViewModel(s)
            { PizzaKitchen = true, PizzaMenu = _line.IsMarked ? _line : null };
        Pos.PropertyChanged += OnPosChanged;
        // Subscribes to cloud menu updates for this line only; Dispose removes the same handler.
        _s.OnMenuChanged(_line, OnCatalogChanged);
        _s.PropertyChanged += OnServicesChanged;

        _digitsTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(750) };
        _digitsTimer.Tick += (_, _) => CommitDigits();
        // The tick stops the timer first, so each debounce sends exactly one quote request.
        _quoteTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(450) };
        _quoteTimer.Tick += (_, _) =>
        {
            _quoteTimer.Stop();
            _ = ConfirmOnServerAsync();
        };
        // A toast stays up for 2.6 seconds; ShowToast restarts the timer so a newer message gets
        // the full time.
        _toastTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2.6) };
        _toastTimer.Tick += (_, _) =>
        {
            _toastTimer.Stop();
            Toast = null;
        };
        _clock = new DispatcherTimer { Interval = TimeSpan.FromSeconds(20) };
        _clock.Tick += (_, _) => OnPropertyChanged(nameof(Now));
        _clock.Start();

        _preview = preview != null;
        if (preview != null)
        {
            UseCatalog(preview);
        }
        else if (Menu.Catalog is { } ready)
        {
            UseCatalog(ready);
        }
        else
        {
            _ = LoadAsync();
        }
    }

    public ComposedLine Line => _line;
    public ArtKit Kit => _kit;

    /// <summary>
    /// Menu service for this line, looked up again on every access rather than cached.
    /// </summary>
    private PizzaService Menu => _s.Menu(_line);

    // --- nomes da tela, conforme a linha ---
    public string Title => _line.Title;
    public string BuildText => "Montar " + _line.Item;
    public string MenuTitle => Capital(_line.MenuName);
    public string LessTip => Capital(_line.OneItem) + " a menos (−)";
    public string MoreTip => "Mais " + _line.OneItem + " igual (+)";
    public string CrustText => _line.Crust;
    public string DoughText => _line.Dough;
    /// <summary>
    /// Unmarked lines use the generic savory and sweet labels instead of the line's own words.
    /// </summary>
    public string SavoryFilter => _line.IsMarked ? _line.Savory : "Salgadas";
    public string SweetFilter => _line.IsMarked ? _line.Sweet : "Doces";
    public string CrustHeader => "SELECIONAR " + _line.Crust.ToUpperInvariant();
    public string DoughHeader => "SELECIONAR " + _line.Dough.ToUpperInvariant();
    /// <summary>
    /// Empty-state text for the crust grid, chosen by line in the order açaí, ice cream, burger,
    /// then pizza as the fallback.
    /// </summary>
    public string CrustEmpty => _line.IsAcai
        ? "Nenhuma calda com preço neste copo."
        : _line.IsSorvete
            ? "Nenhuma calda com preço neste tamanho."
            : _line.IsBurger
                ? "Nenhum molho com preço neste tamanho."
                : "Nenhuma borda recheada com preço neste tamanho.";
    public string DoughEmpty => _line.IsAcai
        ? "Nenhuma base cadastrada para este copo."
        : _line.IsSorvete
            ? "Nenhum recipiente cadastrado para este tamanho."
            : _line.IsBurger
                ? "Nenhum pão cadastrado para este tamanho."
                : "Nenhuma massa cadastrada para este tamanho.";
    /// <summary>Verdadeiro quando o kit de arte desta linha tem pilha.</summary>
    public bool IsStack => _kit.Stack != null;

    /// <summary>Glifo da aba e do título deste canal — o caminho da própria fatia.</summary>
    public Geometry Icon => Application.Current?.TryFindResource(
        _line.IsAcai ? "Icon.Acai" : _line.IsSorvete ? "Icon.Sorvete"
        : _line.IsBurger ? "Icon.Burger" : "Icon.Pizza") as Geometry;
    public string NoteHint => _line.IsAcai
        ? "Observação para o preparo (ex.: calda à parte, sem gelo)"
        : _line.IsSorvete
            ? "Observação para o preparo (ex.: calda à parte, colher extra)"
            : _line.IsBurger
                ? "Observação para a cozinha (ex.: carne ao ponto, molho à parte)"
                : "Observação para a cozinha (ex.: bem assada, cortar em 16)";
    public string CombosEmpty =>
        $"Nenhum combo cadastrado. Crie combos no painel web (Cadastros › {_line.Title} › Combos).";
    /// <summary>
    /// Upper-cases only the first character, so a menu name like "cardápio" shows as "Cardápio"; an
    /// empty string comes back unchanged.
    /// </summary>
    private static string Capital(string s) =>
        s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s[1..];

    /// <summary>"dos açaís" · "das pizzas": artigo do item da conta, singular ou plural.</summary>
    private string OfItems => (_line.Masculine ? "dos" : "das") + " " + _line.Items;
    /// <summary>"este açaí" · "esta pizza".</summary>
    private string ThisItem => (_line.Masculine ? "este" : "esta") + " " + _line.Item;

    /// <summary>Carrinho compartilhado com o &quot;Lançar&quot; do POS comum.</summary>
    public PosViewModel Pos { get; }

    /// <summary>Quem possuir: pela aba (full-screen conta de ponta a ponta) ou pela
    /// página (avulsa).</summary>
    public ShellViewModel Shell { get; init; }

    /// <summary>Sessão que esta página usa — a aba é a dona.</summary>
    public PosViewModel ActivePos => Pos;

    [RelayCommand]
    private void ToggleFullScreen() => Shell?.ToggleFullScreen();

    // ============================ CATÁLOGO =====================================

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasCatalog), nameof(CatalogEmpty))]
    public partial PizzaCatalog Catalog { get; private set; }

    /// <summary>
    /// A catalog with no sizes counts as absent, because nothing can be built without one.
    /// </summary>
    public bool HasCatalog => Catalog?.Sizes is { Count: > 0 };

    /// <summary>
    /// With a catalog present the menu is simply empty; without one the message depends on whether
    /// a download is possible right now.
    /// </summary>
    public string CatalogEmpty
    {
        get
        {
            if (Catalog != null)
            {
                return $"O {_line.MenuName} está vazio. Cadastre {(_line.IsAcai ? "copos" : "tamanhos")} e sabores no painel web (Cadastros › " + _line.Title + ") ou use a carga inicial.";
            }
            return _s.Online
                ? "Carregando o " + _line.MenuName + "…"
                : "Sem internet e sem cardápio guardado neste computador. Conecte uma vez para baixar o " + _line.MenuName + ".";
        }
    }

    /// <summary>
    /// Resumes on the UI thread so UseCatalog can touch bound collections; a failed or late load
    /// only refreshes the empty-state text.
    /// </summary>
    private async Task LoadAsync()
    {
        if (await _s.SyncMenuAsync(_line).ConfigureAwait(true) is { } catalog && !_disposed)
        {
            UseCatalog(catalog);
        }
        else
        {
            OnPropertyChanged(nameof(CatalogEmpty));
        }
    }

    /// <summary>Chegou atualização do cardápio (nuvem): remonta os catálogos.</summary>
    private void OnCatalogChanged(object sender, EventArgs e)
    {
        // Ignores updates after Dispose, and updates that leave the line with no cached catalog.
        if (!_disposed && Menu.Catalog is { } catalog)
        {
            UseCatalog(catalog);
            // Pizzas already in the cart are repriced against the new catalog, and the operator is
            // told only when some price actually changed.
            if (Pos.RepricePizzas(catalog))
            {
                ShowToast("Cardápio atualizado: preços " + OfItems + " do pedido recalculados.");
            }
        }
    }

    /// <summary>
    /// Re-entrant: called for the first catalog and again on every refresh, replacing the combo
    /// cards each time.
    /// </summary>
    private void UseCatalog(PizzaCatalog catalog)
    {
        Catalog = catalog;
        // The session editor is created only once; later catalogs are handed to it so its current
        // choices survive a menu update.
        if (_pizzaEditor == null)
        {
            var builder = new PizzaBuilder(catalog, line: _line);
            // Starts on the first size that allows three flavors, falling back to the first size;
            // with no sizes the builder is left without one.
            var medium = builder.Sizes.FirstOrDefault(s => s.MaxFlavors == 3) ?? builder.Sizes.FirstOrDefault();
            if (medium != null)
            {
                builder.SelectSize(medium.Id);
            }
            _pizzaEditor = Watch(new PizzaEditorViewModel(builder));
        }
        else
        {
            _pizzaEditor.UseCatalog(catalog);
        }

        // Cards list only active combos, sorted by their position and then by name, ignoring case
        // in the current culture.
        Combos.Clear();
        foreach (var combo in catalog.Combos
            .Where(c => c.Active).OrderBy(c => c.Position).ThenBy(c => c.Name, StringComparer.CurrentCultureIgnoreCase))
        {
            Combos.Add(new ComboCard(
                combo, Money.Brl(combo.PriceCents), ComboContents(catalog, combo, _line),
                new RelayCommand(() => StartCombo(combo))));
        }
        // A combo in progress is dropped when the refreshed catalog no longer has it, has it
        // inactive or has it at another price, so it cannot be added at a price that no longer exists.
        if (Draft != null && (catalog.Combos.FirstOrDefault(c => c.Id == Draft.Combo.Id) is not { Active: true } fresh
            || fresh.PriceCents != Draft.Combo.PriceCents))
        {
            CancelCombo();
        }
        OnPropertyChanged(nameof(HasCombos));
        RefreshEditor();
    }

    /// <summary>
    /// Joins the slots in position order with " + ". For example, a product slot of quantity 2
    /// reads "2× " plus its description, and a pizza slot of size "Grande" with the single kind
    /// "sweet" reads "Pizza Grande doce".
    /// </summary>
    private static string ComboContents(PizzaCatalog catalog, PizzaCombo combo, ComposedLine line) => string.Join(" + ",
        combo.Slots.OrderBy(s => s.Position).Select(s =>
        {
            if (!s.IsPizza)
            {
                return (s.Quantity > 1 ? $"{s.Quantity}× " : "") + s.Description;
            }
            var size = catalog.Sizes.FirstOrDefault(z => z.Id == s.SizeId)?.Name;
            // A kind is shown only when the slot allows exactly one; a null kind list counts as
            // empty, and any single kind other than "sweet" gets the savory wording.
            var kind = (s.FlavorKinds ?? Array.Empty<string>()).Count == 1 ? s.FlavorKinds[0] : null;
            // Burger slots turn the size name into a heading through the line; an unknown size id
            // gives an empty heading.
            if (line.IsBurger)
            {
                return (size != null ? line.Head(size) : "")
                    + (kind == null ? "" : kind == "sweet" ? " (especiais)" : " (tradicionais)");
            }
            if (line.IsSorvete)
            {
                return size + (kind == null ? "" : kind == "sweet" ? " (especiais)" : " (tradicionais)");
            }
            if (line.IsAcai)
            {
                return size + (kind == null ? "" : kind == "sweet" ? " (cremes)" : " (açaí)");
            }
            return "Pizza " + size + (kind == null ? "" : kind == "sweet" ? " doce" : " salgada");
        }));

    /// <summary>Liga o montador à página: a cada mudança recalcula, a cada escolha avança.</summary>
    private PizzaEditorViewModel Watch(PizzaEditorViewModel editor)
    {
        // Every editor created here, session or combo slot, reports both its changes and its picks
        // back to this page.
        editor.Changed += (_, _) => OnEditorChanged();
        editor.Picked += (_, _) => OnPicked();
        return editor;
    }

    // ============================ MODOS ========================================

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsPizzaMode), nameof(IsComboMode), nameof(IsProductsMode),
        nameof(ShowBuilder), nameof(ShowComboList), nameof(StageOpacity), nameof(AddText))]
    public partial PizzeriaMode Mode { get; private set; }
    public bool IsPizzaMode => Mode == PizzeriaMode.Pizza;
    public bool IsComboMode => Mode == PizzeriaMode.Combo;
    public bool IsProductsMode => Mode == PizzeriaMode.Products;
    /// <summary>
    /// In combo mode the builder shows only after a combo is chosen and while its active slot is a
    /// pizza; product slots show text instead.
    /// </summary>
    public bool ShowBuilder => IsPizzaMode || (IsComboMode && Draft != null && ActiveSlotIsPizza);
    public bool ShowComboList => IsComboMode && Draft == null;
    /// <summary>
    /// The stage is dimmed to 35% opacity while the combo list is showing.
    /// </summary>
    public double StageOpacity => ShowComboList ? 0.35 : 1;

    [RelayCommand]
    private void ShowPizza() => SetMode(PizzeriaMode.Pizza);

    [RelayCommand]
    private void ShowCombos() => SetMode(PizzeriaMode.Combo);

    [RelayCommand]
    private void ShowProducts() => SetMode(PizzeriaMode.Products);

    /// <summary>
    /// Choosing the current mode is a no-op, so repeated shortcut presses do not refresh the
    /// product results.
    /// </summary>
    private void SetMode(PizzeriaMode mode)
    {
        if (Mode == mode)
        {
            return;
        }
        Mode = mode;
        // Entering products with an empty cart and an empty search lists the whole catalog;
        // otherwise the existing search results are refreshed.
        if (mode == PizzeriaMode.Products && !Pos.HasItems && Pos.Query.Length == 0)
        {
            Pos.BrowseAll();
        }
        else if (mode == PizzeriaMode.Products)
        {
            // Os resultados de pizzas e combos dependem do catálogo que mudou: a aba
            // mostra o comércio de novo, com os preços de agora.
            Pos.RefreshResultsAsync();
        }
        RefreshEditor();
    }

    [ObservableProperty]
    public partial PizzaEditorViewModel Editor { get; private set; }

    /// <summary>
    /// In combo mode the editor is the active slot's own builder, or null on a product slot or with
    /// no combo chosen; pizza and products modes keep the session editor.
    /// </summary>
    private void RefreshEditor()
    {
        Editor = IsComboMode
            ? (Draft != null && ActiveSlotIsPizza ? _comboEditors.GetValueOrDefault(Draft.ActiveSlot) : null)
            : _pizzaEditor;
        OnPropertyChanged(nameof(ShowBuilder));
        OnPropertyChanged(nameof(ShowComboList));
        OnEditorChanged();
    }

    // ============================ COMBO ========================================

    public bool HasCombos => Combos.Count > 0;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowBuilder), nameof(ShowComboList), nameof(StageOpacity), nameof(HasDraft), nameof(ComboTitle))]
    public partial PizzaComboDraft Draft { get; private set; }
    public bool HasDraft => Draft != null;
    public string ComboTitle => Draft is { } d ? d.Combo.Name + " · " + Money.Brl(d.Combo.PriceCents) : "";
    /// <summary>
    /// False when there is no draft or the active position matches no slot.
    /// </summary>
    public bool ActiveSlotIsPizza => Draft?.Slots.FirstOrDefault(s => s.Position == Draft.ActiveSlot)?.IsPizza ?? false;
    /// <summary>
    /// Describes a product slot with its standalone value, quantity times unit price; for example 2
    /// × 700 cents reads R$ 14,00, and a missing price counts as zero.
    /// </summary>
    public string ProductSlotText => Draft?.Slots.FirstOrDefault(s => s.Position == Draft.ActiveSlot) is { IsPizza: false } p
        ? $"{p.Quantity}× {p.Description} — já incluído no combo ({Money.Brl((p.PriceCents ?? 0) * p.Quantity)} avulso)."
        : null;
    public string ComboSavings { get; private set; }

    /// <summary>
    /// Each pizza slot of the new draft gets its own editor, keyed by slot position; editors from a
    /// previous combo are discarded.
    /// </summary>
    private void StartCombo(PizzaCombo combo)
    {
        if (Catalog == null) return;
        Draft = new PizzaComboDraft(Catalog, combo, _line);
        // Clearing first means switching combos never keeps pieces from the old one.
        _comboEditors.Clear();
        foreach (var (position, builder) in Draft.Builders)
        {
            _comboEditors[position] = Watch(new PizzaEditorViewModel(builder, inCombo: true));
        }
        RefreshCombo();
        RefreshEditor();
    }

    [RelayCommand]
    private void CancelCombo()
    {
        Draft = null;
        _comboEditors.Clear();
        ComboTabs.Clear();
        RefreshEditor();
    }

    /// <summary>
    /// Moving to another slot rebuilds the tabs so the active flag moves, then swaps the editor
    /// shown.
    /// </summary>
    private void SelectComboSlot(int position)
    {
        if (Draft == null) return;
        Draft.Select(position);
        RefreshCombo();
        RefreshEditor();
    }

    public ObservableCollection<ComboCard> Combos { get; } = new();
    public ObservableCollection<ComboTab> ComboTabs { get; } = new();
    public ObservableCollection<PriceLine> ComboLines { get; } = new();
    public string ComboTotal { get; private set; } = "—";

    /// <summary>
    /// Rebuilds tabs and price lines from scratch each time; with no draft, total and savings go
    /// back to their blank values.
    /// </summary>
    private void RefreshCombo()
    {
        ComboTabs.Clear();
        ComboLines.Clear();
        if (Draft is not { } d)
        {
            ComboTotal = "—";
            ComboSavings = null;
            OnPropertyChanged(nameof(ComboTotal));
            OnPropertyChanged(nameof(ComboSavings));
            return;
        }
        foreach (var slot in d.Slots)
        {
            var builder = slot.IsPizza ? d.Builders[slot.Position] : null;
            // Tab status: a quoted complete pizza shows its flavors, an incomplete one asks for
            // flavors, a complete one whose quote fails says to check it, and a product slot is
            // already included.
            var status = builder is { Complete: true } && builder.Quote() is { Ok: true } q
                ? ShortName(q.Value!)
                : builder is { Complete: false } ? "escolha os sabores" : builder is not null ? "confira" : "incluído";
            var position = slot.Position;
            ComboTabs.Add(new ComboTab(
                position, d.TabLabel(slot), status, slot.IsPizza, slot.Position == d.ActiveSlot,
                builder?.Complete ?? true, new RelayCommand(() => SelectComboSlot(position))));
        }
        // Add-ons such as crust and dough appear as a separate line only when they cost more than
        // zero; savings appear only when the list price exceeds the total.
        var quoted = d.Quote();
        if (quoted is { Ok: true, Value: { } combo })
        {
            ComboLines.Add(new PriceLine("Preço do combo", Money.Brl(combo.PriceCents)));
            if (combo.AddonsCents > 0)
            {
                ComboLines.Add(new PriceLine(_line.Crust + "s, " + _line.Dough.ToLowerInvariant() + "s e adicionais", "+ " + Money.Brl(combo.AddonsCents)));
            }
            ComboLines.Add(new PriceLine("Avulso sairia", Money.Brl(combo.ListCents)));
            ComboTotal = Money.Brl(combo.TotalCents);
            ComboSavings = combo.SavingsCents > 0 ? "Economia de " + Money.Brl(combo.SavingsCents) : null;
        }
        else
        {
            ComboLines.Add(new PriceLine("Preço do combo", Money.Brl(d.Combo.PriceCents)));
            // A failed quote puts the pricing message where the total goes; a missing quote shows
            // a dash.
            ComboTotal = quoted is { Ok: false } bad ? PizzaPricing.Message(bad.Reason, _line) : "—";
            ComboSavings = null;
        }
        OnPropertyChanged(nameof(ComboTotal));
        OnPropertyChanged(nameof(ComboSavings));
        OnPropertyChanged(nameof(ActiveSlotIsPizza));
        OnPropertyChanged(nameof(ProductSlotText));
    }

    /// <summary>
    /// One flavor shows its plain name; two or more are prefixed with their fraction glyph, like a
    /// half sign before each name.
    /// </summary>
    private static string ShortName(PizzaQuote q) => string.Join(" + ",
        q.Flavors.Select(f => q.Flavors.Count == 1 ? f.Name : PizzaPricing.FractionGlyph(f.Fraction) + " " + f.Name));

    // ============================ MONTAGEM =====================================

    public string AddText => IsComboMode ? "Adicionar combo" : "Adicionar ao pedido";

    /// <summary>
    /// A combo needs every slot complete and a successful local quote; a single item needs only a
    /// complete editor.
    /// </summary>
    public bool CanAdd =>
        IsComboMode ? Draft is { Complete: true } && Draft.Quote() is { Ok: true } : Editor?.Complete == true;

    /// <summary>Preço do montador no rodapé: o do combo ou o da pizza.</summary>
    public string AddPrice => IsComboMode ? ComboTotal : Editor?.TotalText ?? "—";

    [ObservableProperty]
    public partial string ServerCheck { get; private set; }

    [ObservableProperty]
    public partial bool ServerCheckOk { get; private set; }

    /// <summary>
    /// Any change invalidates the last server check, and a new one is scheduled only when online
    /// and the item could be added.
    /// </summary>
    private void OnEditorChanged()
    {
        if (IsComboMode) RefreshCombo();
        OnPropertyChanged(nameof(CanAdd));
        OnPropertyChanged(nameof(AddPrice));
        OnPropertyChanged(nameof(AddText));
        ServerCheck = null;
        _quoteTimer.Stop();
        if (_s.Online && CanAdd)
        {
            _quoteTimer.Start();
        }
    }

    /// <summary>
    /// Auto-advance happens only when the active slot reached its flavor limit, so a slot that is
    /// already complete with fewer flavors keeps the focus for more picks.
    /// </summary>
    private void OnPicked()
    {
        if (IsComboMode && Draft is { } d && d.Active?.Complete == true && d.NextIncomplete() is { } next &&
            next != d.ActiveSlot && d.Active.FlavorCount == d.Active.MaxFlavors)
        {
            SelectComboSlot(next);
        }
        DigitsText = null;
    }

    /// <summary>
    /// Cancels any earlier request first; after each await the token is checked again, so only the
    /// newest quote updates the check text.
    /// </summary>
    private async Task ConfirmOnServerAsync()
    {
        _quoteCts?.Cancel();
        var cts = _quoteCts = new CancellationTokenSource();
        try
        {
            // Combos are compared on the total, single items on the unit price, each against the
            // local quote of the same input.
            if (IsComboMode && Draft?.ToInput(false) is { } input && Draft.Quote() is { Ok: true, Value: { } local })
            {
                var server = await Menu.QuoteAsync(input, cts.Token).ConfigureAwait(true);
                // API and cancellation errors are swallowed, leaving the check blank as
                // OnEditorChanged set it.
                if (cts.IsCancellationRequested) return;
                SetServerCheck(server.TotalCents, local.TotalCents);
            }
            else if (!IsComboMode && Editor?.Builder.ToInput() is { } pizza && Editor.Quote is { Ok: true, Value: { } localPizza })
            {
                var server = await Menu.QuoteAsync(pizza, cts.Token).ConfigureAwait(true);
                if (cts.IsCancellationRequested) return;
                SetServerCheck(server.UnitPriceCents, localPizza.UnitPriceCents);
            }
        }
        catch (ApiException)
        {
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Any mismatch also starts a menu sync for this line, so the local prices can catch up with
    /// the server.
    /// </summary>
    private void SetServerCheck(long server, long local)
    {
        ServerCheckOk = server == local;
        ServerCheck = server == local
            ? "Preço conferido com o servidor"
            : "O servidor cobra " + Money.Brl(server) + ": atualizando o cardápio…";
        if (server != local)
        {
            _ = _s.SyncMenuAsync(_line);
        }
    }

    [RelayCommand]
    private void AddToOrder()
    {
        // In products mode Enter belongs to the ordinary point-of-sale search, so nothing is built
        // here.
        if (IsProductsMode)
        {
            return;
        }
        if (IsComboMode)
        {
            if (Draft is not { } d)
            {
                ShowToast("Escolha um combo.");
                return;
            }
            // Instead of failing, the first unfinished slot is opened and the operator is told
            // what is missing.
            if (d.NextIncomplete() is { } missing)
            {
                SelectComboSlot(missing);
                ShowToast("Falta montar " + ThisItem + " do combo.");
                return;
            }
            var input = d.ToInput(true);
            // The quote is taken again on failure only to fetch its reason for the message.
            if (input == null || d.Quote() is not { Ok: true, Value: { } quote })
            {
                var bad = d.Quote();
                ShowToast(bad is { Reason: { } reason } ? PizzaPricing.Message(reason, _line) : "Confira o combo.");
                return;
            }
            // When the cart refuses the combo, the draft stays open and no event or toast is
            // raised.
            if (!Pos.AddPizzaCombo(input, quote))
            {
                return;
            }
            Added?.Invoke(this, EventArgs.Empty);
            ShowToast(PizzaCart.ComboDescription(quote) + " no pedido · " + Money.Brl(quote.TotalCents));
            CancelCombo();
            return;
        }

        if (Editor is not { } editor)
        {
            return;
        }
        // Both the pizza input and a successful quote are required; the editor's own problem text
        // is preferred as the message.
        if (editor.Builder.ToInput() is not { } pizzaInput || editor.Quote is not { Ok: true, Value: { } pizzaQuote })
        {
            ShowToast(editor.Problem ?? "Monte " + _line.TheItem + " primeiro.");
            return;
        }
        // Quantity and note are read now, because the observations path adds the item only after
        // the picker closes.
        var quantity = editor.Quantity;
        var typedNote = editor.Note;
        if (_s.ObservationsOn)
        {
            _ = AddWithObservationsAsync(editor, pizzaInput, pizzaQuote, quantity, typedNote);
        }
        else
        {
            AddComposed(editor, pizzaInput, pizzaQuote, quantity, typedNote);
        }
    }

    /// <summary>Busca a categoria do produto do tamanho: o picker de observações abre com
    /// as daquela categoria.</summary>
    private async Task AddWithObservationsAsync(PizzaEditorViewModel e, PizzaInput pizza, PizzaQuote q, int quantity, string typed)
    {
        // If the product lookup fails, the error is logged and the picker still opens, with no
        // category.
        string category = null;
        try
        {
            var products = await _s.Products.ByIdsAsync([q.ProductId]).ConfigureAwait(true);
            category = products.FirstOrDefault()?.CategoryId;
        }
        catch (Microsoft.Data.Sqlite.SqliteException ex)
        {
            App.Log(ex);
        }
        // The picker may change both the note and the quantity; its callback adds the item with
        // the chosen values.
        _s.LaunchWithObservations(q.Description, category, typed, quantity, (note, chosen) => AddComposed(e, pizza, q, chosen, note));
    }

    /// <summary>
    /// The editor is reset only after the cart accepts the item, so a refusal keeps the operator's
    /// choices.
    /// </summary>
    private void AddComposed(PizzaEditorViewModel e, PizzaInput pizza, PizzaQuote q, int quantity, string note)
    {
        if (!Pos.AddPizza(pizza, q, quantity, note))
        {
            return;
        }
        Added?.Invoke(this, EventArgs.Empty);
        // The toast shows the line total: 2 items at 4590 cents read "2× " plus the description
        // and R$ 91,80.
        ShowToast((quantity > 1 ? $"{quantity}× " : "") + q.Description + " · " + Money.Brl(q.UnitPriceCents * quantity));
        e.Reset();
    }

    public event EventHandler Added;

    // ============================ TECLADO ======================================

    [ObservableProperty]
    public partial string Toast { get; private set; }

    /// <summary>
    /// Restarting the timer gives each new message its full display time even if a previous one was
    /// still up.
    /// </summary>
    private void ShowToast(string text)
    {
        Toast = text;
        _toastTimer.Stop();
        _toastTimer.Start();
    }

    [ObservableProperty]
    public partial string DigitsText { get; private set; }

    /// <summary>Tecla → dígito 0-9 (fila de números ou teclado numérico), ou null.</summary>
    private static int? Digit(Key key) => key switch
    {
        >= Key.D0 and <= Key.D9 => key - Key.D0,
        >= Key.NumPad0 and <= Key.NumPad9 => key - Key.NumPad0,
        _ => null,
    };

    /// <summary>Resolve a tecla. Sem modificador (ou com Shift): F2 a F5 escolhem a
    /// seção (sabores, borda, massa, adicionais), F6 alterna os combos, F7 os produtos,
    /// F8 cancela item, F10 cobra e F11 lança na mesa. Fora de caixa de texto, os
    /// dígitos escolhem o sabor pelo número (ou o tamanho, fora da grade), +/- a
    /// quantidade, Enter adiciona e Esc apaga/volta. Ctrl+dígito salta ao tamanho N do
    /// cardápio. False = não é nosso.</summary>
    public bool HandleKey(Key key, ModifierKeys modifiers, bool inText)
    {
        // Ctrl+1 to Ctrl+9 jumps to that size of the session editor, switching to pizza mode
        // first; Ctrl+0 fails the size test and is returned as not handled.
        var editor = Editor;
        if (modifiers == ModifierKeys.Control && Digit(key) is { } size and > 0)
        {
            if (!IsPizzaMode)
            {
                SetMode(PizzeriaMode.Pizza);
            }
            _pizzaEditor?.SelectSizeAt(size - 1);
            return true;
        }
        // Function keys are handled before the text-box test, so they work while typing; other
        // modifier combinations are never handled.
        if (modifiers is ModifierKeys.None or ModifierKeys.Shift)
        {
            switch (key)
            {
                case Key.F2:
                    if (IsProductsMode)
                    {
                        SetMode(PizzeriaMode.Pizza);
                    }
                    if (Editor is { } e1)
                    {
                        e1.Section = PizzaSection.Flavors;
                    }
                    return true;
                case Key.F3:
                case Key.F4:
                case Key.F5:
                    if (IsProductsMode)
                    {
                        SetMode(PizzeriaMode.Pizza);
                    }
                    if (Editor is { } e2)
                    {
                        e2.Section = key switch { Key.F3 => PizzaSection.Crust, Key.F4 => PizzaSection.Dough, _ => PizzaSection.Ingredients };
                    }
                    return true;
                case Key.F6:
                    SetMode(IsComboMode ? PizzeriaMode.Pizza : PizzeriaMode.Combo);
                    return true;
                case Key.F7:
                    SetMode(IsProductsMode ? PizzeriaMode.Pizza : PizzeriaMode.Products);
                    if (IsProductsMode)
                    {
                        Views.PosView.FocusSearch?.Invoke();
                    }
                    return true;
                case Key.F11:
                    // F11 is reported unhandled when launching is unavailable, letting the key
                    // reach other handlers.
                    if (CanLaunchToTable)
                    {
                        LaunchToTable();
                        return true;
                    }
                    return false;
                case Key.F10:
                    // F10 is consumed even when charging is not possible right now.
                    if (Pos.ChargeCommand.CanExecute(null))
                    {
                        Pos.ChargeCommand.Execute(null);
                    }
                    return true;
                case Key.F8:
                    Pos.CancelItemByNumberCommand.Execute(null);
                    return true;
            }

            // Inside a text box, digits, Enter, +/-, Backspace and Esc belong to the text box.
            if (inText)
            {
                return false;
            }

            if (Digit(key) is { } literal)
            {
                // Os dígitos escolhem o sabor pelo número da grade. Fora da grade de
                // sabores (ou sem tamanho escolhido) o número escolhe o tamanho.
                if (modifiers == ModifierKeys.None)
                {
                    if (IsProductsMode)
                    {
                        // Os números são o teclado da pesquisa.
                        return false;
                    }
                    // With the combo list open, 1-9 picks a card by position; larger numbers and 0
                    // are swallowed without effect.
                    if (ShowComboList)
                    {
                        // Cardápio ao lado: 1-9 escolhe o combo pela posição.
                        if (literal is >= 1 and <= 9 && literal <= Combos.Count)
                        {
                            Combos[literal - 1].Pick.Execute(null);
                        }
                        return true;
                    }
                    if (editor == null)
                    {
                        return false;
                    }
                    // Outside combos, with no size yet or on a section other than flavors, the
                    // digit selects that size, 1 being the first; 0 is swallowed.
                    if (!IsComboMode && (!editor.HasSize || !editor.IsFlavors))
                    {
                        if (literal >= 1)
                        {
                            editor.SelectSizeAt(literal - 1);
                        }
                        return true;
                    }
                    // In a combo slot sizes are fixed, so digits off the flavor grid do nothing.
                    if (!editor.IsFlavors)
                    {
                        return true;
                    }
                    _digits += literal.ToString(CultureInfo.InvariantCulture);
                    DigitsText = _digits;
                    _digitsTimer.Stop();
                    // The code commits at once when another digit would overshoot the highest
                    // code. With MaxCode 35, typing 4 commits 4 (40 > 35); typing 3 waits (30 ≤
                    // 35), and then 2 commits 32.
                    if (int.Parse(_digits, CultureInfo.InvariantCulture) * 10 > editor.MaxCode)
                    {
                        CommitDigits();
                    }
                    else
                    {
                        _digitsTimer.Start();
                    }
                    return true;
                }
            }
            switch (key)
            {
                case Key.Enter:
                    // Enter first commits a pending code; otherwise it adds the item, except in
                    // products mode where it is left to the search.
                    if (_digits.Length > 0)
                    {
                        CommitDigits();
                    }
                    else if (!IsProductsMode)
                    {
                        AddToOrder();
                    }
                    else
                    {
                        return false;
                    }
                    return true;
                case Key.OemPlus:
                case Key.Add:
                    // +/- step the editor quantity and are handled only when an editor exists.
                    editor?.StepQuantity(1);
                    return editor != null;
                case Key.OemMinus:
                case Key.Subtract:
                    editor?.StepQuantity(-1);
                    return editor != null;
                case Key.Back:
                    // Backspace removes the last typed digit; with no digits pending it is left
                    // unhandled.
                    if (_digits.Length > 0)
                    {
                        _digits = _digits[..^1];
                        DigitsText = _digits.Length > 0 ? _digits : null;
                        return true;
                    }
                    break;
                case Key.Escape:
                    return Back();
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Stops the debounce and clears the buffer before picking, so a failed code never lingers for
    /// the next digit.
    /// </summary>
    private void CommitDigits()
    {
        _digitsTimer.Stop();
        var digits = _digits;
        _digits = "";
        DigitsText = null;
        if (digits.Length == 0 || Editor is not { } editor)
        {
            return;
        }
        var code = int.Parse(digits, CultureInfo.InvariantCulture);
        // An unknown code shows the editor's notice or a "no flavor with this number" message, and
        // nothing advances.
        if (!editor.PickByCode(code))
        {
            ShowToast(editor.Notice ?? $"Não há sabor com o número {code}.");
            return;
        }
        OnPicked();
    }

    /// <summary>
    /// Esc undoes one layer at a time: pending digits, then a non-flavor section, then the flavor
    /// search, then the combo draft, and finally any mode other than pizza.
    /// </summary>
    private bool Back()
    {
        if (_digits.Length > 0)
        {
            _digits = "";
            DigitsText = null;
            _digitsTimer.Stop();
            return true;
        }
        if (Editor is { IsFlavors: false } section)
        {
            section.Section = PizzaSection.Flavors;
            return true;
        }
        if (Editor is { Search.Length: > 0 } flavors)
        {
            flavors.Search = "";
            return true;
        }
        if (IsComboMode && Draft != null)
        {
            CancelCombo();
            return true;
        }
        if (!IsPizzaMode)
        {
            SetMode(PizzeriaMode.Pizza);
            return true;
        }
        return false;
    }

    // ============================ RODAPÉ =======================================

    public string Total => Pos.TotalText;
    public string ItemsText => Pos.ItemsText;
    public string Operator => _s.Me?.User?.Name ?? _s.Operator ?? "";
    /// <summary>
    /// Date and time in Brazilian Portuguese format, refreshed by the 20-second clock and on
    /// activation.
    /// </summary>
    public string Now => DateTime.Now.ToString("ddd, dd 'de' MMM · HH:mm", Money.PtBr);
    public bool Online => _s.Online;
    public string Connection => _s.Online ? "Online" : "Sem internet · as vendas ficam guardadas";

    private void OnPosChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only totals and charge changes affect the footer text, so other cart notifications are
        // ignored.
        if (e.PropertyName is nameof(PosViewModel.Totals) or nameof(PosViewModel.ChargeCents))
        {
            OnPropertyChanged(nameof(Total));
            OnPropertyChanged(nameof(ItemsText));
        }
    }

    /// <summary>
    /// Online changes also affect the empty-catalog text, because its message depends on the
    /// connection.
    /// </summary>
    private void OnServicesChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(AppServices.Online))
        {
            OnPropertyChanged(nameof(Online));
            OnPropertyChanged(nameof(Connection));
            OnPropertyChanged(nameof(CatalogEmpty));
        }
        if (e.PropertyName is nameof(AppServices.Me) or nameof(AppServices.Operator))
        {
            OnPropertyChanged(nameof(Operator));
        }
        if (e.PropertyName == nameof(AppServices.Me))
        {
            OnPropertyChanged(nameof(CanLaunchToTable));
        }
    }

    /// <summary>Lança o pedido montado numa mesa/comanda do salão.</summary>
    public bool CanLaunchToTable => !_preview && PizzaTableLaunchViewModel.Available(_s.Me);

    [RelayCommand]
    private void LaunchToTable()
    {
        // Does nothing while another dialog is open, and refuses with a message when the cart is
        // empty.
        if (_s.Dialog != null)
        {
            return;
        }
        if (!Pos.HasItems)
        {
            ShowToast("Nenhum item no pedido para lançar.");
            return;
        }
        _s.ShowDialog(new PizzaTableLaunchViewModel(_s, this));
    }

    /// <summary>Fecho do lançamento na mesa: avisa na tela.</summary>
    public void LaunchedToTable(string text)
    {
        ShowToast(text);
    }

    [RelayCommand]
    private void Shortcuts()
    {
        if (_s.Dialog == null)
        {
            _s.ShowDialog(new ShortcutsViewModel(_s) { Pizzeria = true, Line = _line });
        }
    }

    // ============================ CICLO DE VIDA ================================

    public void Activated()
    {
        // Cash, sale settings and promotions are refreshed on every activation, preview included.
        Pos.RefreshCashAsync();
        _ = _s.SyncSaleSettingsAsync();
        Pos.RefreshPromotionsAsync();
        // A preview keeps its own catalog and never syncs the menu.
        if (_preview)
        {
            return;
        }
        if (Catalog == null)
        {
            _ = LoadAsync();
        }
        else
        {
            // With a catalog already loaded the menu is synced in the background rather than
            // loaded again.
            _ = _s.SyncMenuAsync(_line, false);
        }
        OnPropertyChanged(nameof(Now));
    }

    public void Deactivated()
    {
        // Only the input timers stop; digits already typed stay buffered until Enter, another
        // digit or Esc.
        _digitsTimer.Stop();
        _quoteTimer.Stop();
    }

    public void Dispose()
    {
        // The flag is set first so async work that is still running drops its result.
        _disposed = true;
        _clock.Stop();
        _digitsTimer.Stop();
        _quoteTimer.Stop();
        _toastTimer.Stop();
        _quoteCts?.Cancel();
        _quoteCts?.Dispose();
        // Releases the handlers attached in the constructor, including the menu-changed
        // subscription for this line.
        Pos.PropertyChanged -= OnPosChanged;
        _s.OnMenuChanged(_line, OnCatalogChanged, false);
        _s.PropertyChanged -= OnServicesChanged;
    }
}
