using System.Collections.ObjectModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Media;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Controls;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>A pizza being composed: the <c>PizzaBuilder</c> behind the chooser.</summary>
public sealed partial class PizzaEditorViewModel : ObservableObject
{
    // Photo addresses already requested, so each is fetched only once.
    static readonly HashSet<string> Requested = new();

    public PizzaEditorViewModel(PizzaBuilder builder, bool inCombo = false)
    {
        Builder = builder;
        InCombo = inCombo;
        Line = builder.Line;
        Kit = ArtKit.Of(Line);
        Refresh();
    }

    public PizzaBuilder Builder { get; private set; }

    /// <summary>The line being composed. Pizza and burgers share this editor and differ in their words.</summary>
    public ComposedLine Line { get; }

    /// <summary>The line's own artwork: its size scale and its flavors.</summary>
    public ArtKit Kit { get; }

    /// <summary>Raised when the composition changed, so the displayed list can be rebuilt.</summary>
    public event EventHandler? Changed;

    /// <summary>A size has been chosen.</summary>
    public bool HasSize => Builder.Size != null;

    /// <summary>The chosen size: its name, and how many flavors it holds at once.</summary>
    public string SizeTitle
    {
        get
        {
            var size = Builder.Size;
            if (size == null) return "Escolha o tamanho";
            if (Line.IsBurger)
                return $"{size.Name} · {PattiesText(size)} · até {size.MaxFlavors} {(size.MaxFlavors == 1 ? "sabor" : "sabores")}";
            return Line.IsMarked
                ? $"{size.Name} · até {size.MaxFlavors} {(size.MaxFlavors == 1 ? "sabor" : "sabores")}"
                : $"{size.Name} · {size.Slices} fatias · até {size.MaxFlavors} {(size.MaxFlavors == 1 ? "sabor" : "sabores")}";
        }
    }

    // ---- size --------------------------------------------------------------

    /// <summary>The sizes on offer.</summary>
    public ObservableCollection<PizzaChoice> Sizes { get; } = new();

    /// <summary>Choices offered together (a combo's box, a burger inside a menu) keep the one size
    /// they were built with: there is no size step in that frame, so asking for one would strand
    /// the user on a blank popup.</summary>
    public bool InCombo { get; }

    /// <summary>Jump straight to the <paramref name="index"/>-th size, as the 1–5 keys do. Ignored
    /// inside a combo, where the size is already fixed.</summary>
    public bool SelectSizeAt(int index)
    {
        // A combo has no size step, so the number keys must not change its size.
        if (InCombo) return false;
        var sizes = Builder.Sizes;
        if (index < 0 || index >= sizes.Count) return false;
        Builder.SelectSize(sizes[index].Id);
        Refresh();
        return true;
    }

    void PickSize(PizzaChoice c)
    {
        Builder.SelectSize(c.Id);
        Refresh();
    }

    // ---- sections ----------------------------------------------------------

    /// <summary>Flavors first, then the line's own choices.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsFlavors), nameof(IsCrust), nameof(IsDough), nameof(IsIngredients))]
    public partial PizzaSection Section { get; set; }

    partial void OnSectionChanged(PizzaSection value) => RefreshOutside();

    public bool IsFlavors => Section == PizzaSection.Flavors;
    public bool IsCrust => Section == PizzaSection.Crust;
    public bool IsDough => Section == PizzaSection.Dough;
    public bool IsIngredients => Section == PizzaSection.Ingredients;

    [RelayCommand]
    void ShowSection(string section) => Section = Enum.Parse<PizzaSection>(section);

    // ---- flavors -----------------------------------------------------------

    /// <summary>How many flavors are on offer; a box's count and its slice layout.</summary>
    public ObservableCollection<PizzaChoice> FlavorCounts { get; } = new();
    public ObservableCollection<PizzaChoice> Splits { get; } = new();
    public bool HasSplits => Splits.Count > 1;

    /// <summary>The boxes under it, each flavor with its half or third and its own additions.</summary>
    public ObservableCollection<FlavorSlot> Slots { get; } = new();

    /// <summary>"all", "sweet" or "savory".</summary>
    [ObservableProperty] public partial string KindFilter { get; set; } = "all";
    [ObservableProperty] public partial string Search { get; set; } = "";

    partial void OnKindFilterChanged(string value) => RefreshOutside();
    partial void OnSearchChanged(string value) => RefreshOutside();

    [RelayCommand]
    void SetKind(string kind) => KindFilter = kind;

    /// <summary>
    /// The sweet and savory filter is shown only when the catalogue has both kinds and the builder
    /// does not narrow the allowed kinds to one.
    /// </summary>
    public bool HasKinds => Builder.AllFlavors.Any(f => f.IsSweet) && Builder.AllFlavors.Any(f => !f.IsSweet) && (Builder.AllowedKinds == null || Builder.AllowedKinds.Count > 1);

    /// <summary>The flavors that fit the size, already filtered and in the catalog's order.</summary>
    public ObservableCollection<FlavorTile> Flavors { get; } = new();

    /// <summary>Why the flavor list is empty, when it is: a missing size or an empty catalog.</summary>
    public string? FlavorsEmpty
    {
        get
        {
            if (Flavors.Count > 0) return null;
            if (Builder.Size == null) return "Escolha o tamanho para ver os sabores.";
            return Search.Length > 0
                ? "Nenhum sabor com esse nome."
                : $"Nenhum sabor com preço neste tamanho. Cadastre no painel web ({Line.Title} › Sabores).";
        }
    }

    /// <summary>Raised after a flavor is picked, so the window can leave the popup in one motion.</summary>
    public event EventHandler? Picked;

    void PickTile(FlavorTile t)
    {
        Builder.PickFlavor(t.Id);
        Refresh();
        Picked?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The flavour with the 1-based number the popup shows on its tiles (1–9 keys).
    /// The number is the flavour's index in the catalogue — a flavour hidden by a search keeps
    /// its number, so the code can never mean two flavours.</summary>
    public bool PickByCode(int code)
    {
        var flavors = Builder.AllFlavors;
        if (code < 1 || code > flavors.Count) return false;
        // Codes index the full catalogue, not the filtered tiles, so a key means the same flavor
        // whatever the search; the builder may still refuse it.
        var allowed = Builder.PickFlavor(flavors[code - 1].Id);
        Refresh();
        return allowed;
    }

    /// <summary>The first flavor on the list — Enter in the popup's search takes it.</summary>
    public bool PickFirst()
    {
        var tile = Flavors.FirstOrDefault();
        if (tile == null) return false;
        PickTile(tile);
        return true;
    }

    /// <summary>How many flavors the catalogue holds: the most a 1–9 key can mean.</summary>
    public int MaxCode => Builder.AllFlavors.Count;

    // ---- options: crust, dough -----------------------------------------------

    public ObservableCollection<PizzaChoice> Crusts { get; } = new();
    public ObservableCollection<PizzaChoice> Doughs { get; } = new();
    public bool HasCrusts => Crusts.Count > 1;
    public bool HasDoughs => Doughs.Count > 1;

    void PickCrust(PizzaChoice c)
    {
        // The empty id is the "none" choice and clears the crust.
        Builder.SetCrust(c.Id.Length == 0 ? null : c.Id);
        Refresh();
    }

    void PickDough(PizzaChoice c)
    {
        Builder.SetDough(c.Id.Length == 0 ? null : c.Id);
        Refresh();
    }

    // ---- ingredients ---------------------------------------------------------

    /// <summary>The target the ingredient toggles act on: null means the whole pizza.</summary>
    [ObservableProperty]
    public partial int? IngredientTarget { get; set; }

    partial void OnIngredientTargetChanged(int? value) => RefreshOutside();

    public ObservableCollection<PizzaChoice> IngredientTargets { get; } = new();
    public bool HasTargets => IngredientTargets.Count > 1;

    /// <summary>
    /// The empty id targets the whole item; any other id is a slot index.
    /// </summary>
    void PickTarget(PizzaChoice c) => IngredientTarget = c.Id.Length == 0 ? null : int.Parse(c.Id, CultureInfo.InvariantCulture);

    public ObservableCollection<IngredientToggle> Extras { get; } = new();
    public ObservableCollection<IngredientToggle> Removals { get; } = new();
    public bool HasRemovals => Removals.Count > 0;

    void ToggleExtra(IngredientToggle t) { Builder.ToggleExtra(t.Id, IngredientTarget); Refresh(); }
    void ToggleRemoval(IngredientToggle t) { Builder.ToggleRemoval(t.Id, IngredientTarget); Refresh(); }

    public string RecipeText { get; private set; } = "";

    // ---- quantity and note -------------------------------------------------

    public int Quantity => Builder.Quantity;

    [RelayCommand]
    void More() => StepQuantity(1);

    [RelayCommand]
    void Less() => StepQuantity(-1);

    /// <summary>Ignored inside a combo, where the quantity is fixed.</summary>
    public void StepQuantity(int delta)
    {
        // A combo fixes the quantity, so the buttons do nothing there.
        if (InCombo) return;
        Builder.SetQuantity(Builder.Quantity + delta);
        Refresh();
    }

    public string Note
    {
        get => Builder.Note;
        // Writes through only on a real change, so the binding does not raise a notice for every
        // identical value.
        set { if (Builder.Note != value) { Builder.Note = value; OnPropertyChanged(); } }
    }

    // ---- the drawing, the price and what is still missing -------------------

    [ObservableProperty]
    public partial IReadOnlyList<PizzaSector> Sectors { get; private set; } = [];

    /// <summary>How many slices the size cuts into.</summary>
    public int Slices => Builder.Size?.Slices ?? 0;

    /// <summary>How big the drawn cup is, against the smallest size's. A burger has no cup.</summary>
    public double CupScale
    {
        get
        {
            // Each scale gets the size's position within the size list and the list's length; a
            // burger also passes the size's slice count; without a size the scale is 1.
            if (Kit.Stack != null) return Builder.Size is { } b ? BurgerLayers.Scale(b.Name, Builder.Sizes.ToList().FindIndex(x => x.Id == b.Id), Builder.Sizes.Count, b.Slices) : 1;
            return Kit.Profile == null || Builder.Size is not { } z ? 1 : Line.IsSorvete
                ? SorveteCup.Scale(z.Name, Builder.Sizes.ToList().FindIndex(x => x.Id == z.Id), Builder.Sizes.Count)
                : AcaiCup.Scale(z.Name, Builder.Sizes.ToList().FindIndex(x => x.Id == z.Id), Builder.Sizes.Count);
        }
    }

    /// <summary>A burger has no cup and no slices: it is a stack, built bottom-up.</summary>
    public bool IsStack => Kit.Stack != null;

    /// <summary>How many patties the burger's size holds; one otherwise.</summary>
    public int Patties => Kit.Stack != null && Builder.Size is { } s ? BurgerLayers.Patties(s.Name, s.Slices) : 1;

    public string? BreadName => Builder.DoughId is { } bd ? Builder.Catalog.Doughs.FirstOrDefault(d => d.Id == bd)?.Name : null;

    /// <summary>Whether the burger keeps its garnish, given what was removed.</summary>
    public bool Garnish => BurgerLayers.HasGarnish(Builder.Removals.Select(r => IngredientName(r.IngredientId)));

    static string PattiesText(PizzaSize s) { var n = BurgerLayers.Patties(s.Name, s.Slices); return n == 1 ? "1 carne" : $"{n} carnes"; }

    /// <summary>How many scoops the drawing stacks: ice cream only, and only when the sizes climb
    /// by scoops.</summary>
    public int Scoops => Kit.HasScoopVariants && Builder.Size is { } s ? SorveteCup.Scoops(s.Name) ?? 0 : 0;

    [ObservableProperty] public partial ImageSource? CrustImage { get; private set; }

    public string? Problem { get; private set; }
    public string? Notice => Builder.Notice;

    /// <summary>True once the size, the flavours and every part are chosen and the price runs
    /// — until then <see cref="Headline"/> keeps saying what is missing instead ("Pizza M").</summary>
    public bool Complete => Builder.Complete && Quote is { Ok: true };

    /// <summary>Composition in progress is not priced yet: until it is, the headline names the
    /// size, or asks for one.</summary>
    public string Headline => Quote is not { Ok: true } ? Builder.Size == null ? "Monte " + Line.TheItem : !Line.IsMarked ? "Pizza " + Builder.Size.Name : Line.Head(Builder.Size.Name) : Quote.Value.Description;

    /// <summary>The current quote, computed inside <see cref="Refresh"/>.</summary>
    public PizzaResult<PizzaQuote>? Quote { get; private set; }

    public ObservableCollection<PriceLine> PriceLines { get; } = new();
    public string TotalText { get; private set; } = "—";

    public void UseCatalog(PizzaCatalog catalog)
    {
        Builder.UseCatalog(catalog);
        // Clearing both keys forces the flavor list and the options to be rebuilt against the new
        // catalogue even if its version matches.
        _flavorListKey = null;
        _optionsKey = null;
        Refresh();
    }

    public void Reset()
    {
        // The search, the section and the target are reset as well, so the next item starts on the
        // flavors with no filter.
        Builder.Reset(true);
        Search = "";
        Section = PizzaSection.Flavors;
        IngredientTarget = null;
        Refresh();
    }

    void PickCount(PizzaChoice c)
    {
        Builder.SetFlavorCount(int.Parse(c.Id, CultureInfo.InvariantCulture));
        Refresh();
    }

    void PickSplit(PizzaChoice c)
    {
        Builder.SetSplit(int.Parse(c.Id, CultureInfo.InvariantCulture));
        Refresh();
    }

    void SlotAction(FlavorSlot slot, string action)
    {
        switch (action)
        {
            case "remove": Builder.RemoveFlavorAt(slot.Index); break;
            case "ingredients":
                Builder.SelectSlot(slot.Index);
                // One flavor means the whole pizza, so the ingredient target stays null there.
                IngredientTarget = Builder.FlavorCount == 1 ? null : slot.Index;
                Section = PizzaSection.Ingredients;
                break;
            default:
                Builder.SelectSlot(slot.Index);
                Section = PizzaSection.Flavors;
                break;
        }
        Refresh();
    }

    // ---- flavor photos: the flavour's own image, else the line's art ----

    void OnPhoto()
    {
        // Redraws every tile and sector so the photo that just arrived replaces the art wherever
        // that flavor shows.
        foreach (var t in Flavors) t.Image = FlavorImage(t.Flavor, true, out _);
        Sectors = BuildSectors();
    }

    /// <summary>The flavour's own photograph when it has one — settled in the background and
    /// redrawn in place — else the line's own art for that flavour.</summary>
    ImageSource? FlavorImage(PizzaFlavor f, bool small, out bool isPhoto)
    {
        isPhoto = false;
        if (f.ImageUrl is { Length: > 0 } url)
        {
            if (PizzaArt.CachedPhoto(url) is { } photo) { isPhoto = true; return photo; }
            // Add returns false for an address already asked for, so each photo starts one
            // download for the whole program, shared by every editor.
            if (Requested.Add(url)) _ = LoadPhotoAsync(url);
        }
        return Kit.Flavor(f.ImageKey, f.Name, small, small ? 0 : Scoops);
    }

    async Task LoadPhotoAsync(string url)
    {
        // Only a successful load redraws; a failed one leaves the line's art in place and is never
        // retried, since the address stays in Requested.
        if (await PizzaArt.PhotoAsync(url) != null) OnPhoto();
    }

    static string Capital(string s) => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s[1..];

    string IngredientName(string id) => Builder.Catalog.Ingredients.FirstOrDefault(i => i.Id == id)?.Name ?? "ingrediente";

    /// <summary>One slice per flavor, sized by its half or third — or, with no size yet, the whole
    /// pie in one. Each piece's key names its flavor, so a photo that loads after the chart was
    /// drawn can repaint it.</summary>
    List<PizzaSector> BuildSectors()
    {
        var b = Builder;
        // With no size there is nothing to split, so one sector from 0 spanning 12 twelfths stands
        // for the whole pie, keyed "none" so it never matches a flavor's photo key.
        if (b.Size == null) return [new PizzaSector(null, 0, 12, "none", null, false, true)];
        var parts = b.Parts;
        var result = new List<PizzaSector>();
        var start = 0;
        for (var j = 0; j < b.FlavorCount; j++)
        {
            var f = b.Flavors[j] is { } fid ? b.Catalog.Flavors.FirstOrDefault(f => f.Id == fid) : null;
            var photo = false;
            var image = f is null ? null : FlavorImage(f, small: false, out photo);
            // Numbered only where there is a choice to make; the whole pizza's cursor says itself.
            var label = b.FlavorCount == 1 ? null : $"{j + 1} · {PizzaPricing.FractionGlyph(b.Split.Fractions[j])}";
            // The key joins the flavor id, ":photo" once the photograph is in and ":sN" with the
            // scoop count, so the drawing repaints when a photo arrives or the scoops change; an
            // empty slot is keyed "empty".
            result.Add(new PizzaSector(image, start, parts[j], (f?.Id ?? "empty") + (photo ? ":photo" : "") + (Scoops > 0 ? $":s{Scoops}" : ""), label, photo, f is null && j == b.ActiveSlot));
            // Each sector starts where the previous one ended, in twelfths: a half-and-half of
            // parts 6 and 6 gives sectors at 0 and at 6.
            start += parts[j];
        }
        return result;
    }

    public void Refresh()
    {
        // The flag stops property-change handlers (section, kind filter, search, ingredient
        // target) that RefreshCore itself triggers from starting a nested refresh; finally clears
        // it even if the rebuild throws.
        _refreshing = true;
        try { RefreshCore(); }
        finally { _refreshing = false; }
        // Raised after the flag is cleared, so a listener that changes the composition and
        // refreshes again does not find the editor mid-rebuild.
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Changes made from outside a refresh rebuild the screen; changes made while RefreshCore runs
    /// are already covered by that rebuild.
    /// </summary>
    void RefreshOutside() { if (!_refreshing) Refresh(); }
    bool _refreshing;

    /// <summary>The size, filter and catalogue the flavor list and the options were last built
    /// for, so an unchanged list is not rebuilt under the pointer.</summary>
    string? _flavorListKey, _optionsKey;

    /// <summary>Rebuilds everything from the builder, because a single piece changing (breads
    /// with dough, sizes with size) invalidates everything around it on screen.</summary>
    void RefreshCore()
    {
        var b = Builder;

        var sid = b.Size?.Id;
        // The sizes change only with the catalogue, so they are rebuilt only when the list differs.
        if (!InCombo)
        {
            var sizes = b.Sizes;
            // Rebuilt only when the count or any id differs position by position, so reselecting a
            // size keeps the same buttons and their hotkeys.
            if (Sizes.Count != sizes.Count || Sizes.Select(s => s.Id).Where((id, i) => id != sizes[i].Id).Any())
            {
                Sizes.Clear();
                foreach (var s in sizes)
                {
                    // The cheapest price any flavor has at this size becomes the "a partir de"
                    // hint; Min over an empty sequence of nullable longs yields null, so a size no
                    // flavor is priced at gets no price line.
                    var cheapest = b.AllFlavors.Select(f => f.Prices.TryGetValue(s.Id, out var p) ? (long?)p : null).Where(p => p != null).Min();
                    Sizes.Add(new PizzaChoice(s.Id, s.Name, PickSize)
                    {
                        Detail = Line.IsBurger ? $"{PattiesText(s)} · {s.MaxFlavors} {(s.MaxFlavors == 1 ? "sabor" : "sabores")}" : Line.IsMarked ? $"{s.MaxFlavors} {(s.MaxFlavors == 1 ? "sabor" : "sabores")}" : $"{s.Slices} fatias · {s.MaxFlavors} {(s.MaxFlavors == 1 ? "sabor" : "sabores")}",
                        Price = cheapest is { } c ? "a partir de " + Money.Brl(c) : null,
                        Hotkey = Sizes.Count >= 9 ? null : (Sizes.Count + 1).ToString(CultureInfo.InvariantCulture),
                    });
                }
            }
            foreach (var c in Sizes) c.IsSelected = c.Id == sid;
        }

        var count = b.MaxFlavors;
        // Rebuilt only when the size's maximum changes; the selection below is reapplied on every
        // pass.
        if (FlavorCounts.Count != count)
        {
            FlavorCounts.Clear();
            for (var i = 1; i <= count; i++)
                FlavorCounts.Add(new PizzaChoice(i.ToString(CultureInfo.InvariantCulture), i == 1 ? Capital(Line.Whole) : $"{i} sabores", PickCount) { Detail = i == 1 ? "1 sabor" : i == 2 ? "meio a meio" : i == 3 ? "⅓ cada" : "¼ cada" });
        }
        foreach (var c in FlavorCounts) c.IsSelected = c.Id == b.FlavorCount.ToString(CultureInfo.InvariantCulture);

        // The splits are rebuilt only when their set changes, so the buttons under the pointer stay put.
        var splits = PizzaSplit.For(b.FlavorCount);
        // Compares the count and the first label only, which is enough to tell one flavor count's
        // set of splits from another's.
        if (Splits.Count != splits.Count || (Splits.Count > 0 && Splits[0].Label != splits[0].Label))
        {
            Splits.Clear();
            for (var i = 0; i < splits.Count; i++)
                Splits.Add(new PizzaChoice(i.ToString(CultureInfo.InvariantCulture), splits[i].Label, PickSplit));
        }
        foreach (var c in Splits) c.IsSelected = c.Id == b.SplitIndex.ToString(CultureInfo.InvariantCulture);

        var fractions = b.Split.Fractions;
        // Slots are always rebuilt, because names, fractions, additions and the active slot all
        // follow the builder.
        Slots.Clear();
        for (var i = 0; i < b.FlavorCount; i++)
        {
            var fid = b.Flavors[i];
            var f = fid is null ? null : b.Catalog.Flavors.FirstOrDefault(f => f.Id == fid);
            var at = i;
            // With one flavor, additions aimed at the whole pizza (null fraction) are shown on its
            // single slot as well; with several, a slot shows only its own.
            var extras = b.Extras.Where(e => e.FractionIndex == at || (b.FlavorCount == 1 && e.FractionIndex == null)).Select(e => "+" + IngredientName(e.IngredientId));
            var removed = b.Removals.Where(r => r.FractionIndex == at || (b.FlavorCount == 1 && r.FractionIndex == null)).Select(r => "sem " + IngredientName(r.IngredientId));
            Slots.Add(new FlavorSlot(i, SlotAction) { Name = f?.Name, Fraction = b.FlavorCount == 1 ? Line.Whole : PizzaPricing.FractionGlyph(fractions[i]), Image = f is null ? null : FlavorImage(f, true, out var photo), Summary = string.Join(" · ", extras.Concat(removed)), IsActive = i == b.ActiveSlot });
        }

        // Built from the size, the filter, the search text and the catalogue version: a change in
        // any of these rebuilds the list, and anything else leaves the tiles in place.
        var listKey = $"{sid}|{KindFilter}|{Search}|{b.Catalog.Version}";
        if (listKey != _flavorListKey)
        {
            _flavorListKey = listKey;
            Flavors.Clear();
            var needle = Money.NormalizeSearch(Search);
            var flavors = b.AllFlavors;
            for (var i = 0; i < flavors.Count; i++)
            {
                var f = flavors[i];
                // Without a size no tile is added, so FlavorsEmpty asks for the size instead.
                if (!b.Allows(f) || sid == null) continue;
                if (KindFilter == "savory" && f.IsSweet) continue;
                if (KindFilter == "sweet" && !f.IsSweet) continue;
                // The flavor's catalogue number is part of the searched text, so typing "12" finds
                // flavor 12 as well as names that contain it.
                if (needle.Length > 0 && !Money.NormalizeSearch($"{f.Name} {f.Description} {i + 1}").Contains(needle, StringComparison.Ordinal)) continue;
                // Each tile keeps the flavour's catalogue number, so the number keys always mean the same flavour.
                Flavors.Add(new FlavorTile(f, i + 1, b.FlavorPrice(f) is { } price ? Money.Brl(price) : null, PickTile) { Image = FlavorImage(f, true, out var photo), KindLabel = f.IsSweet ? Line.Sweet : Line.Savory, Badge = Line.IsAcai ? "creme" : (Line.IsSorvete || Line.IsBurger) ? "especial" : "doce" });
            }
        }
        foreach (var f in Flavors)
        {
            // The sector(s) of the pie this flavor is put in: a half's "1 · ½", a whole's "✓".
            var slot = -1;
            // Keeps the last slot that holds this flavor, so a flavor placed twice shows only its
            // later slot.
            for (var j = 0; j < b.FlavorCount; j++) if (b.Flavors[j] == f.Id) slot = j;
            f.Slot = slot < 0 ? null : slot + 1;
            f.SlotText = slot < 0 ? null : b.FlavorCount == 1 ? "✓" : $"{slot + 1} · {PizzaPricing.FractionGlyph(fractions[slot])}";
        }

        // Crusts and doughs come from the line's catalogue, so they are rebuilt only when the
        // size or the catalogue changes.
        var optionsKey = $"{sid}|{b.Catalog.Version}";
        if (optionsKey != _optionsKey)
        {
            _optionsKey = optionsKey;
            Crusts.Clear();
            Doughs.Clear();
            if (sid != null)
            {
                // The empty id is the "none" choice; PickCrust and PickDough turn it back into
                // null.
                Crusts.Add(new PizzaChoice("", $"Sem {Line.Crust.ToLowerInvariant()}", PickCrust) { Detail = Line.IsAcai ? "só o açaí" : Line.IsSorvete ? "só o sorvete" : Line.IsBurger ? "só o lanche" : "tradicional", Image = Kit.CrustThumb(Kit.PlainCrust) });
                foreach (var c in b.Crusts)
                    Crusts.Add(new PizzaChoice(c.Id, c.Name, PickCrust) { Price = "+ " + Money.Brl(c.Prices[sid]), Image = Kit.CrustThumb(c.Name) });
                Doughs.Add(new PizzaChoice("", "Padrão", PickDough) { Detail = $"{Line.Dough.ToLowerInvariant()} da casa" });
                foreach (var d in b.Doughs)
                    Doughs.Add(new PizzaChoice(d.Id, d.Name, PickDough) { Price = d.Prices[sid] > 0 ? "+ " + Money.Brl(d.Prices[sid]) : "sem acréscimo", Image = Kit.BreadThumb(d.Name) });
            }
        }
        foreach (var c in Crusts) c.IsSelected = c.Id == (b.CrustId ?? "");
        foreach (var d in Doughs) d.IsSelected = d.Id == (b.DoughId ?? "");
        // A target beyond the current flavor count (after going from three flavors to two, say)
        // falls back to the whole pizza.
        if (IngredientTarget >= b.FlavorCount) IngredientTarget = null;
        if (b.FlavorCount == 1) IngredientTarget = null;   // no targeting with one flavor
        IngredientTargets.Clear();
        if (b.FlavorCount > 1)
        {
            // The whole-item target has the empty id; PickTarget maps it to null and any other id
            // to the slot's index.
            IngredientTargets.Add(new PizzaChoice("", Line.WholeItem, PickTarget) { IsSelected = IngredientTarget == null });
            for (var i = 0; i < b.FlavorCount; i++)
            {
                var fid = b.Flavors[i];
                var name = fid is null ? null : b.Catalog.Flavors.FirstOrDefault(f => f.Id == fid)?.Name;
                IngredientTargets.Add(new PizzaChoice(i.ToString(CultureInfo.InvariantCulture), $"{PizzaPricing.FractionGlyph(fractions[i])} {name ?? $"Sabor {i + 1}"}", PickTarget) { IsSelected = IngredientTarget == i });
            }
        }

        var target = IngredientTarget;
        // An extra's price is scaled to the twelfths it covers: on a half (6 of 12) a 1000-cent
        // ingredient becomes Twelfths(1000, 6); with no target it covers all 12.
        var over = target.HasValue && target.Value < fractions.Count ? PizzaPricing.Fractions[fractions[target.Value]] : 12;
        Extras.Clear();
        if (sid != null)
            foreach (var ing in b.ExtraOptions)
                Extras.Add(new IngredientToggle(ing.Id, ing.Name, ToggleExtra) { Icon = Kit.Ingredient(ing.Name), Price = "+ " + Money.Brl(PizzaPricing.Twelfths(ing.Prices[sid], over)), IsOn = b.HasExtra(ing.Id, IngredientTarget) });

        Removals.Clear();
        // With no target, the removable ingredients and the recipe combine every slot's, each
        // listed once.
        List<int> targets = target.HasValue ? [target.Value] : Enumerable.Range(0, b.FlavorCount).ToList();
        foreach (var ing in targets.SelectMany(b.RemovableOf).DistinctBy(i => i.Id).ToList())
            Removals.Add(new IngredientToggle(ing.Id, ing.Name, ToggleRemoval) { Icon = Kit.Ingredient(ing.Name), Price = "sem", IsOn = b.HasRemoval(ing.Id, IngredientTarget) });

        var recipe = targets.SelectMany(b.RecipeOf).Select(x => x.Item1.Name).Distinct().ToList();
        RecipeText = recipe.Count > 0 ? "Vem com: " + string.Join(", ", recipe) : "Escolha o sabor para ver os ingredientes.";

        // the live quote and the totals

        Quote = b.Quote();
        PriceLines.Clear();
        Problem = null;
        var missing = -1;
        // Stops at the first empty slot, so the message names the lowest missing flavor number.
        for (var i = 0; i < b.FlavorCount && missing < 0; i++) if (b.Flavors[i] == null) missing = i;
        // What is missing takes precedence over a refused quote: a missing size, then a missing
        // flavor, and only then the pricing reason.
        if (sid == null) Problem = "Escolha o tamanho";
        else if (missing >= 0) Problem = b.FlavorCount == 1 ? "Escolha o sabor" : $"Escolha o sabor {missing + 1}";
        else if (Quote is { Ok: false } refused) Problem = PizzaPricing.Message(refused.Reason, Line);

        if (Quote is { Ok: true, Value: { } q })
        {
            // "highest" is labeled as the highest price; any other rule with several flavors is
            // labeled as the average, and one flavor needs no rule line.
            var rule = q.PriceRule == "highest" ? "maior preço" : q.Flavors.Count > 1 ? "média" : null;
            // A single flavour is listed by its name alone; several carry their fraction.
            foreach (var f in q.Flavors)
                PriceLines.Add(new PriceLine(q.Flavors.Count == 1 ? f.Name : PizzaPricing.FractionGlyph(f.Fraction) + " " + f.Name, Money.Brl(f.PriceCents), false));
            if (q.Flavors.Count > 1) PriceLines.Add(new PriceLine($"Sabores ({rule})", Money.Brl(q.FlavorsCents), true));
            if (q.Crust is { } cr) PriceLines.Add(new PriceLine($"{Line.Crust} {cr.Name}", "+ " + Money.Brl(cr.PriceCents), false));
            if (q.Dough is { } dg && dg.PriceCents > 0) PriceLines.Add(new PriceLine($"{Line.Dough} {dg.Name}", "+ " + Money.Brl(dg.PriceCents), false));
            // An extra on one fraction names that fraction only when there are several flavors.
            foreach (var e in q.Extras)
                PriceLines.Add(new PriceLine(e.FractionIndex is { } at && q.Flavors.Count > 1 ? $"+ {e.Name} ({PizzaPricing.FractionGlyph(q.Flavors[at].Fraction)})" : "+ " + e.Name, "+ " + Money.Brl(e.PriceCents), false));
            if (b.Quantity > 1) PriceLines.Add(new PriceLine($"{b.Quantity} × {Money.Brl(q.UnitPriceCents)}", "", false));
            // The total is the unit price times the quantity: 4500 cents × 2 shows 9000 cents.
            TotalText = Money.Brl(q.UnitPriceCents * b.Quantity);
        }
        else TotalText = "—";

        Sectors = BuildSectors();
        var cid = b.CrustId;
        // A burger draws its crust choice as a sauce over its patties; the other lines draw it as
        // a crust, or topping, at the scoop count.
        CrustImage = b.Catalog.Crusts.FirstOrDefault(c => c.Id == cid) is { } crust
            ? Kit.Stack != null ? Kit.Sauce(crust.Name, Patties) : Kit.Crust(crust.Name, Scoops)
            : null;

        // These are computed properties with no change notice of their own, so each is announced
        // once after every rebuild.
        OnPropertyChanged(nameof(HasSize));
        OnPropertyChanged(nameof(SizeTitle));
        OnPropertyChanged(nameof(HasSplits));
        OnPropertyChanged(nameof(HasKinds));
        OnPropertyChanged(nameof(FlavorsEmpty));
        OnPropertyChanged(nameof(HasCrusts));
        OnPropertyChanged(nameof(HasDoughs));
        OnPropertyChanged(nameof(HasTargets));
        OnPropertyChanged(nameof(HasRemovals));
        OnPropertyChanged(nameof(RecipeText));
        OnPropertyChanged(nameof(Quantity));
        OnPropertyChanged(nameof(Slices));
        OnPropertyChanged(nameof(CupScale));
        OnPropertyChanged(nameof(Scoops));
        OnPropertyChanged(nameof(Patties));
        OnPropertyChanged(nameof(BreadName));
        OnPropertyChanged(nameof(Garnish));
        OnPropertyChanged(nameof(TotalText));
        OnPropertyChanged(nameof(Problem));
        OnPropertyChanged(nameof(Notice));
        OnPropertyChanged(nameof(Complete));
        OnPropertyChanged(nameof(Headline));
        OnPropertyChanged(nameof(Note));
    }
}
