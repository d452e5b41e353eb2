/*
 * Validates a composed item (pizza, burger, ice cream or açaí line) against a catalog and prices
 * it, returning either a quote or a short reason code. Quote runs its checks in a fixed order:
 * size, flavor count, fractions, repeated flavors, flavor prices, crust, dough, extras, then
 * removals. The first failing check decides the reason. QuoteCombo quotes each pizza slot through
 * Quote, adds the combo's fixed products and lowers the pizza lines so that the whole combo costs
 * no more than the pieces bought alone. Message turns a reason code into Portuguese text, and
 * Description and Compose build the title shown on the tablet.
 */
using System.Text;
using System.Text.RegularExpressions;
using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>
/// Price and validation of composed products (pizza).
///
/// Each flavor comes with its fraction in twelfths of the whole item. Under the rule
/// "highest" the dearest flavor prices the item; otherwise the flavors are weighed by
/// their twelfths and rounded to the cent.
/// </summary>
public static partial class PizzaPricing
{
    /// <summary>
    /// Besides bounding extras, this also bounds removals, since Quote checks both lists against
    /// it.
    /// </summary>
    public const int ExtrasMax = 20;
    public const int QuantityMax = 99;
    public const int MaxFlavors = 4;
    /// <summary>
    /// Counted in runes by Compose, so an emoji or other character beyond the Basic Multilingual
    /// Plane counts as one.
    /// </summary>
    public const int DescriptionMax = 120;

    /// <summary>
    /// The only fraction texts Quote accepts, compared ordinally, with each mapped to twelfths of
    /// the item. A valid item's parts add to 12, e.g. "1/2", "1/4", "1/4" gives 6 + 3 + 3.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, int> Fractions =
        new Dictionary<string, int>(StringComparer.Ordinal)
        {
            ["1"] = 12, ["1/2"] = 6, ["1/3"] = 4, ["2/3"] = 8, ["1/4"] = 3, ["3/4"] = 9,
        };

    /// <summary>The fraction of the whole item carried by a flavor, or "" when none closes.</summary>
    public static string FractionOf(int parts) => parts switch
    {
        12 => "1",
        6 => "1/2",
        4 => "1/3",
        8 => "2/3",
        3 => "1/4",
        9 => "3/4",
        _ => "",
    };

    /// <summary>The part's glyph on the tablet; the whole item has none.</summary>
    public static string FractionGlyph(string fraction) => fraction switch
    {
        "1/2" => "½",
        "1/3" => "⅓",
        "2/3" => "⅔",
        "1/4" => "¼",
        "3/4" => "¾",
        _ => "",
    };

    /// <summary>
    /// Checks açaí first, then ice cream, then burger, so a line flagged as more than one kind gets
    /// the first match. A null line, or one with no flag set, gets the pizza texts, because the
    /// null-conditional comparison to true is false.
    /// </summary>
    public static string Message(string reason, ComposedLine? line)
    {
        if (line?.IsAcai == true)
        {
            return AcaiMessage(reason);
        }
        if (line?.IsSorvete == true)
        {
            return SorveteMessage(reason);
        }
        if (line?.IsBurger == true)
        {
            return BurgerMessage(reason);
        }
        return Message(reason);
    }

    /// <summary>
    /// Reasons whose pizza wording also suits a burger fall through to the pizza Message, while an
    /// unknown code gets a burger-specific generic text instead of "Pizza inválida.".
    /// </summary>
    private static string BurgerMessage(string reason) => reason switch
    {
        "fraction" => "As partes dos sabores precisam fechar o hambúrguer inteiro.",
        "flavor_repeated" => "Sabor repetido no mesmo hambúrguer.",
        "crust" => "Molho indisponível neste tamanho.",
        "dough" => "Pão indisponível neste tamanho.",
        "too_many_extras" => "Adicionais demais no mesmo hambúrguer.",
        "too_many_removals" => "Retiradas demais no mesmo hambúrguer.",
        "combo_slot" => "Os hambúrgueres não conferem com o combo.",
        "combo_flavor_kind" => "Sabor fora do grupo permitido neste hambúrguer do combo.",
        "size" or "flavor_count" or "flavor" or "extra" or "extra_repeated"
            or "removal" or "removal_repeated"
            or "combo" or "combo_product" or "combo_price" => Message(reason),
        _ => "Hambúrguer inválido.",
    };

    /// <summary>
    /// Follows the same split as the burger texts: item-specific wording for the listed codes, the
    /// pizza text for the shared ones, and a generic ice-cream text for unknown codes.
    /// </summary>
    private static string SorveteMessage(string reason) => reason switch
    {
        "fraction" => "As partes dos sabores precisam fechar o sorvete inteiro.",
        "flavor_repeated" => "Sabor repetido no mesmo sorvete.",
        "crust" => "Calda indisponível neste tamanho.",
        "dough" => "Recipiente indisponível neste tamanho.",
        "too_many_extras" => "Adicionais demais no mesmo sorvete.",
        "too_many_removals" => "Retiradas demais no mesmo sorvete.",
        "combo_slot" => "Os sorvetes não conferem com o combo.",
        "combo_flavor_kind" => "Sabor fora do grupo permitido neste sorvete do combo.",
        "size" or "flavor_count" or "flavor" or "extra" or "extra_repeated"
            or "removal" or "removal_repeated"
            or "combo" or "combo_product" or "combo_price" => Message(reason),
        _ => "Sorvete inválido.",
    };

    /// <summary>
    /// Açaí overrides more codes than the other kinds (size, flavor and extra), because the cup
    /// stands in for the size. Only the remaining known codes defer to the pizza texts.
    /// </summary>
    private static string AcaiMessage(string reason) => reason switch
    {
        "size" => "Copo indisponível.",
        "flavor_count" => "Quantidade de sabores acima do permitido neste copo.",
        "fraction" => "As partes dos sabores precisam fechar o copo inteiro.",
        "flavor_repeated" => "Sabor repetido no mesmo copo.",
        "flavor" => "Sabor indisponível neste copo.",
        "crust" => "Calda indisponível neste copo.",
        "dough" => "Base indisponível neste copo.",
        "too_many_extras" => "Adicionais demais no mesmo copo.",
        "extra" => "Adicional indisponível neste copo.",
        "too_many_removals" => "Retiradas demais no mesmo copo.",
        "combo_slot" => "Os copos não conferem com o combo.",
        "combo_flavor_kind" => "Sabor fora do grupo permitido neste copo do combo.",
        "combo" or "extra_repeated" or "removal" or "removal_repeated"
            or "combo_product" or "combo_price" => Message(reason),
        _ => "Copo inválido.",
    };

    /// <summary>
    /// The base texts, reached directly or as the fallback of the per-kind maps. Any code not
    /// listed, including an empty one, yields the generic invalid-pizza text.
    /// </summary>
    public static string Message(string reason) => reason switch
    {
        "size" => "Tamanho indisponível.",
        "flavor_count" => "Quantidade de sabores acima do permitido neste tamanho.",
        "fraction" => "As frações dos sabores precisam fechar a pizza inteira.",
        "flavor_repeated" => "Sabor repetido na mesma pizza.",
        "flavor" => "Sabor indisponível neste tamanho.",
        "crust" => "Borda indisponível neste tamanho.",
        "dough" => "Massa indisponível neste tamanho.",
        "too_many_extras" => "Adicionais demais na mesma pizza.",
        "extra" => "Adicional indisponível neste tamanho.",
        "extra_repeated" => "Adicional repetido.",
        "too_many_removals" => "Retiradas demais na mesma pizza.",
        "removal" => "Este ingrediente não pode ser retirado deste sabor.",
        "removal_repeated" => "Retirada repetida.",
        "combo" => "Combo indisponível.",
        "combo_slot" => "As pizzas não conferem com o combo.",
        "combo_flavor_kind" => "Sabor fora do grupo permitido nesta pizza do combo.",
        "combo_product" => "Produto do combo indisponível ou sem preço.",
        "combo_price" => "O preço do combo é menor que o dos produtos dele.",
        _ => "Pizza inválida.",
    };

    /// <summary>
    /// The value of an ingredient on a flavor of a given part, in twelfths rounded
    /// to the cent: the whole item pays the full value, the parts pay their half,
    /// third, quarter or three quarters.
    /// </summary>
    public static long Twelfths(long cents, int parts)
    {
        // Adding 6 before the integer division rounds half up for non-negative amounts. For
        // example, 500 cents on a "1/3" part gives (500·4 + 6)/12 = 2006/12 = 167, and a whole
        // item (12) returns the cents unchanged.
        return (cents * parts + 6) / 12;
    }

    // "Pizza" heads the title once, whatever the size's own name.

    public static string SizeTitle(string sizeName)
    {
        // A null name throws, while an empty or blank one trims to "" and yields "Pizza ".
        ArgumentNullException.ThrowIfNull(sizeName);
        var name = sizeName.Trim();
        // The prefix regex is case-insensitive and needs "pizza" to end at whitespace or the end
        // of the text. "pizza grande" is kept as is, while "Grande" and "Pizzaiolo" both get
        // "Pizza " in front.
        return PizzaPrefix().IsMatch(name) ? name : "Pizza " + name;
    }

    /// <summary>
    /// The same as Compose, but with the size title as the head, so the word "Pizza" appears once.
    /// </summary>
    public static string Description(string sizeName, IReadOnlyList<string> flavors) =>
        Compose(SizeTitle(sizeName), flavors);

    /// <summary>
    /// The flavors after the head: one follows it, several are joined "Quatro Queijos,
    /// Mussarela e Tomate"; the description is cut when it runs past the tablet's limit.
    /// </summary>
    public static string Compose(string head, IReadOnlyList<string> flavors)
    {
        ArgumentNullException.ThrowIfNull(head);
        ArgumentNullException.ThrowIfNull(flavors);
        var text = new StringBuilder(head);
        var names = flavors.Select(f => f.Trim()).ToList();
        // With no flavors the text is just the head.
        if (names.Count == 1)
        {
            text.Append(' ').Append(names[0]);
        }
        else if (names.Count > 1)
        {
            // Every name but the last is joined by commas, and the last is joined by " e ". Three
            // names give "head A, B e C", and two give "head A e B" with no comma.
            text.Append(' ')
                .Append(string.Join(", ", names.Take(names.Count - 1)))
                .Append(" e ")
                .Append(names[^1]);
        }

        // Collapses every whitespace run, including runs inside flavor names, to one space before
        // the length is measured.
        var value = Spaces().Replace(text.ToString(), " ").Trim();
        // Counting runes rather than chars keeps the cut from splitting a surrogate pair.
        var runes = value.EnumerateRunes().ToList();
        if (runes.Count > DescriptionMax)
        {
            // The cut can end mid-word or on a separator, so TrimTail cleans the tail after the
            // first 120 runes are taken.
            value = TrimTail(string.Concat(runes.Take(DescriptionMax).Select(r => r.ToString())));
        }
        return value;
    }

    /// <summary>The dangling conjunction a cut can leave is cut with it, never left hanging behind a comma.</summary>
    private static string TrimTail(string s)
    {
        // Loops because removing a trailing " e" can expose a comma or another " e". For example,
        // "Pizza A, B e" becomes "Pizza A, B".
        var value = s.TrimEnd(' ', ',');
        while (value.Length >= 2 && value[^1] == 'e' && value[^2] == ' ')
        {
            value = value[..^2].TrimEnd(' ', ',');
        }
        return value;
    }

    /// <summary>
    /// Builds the failure result, with no value and the reason code the Message methods translate.
    /// </summary>
    private static PizzaResult<T> No<T>(string reason) where T : class => new(null, reason);
    private static PizzaResult<T> Yes<T>(T value) where T : class => new(value, null);

    /// <summary>
    /// Two entries clash when they name the same ingredient on the same part, or when either one
    /// has no part (the whole item). A whole-item extra therefore clashes with the same ingredient
    /// on half.
    /// </summary>
    private static bool Conflicts(PizzaIngredientInput a, PizzaIngredientInput b) =>
        a.IngredientId == b.IngredientId
        && (a.FractionIndex is null || b.FractionIndex is null || a.FractionIndex == b.FractionIndex);

    /// <summary>
    /// A missing map or a missing size entry gives null, which callers treat as unavailable for
    /// that size. A zero price is still a valid price.
    /// </summary>
    private static long? PriceIn(IReadOnlyDictionary<string, long>? prices, string sizeId) =>
        prices is not null && prices.TryGetValue(sizeId, out var price) ? price : null;

    // ------------------------------------------------------------------
    // Quote
    // ------------------------------------------------------------------

    public static PizzaResult<PizzaQuote> Quote(PizzaCatalog catalog, PizzaInput input, ComposedLine? line = null)
    {
        ArgumentNullException.ThrowIfNull(catalog);
        ArgumentNullException.ThrowIfNull(input);

        var size = catalog.Sizes.FirstOrDefault(s => s.Id == input.SizeId);
        if (size is null || !size.Active)
        {
            return No<PizzaQuote>("size");
        }

        var flavorCount = input.Flavors.Count;
        // The limit comes from the chosen size, not from the MaxFlavors constant, and at least one
        // flavor is required.
        if (flavorCount < 1 || flavorCount > size.MaxFlavors)
        {
            return No<PizzaQuote>("flavor_count");
        }

        var parts = new List<int>(flavorCount);
        foreach (var piece in input.Flavors)
        {
            // A null or unknown fraction fails here, before the sum check below.
            if (piece.Fraction is null || !Fractions.TryGetValue(piece.Fraction, out var value))
            {
                return No<PizzaQuote>("fraction");
            }
            parts.Add(value);
        }

        // The parts must close the item exactly, so "1/2" with "1/3" (6 + 4 = 10) fails, as does
        // "1/2", "1/2", "1/4" (15).
        if (parts.Sum() != 12)
        {
            return No<PizzaQuote>("fraction");
        }

        // A repeated flavor is checked only after the fractions, so a bad fraction is the reason
        // reported when both errors occur.
        if (input.Flavors.Select(f => f.FlavorId).Distinct(StringComparer.Ordinal).Count() != flavorCount)
        {
            return No<PizzaQuote>("flavor_repeated");
        }

        var chosen = new List<(PizzaFlavor Flavor, long Price)>(flavorCount);
        foreach (var piece in input.Flavors)
        {
            // Flavors are kept in input order, so chosen[i], parts[i] and input.Flavors[i]
            // describe the same part throughout.
            var flavor = catalog.Flavors.FirstOrDefault(f => f.Id == piece.FlavorId);
            var price = flavor is null || !flavor.Active ? null : PriceIn(flavor.Prices, size.Id);
            if (price is null)
            {
                return No<PizzaQuote>("flavor");
            }
            chosen.Add((flavor!, price.Value));
        }

        // The crust is checked before the dough. An absent id passes with a null option.
        if (!Option(catalog.Crusts, input.CrustId, size.Id, out var crust))
        {
            return No<PizzaQuote>("crust");
        }
        if (!Option(catalog.Doughs, input.DoughId, size.Id, out var dough))
        {
            return No<PizzaQuote>("dough");
        }

        // A null list counts as no extras.
        var extras = input.Extras ?? Array.Empty<PizzaIngredientInput>();
        if (extras.Count > ExtrasMax)
        {
            return No<PizzaQuote>("too_many_extras");
        }

        var quotedExtras = new List<PizzaQuoteExtra>(extras.Count);
        for (var i = 0; i < extras.Count; i++)
        {
            var extra = extras[i];
            // A part index is a position in input.Flavors and must lie in 0..flavorCount-1. A null
            // index means the whole item.
            if (extra.FractionIndex is { } ex && (ex < 0 || ex >= flavorCount))
            {
                return No<PizzaQuote>("extra");
            }
            var ingredient = catalog.Ingredients.FirstOrDefault(x => x.Id == extra.IngredientId);
            // The ingredient must exist, be active, be flagged as an extra and have a price for
            // this size.
            var price = ingredient is null || !ingredient.Active || !ingredient.Extra
                ? null
                : PriceIn(ingredient.Prices, size.Id);
            if (price is null)
            {
                return No<PizzaQuote>("extra");
            }
            // Compares each extra only with earlier ones, so the second entry of a clashing pair
            // is the one rejected, and only after it has passed its own checks.
            for (var j = 0; j < i; j++)
            {
                if (Conflicts(extras[j], extra))
                {
                    return No<PizzaQuote>("extra_repeated");
                }
            }
            // An extra pays the twelfths of its part. For example, 300 cents on a "1/4" part is
            // (300·3 + 6)/12 = 75, and on the whole item it is the full 300.
            var piecesOfUs = extra.FractionIndex is { } idx ? parts[idx] : 12;
            quotedExtras.Add(new PizzaQuoteExtra(extra.FractionIndex, ingredient!.Id, ingredient.Name, Twelfths(price.Value, piecesOfUs)));
        }

        var removals = input.Removals ?? Array.Empty<PizzaIngredientInput>();
        if (removals.Count > ExtrasMax)
        {
            return No<PizzaQuote>("too_many_removals");
        }

        var quotedRemovals = new List<PizzaQuoteIngredient>(removals.Count);
        for (var i = 0; i < removals.Count; i++)
        {
            var removal = removals[i];
            if (removal.FractionIndex is { } ex && (ex < 0 || ex >= flavorCount))
            {
                return No<PizzaQuote>("removal");
            }
            // For a removal the ingredient only has to exist. Its active and extra flags are not
            // consulted.
            var ingredient = catalog.Ingredients.FirstOrDefault(x => x.Id == removal.IngredientId);
            if (ingredient is null)
            {
                return No<PizzaQuote>("removal");
            }
            if (removal.FractionIndex is { } idx)
            {
                // For a removal on one part, that part's flavor must list the ingredient with
                // Removable true. An ingredient the flavor lacks fails too.
                if (chosen[idx].Flavor.Ingredients.FirstOrDefault(x => x.IngredientId == removal.IngredientId)?.Removable != true)
                {
                    return No<PizzaQuote>("removal");
                }
            }
            else
            {
                // For a removal on the whole item, at least one flavor must contain the
                // ingredient, and no flavor that contains it may mark it Removable false.
                var recipes = chosen
                    .Select(f => f.Flavor.Ingredients.FirstOrDefault(x => x.IngredientId == removal.IngredientId))
                    .Where(x => x is not null).ToList();
                if (recipes.Count == 0 || recipes.Any(x => x!.Removable == false))
                {
                    return No<PizzaQuote>("removal");
                }
            }
            for (var j = 0; j < i; j++)
            {
                if (Conflicts(removals[j], removal))
                {
                    return No<PizzaQuote>("removal_repeated");
                }
            }
            // Removals carry no price and only appear on the quote.
            quotedRemovals.Add(new PizzaQuoteIngredient(removal.FractionIndex, ingredient.Id, ingredient.Name));
        }

        // Under "highest" the dearest flavor is charged in full whatever its fraction. Any other
        // rule text weighs by twelfths: 4000 and 5000 at "1/2" each give (24000 + 30000 + 6)/12 =
        // 4500.
        var flavorsCents = catalog.PriceRule == "highest"
            ? chosen.Max(f => f.Price)
            : (chosen.Select((f, i) => f.Price * parts[i]).Sum() + 6) / 12;
        var crustCents = crust?.PriceCents ?? 0;
        var doughCents = dough?.PriceCents ?? 0;
        var extrasCents = quotedExtras.Sum(e => e.PriceCents);

        // Without a line the pizza wording is used, with flavor names in input order.
        var description = (line ?? ComposedLine.Pizza).Describe(size.Name, chosen.Select(f => f.Flavor.Name).ToList());

        return Yes(new PizzaQuote(
            size.Id,
            size.Name,
            size.ProductId,
            description,
            catalog.PriceRule,
            chosen.Select((f, i) => new PizzaQuoteFlavor(f.Flavor.Id, f.Flavor.Name, input.Flavors[i].Fraction, f.Price)).ToList(),
            crust,
            dough,
            quotedExtras,
            quotedRemovals,
            flavorsCents,
            crustCents,
            doughCents,
            extrasCents,
            flavorsCents + crustCents + doughCents + extrasCents));
    }

    /// <summary>
    /// Fails only when an id is given and the option is missing, inactive or unpriced for the size.
    /// When no id is given it succeeds with a null value.
    /// </summary>
    private static bool Option(
        IReadOnlyList<PizzaOption> list,
        string? id,
        string sizeId,
        out PizzaQuoteOption? value)
    {
        value = null;
        if (id is null)
        {
            return true;
        }
        var option = list.FirstOrDefault(x => x.Id == id);
        var price = option is null || !option.Active ? null : PriceIn(option.Prices, sizeId);
        if (price is null)
        {
            return false;
        }
        value = new PizzaQuoteOption(option!.Id, option.Name, price.Value);
        return true;
    }

    // ------------------------------------------------------------------
    // Combos
    // ------------------------------------------------------------------

    public static PizzaResult<PizzaComboQuote> QuoteCombo(
        PizzaCatalog catalog,
        PizzaComboInput input,
        ComposedLine? line = null)
    {
        ArgumentNullException.ThrowIfNull(catalog);
        ArgumentNullException.ThrowIfNull(input);

        var combo = catalog.Combos.FirstOrDefault(c => c.Id == input.ComboId);
        if (combo is null || !combo.Active)
        {
            return No<PizzaComboQuote>("combo");
        }

        // Slots are sorted by Position, so lines, pizza order and discount indexes all follow that
        // order.
        var slots = combo.Slots.OrderBy(s => s.Position).ToList();
        var pizzaSlots = slots.Where(s => s.IsPizza).ToList();
        var used = input.Pizzas.Select(p => p.Slot).ToHashSet();
        // Each pizza slot must be filled exactly once. With pizza slots 1 and 2, input slots {1,1}
        // fail on the distinct count, and {1,3} fail because 2 is missing. Passing means the input
        // slots equal the pizza slot positions.
        if (input.Pizzas.Count != pizzaSlots.Count
            || used.Count != input.Pizzas.Count
            || pizzaSlots.Any(s => !used.Contains(s.Position)))
        {
            return No<PizzaComboQuote>("combo_slot");
        }

        var pizzas = new Dictionary<int, PizzaQuote>();
        foreach (var piece in input.Pizzas)
        {
            // This cannot fail, because the check above makes every input slot a pizza slot
            // position.
            var slot = pizzaSlots.First(s => s.Position == piece.Slot);
            if (piece.Pizza.SizeId != slot.SizeId)
            {
                // The size hangs on the slot: a 25cm pizza does not fit where 35cm pizzas were asked.
                return No<PizzaComboQuote>("combo_slot");
            }
            // Each pizza goes through the full single quote, and its failure reason is passed
            // through unchanged.
            var single = Quote(catalog, piece.Pizza, line);
            if (!single.Ok)
            {
                return No<PizzaComboQuote>(single.Reason!);
            }
            foreach (var flavor in single.Value!.Flavors)
            {
                // Quote has already found this flavor by id, so First finds it. A slot with no
                // kind list rejects every flavor.
                var kind = catalog.Flavors.First(f => f.Id == flavor.FlavorId).Kind;
                if (!(slot.FlavorKinds ?? Array.Empty<string>()).Contains(kind))
                {
                    return No<PizzaComboQuote>("combo_flavor_kind");
                }
            }
            pizzas[piece.Slot] = single.Value;
        }

        long productTotal = 0;
        // Each product slot must be active and priced, and it adds its price times its quantity.
        foreach (var slot in slots.Where(s => !s.IsPizza))
        {
            if (slot.ProductActive != true || slot.PriceCents is not { } priceCents)
            {
                return No<PizzaComboQuote>("combo_product");
            }
            productTotal += priceCents * slot.Quantity;
        }

        var order = slots.Where(s => s.IsPizza).Select(s => pizzas[s.Position]).ToList();
        var piecesTotal = order.Sum(q => q.UnitPriceCents);
        // Upcharge is everything above the flavor price (crust, dough and extras), summed over the
        // pizzas and added on top of the combo price.
        var upcharge = order.Sum(q => q.UnitPriceCents - q.FlavorsCents);
        var totalBefore = piecesTotal + productTotal;
        // Caps the combo at the cost of the pieces alone. For example, combo 8000, pizzas 5000
        // (4500 flavors) and 4000, and products 2 × 500: upcharge 500, totalBefore 10000, total
        // 8500, leaving 7500 for the pizzas.
        var total = Math.Min(combo.PriceCents + upcharge, totalBefore);
        var discountCents = total - productTotal;
        // Negative when the products alone cost more than the combo total, so there would be
        // nothing left for the pizzas.
        if (discountCents < 0)
        {
            return No<PizzaComboQuote>("combo_price");
        }

        // Receives the amount the pizzas must give up (9000 − 7500 = 1500 in the example above)
        // and their unit prices in slot order. Each returned entry is subtracted from the matching
        // pizza.
        var off = Discounts.Allocate(piecesTotal - discountCents, order.Select(q => q.UnitPriceCents).ToList());
        var pieceIndex = 0;
        // pieceIndex advances only on pizza slots, and ToList enumerates once in slot order, so
        // each pizza line takes its own entry from off.
        var lines = slots.Select(slot =>
        {
            if (slot.IsPizza)
            {
                var pizza = pizzas[slot.Position];
                return new PizzaComboQuoteLine(
                    slot.Position, "pizza", pizza.UnitPriceCents - off[pieceIndex++], pizza,
                    pizza.UnitPriceCents, null, null, null);
            }
            // Product lines keep the slot's own price and quantity, and take no share of the
            // discount.
            return new PizzaComboQuoteLine(
                slot.Position, "product", slot.PriceCents!.Value, null,
                null, slot.ProductId, slot.Description ?? "", slot.Quantity);
        }).ToList();

        // The saving reported is totalBefore − total, which is 1500 in the example above.
        return Yes(new PizzaComboQuote(
            combo.Id,
            combo.Name,
            combo.PriceCents,
            upcharge,
            totalBefore,
            productTotal,
            total,
            totalBefore - total,
            lines));
    }

    // ------------------------------------------------------------------
    // Regular expressions
    // ------------------------------------------------------------------

    [GeneratedRegex(@"^pizza(\s|$)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex PizzaPrefix();

    /// <summary>
    /// Matches any run of whitespace, which Compose replaces with a single space.
    /// </summary>
    [GeneratedRegex(@"\s+")]
    private static partial Regex Spaces();
}
