/*
 * Turns pizza and combo choices into cart lines, and then reads those lines back as sale items,
 * receipt items, screen text and kitchen tickets. Each cart line carries a PizzaLine that holds
 * either a single pizza (its input and quote) or a combo (its input and quote), plus an optional
 * marked menu. Quantities are stored in thousandths, so 1000 means one unit. Reprice replaces
 * stored quotes with fresh ones from a catalog, and every reader afterwards works from the quotes,
 * while customer notes are passed through CleanNote whenever a line is built.
 */
using Belbeza.Core.Api;
using Belbeza.Core.Printing;

namespace Belbeza.Core.Sales;

/// <summary>Mapeamento entre a pizzaria e a venda/cupom.</summary>
public static class PizzaCart
{
    public const string ComboProductPrefix = "pizza-combo:";

    /// <summary>
    /// Upper bound, in UTF-16 units, of a cleaned note; CleanNote also uses it to size its buffer.
    /// </summary>
    public const int NoteMax = 140;

    /// <summary>
    /// The single-pizza line keeps a copy of the input with its note already cleaned, and keeps the
    /// menu only when it is marked.
    /// </summary>
    public static CartLine PizzaLine(long key, PizzaInput input, PizzaQuote quote, int quantity, string? note, ComposedLine? menu = null)
    {
        ArgumentNullException.ThrowIfNull(input);
        ArgumentNullException.ThrowIfNull(quote);
        // The count is forced into 1..99 and then stored in thousandths, so 0 becomes 1000, 3
        // becomes 3000 and 150 becomes 99000.
        var qty = Math.Clamp(quantity, 1, 99);
        return new CartLine(key, quote.ProductId, quote.Description, "", qty * 1000L, quote.UnitPriceCents,
            0, null, 0, null, null, false, false, new PizzaLine(input with { Note = CleanNote(note) }, quote, null, null, Mark(menu)), null);
    }

    // Só um menu marcado fica guardado na linha.
    private static ComposedLine? Mark(ComposedLine? menu)
        => menu is { IsMarked: true } ? menu : null;

    /// <summary>
    /// A combo line always holds one unit, 1000 in thousandths, and is priced at the quote's whole
    /// total, with the descriptions of its parts left to the combo quote.
    /// </summary>
    public static CartLine ComboLine(long key, PizzaComboInput input, PizzaComboQuote quote, ComposedLine? menu = null)
    {
        ArgumentNullException.ThrowIfNull(input);
        ArgumentNullException.ThrowIfNull(quote);
        // A observação de cada pizza do combo é limpa como a da pizza avulsa.
        var line = input with
        {
            Pizzas = input.Pizzas.Select(p => p with
            {
                Pizza = p.Pizza with { Note = CleanNote(p.Pizza.Note) },
            }).ToList(),
        };
        // The product id joins the combo prefix of the given menu, or of ComposedLine.Pizza when
        // there is none, with the combo id.
        return new CartLine(key, (menu ?? ComposedLine.Pizza).ComboProductPrefix + quote.ComboId, ComboDescription(quote), "", 1000L,
            quote.TotalCents, 0, null, 0, null, null, false, false, new PizzaLine(null, null, line, quote, Mark(menu)), null);
    }

    /// <summary>
    /// A observação do cliente, como aparece no cupom: quebras de linha e
    /// controle viram espaço (uma pizza, uma linha) e o limite é em unidades
    /// UTF-16. O vazio não guarda observação nenhuma.
    /// </summary>
    public static string? CleanNote(string? note)
    {
        // A null note stays null, while an empty or blank note falls through and ends as null at
        // the return.
        if (note is null)
        {
            return null;
        }
        // Os espaços do String.trim() de JS.
        static bool IsJsSpace(char c) => c switch
        {
            >= '\t' and <= '\r' or ' ' or '\u00A0' or '\u1680' or >= '\u2000' and <= '\u200A'
                or '\u2028' or '\u2029' or '\u202F' or '\u205F' or '\u3000' or '\uFEFF' => true,
            _ => false,
        };
        // The buffer never needs more than NoteMax + 1 characters, because the loop stops at
        // NoteMax and one gap space can push it one past.
        var sb = new System.Text.StringBuilder(Math.Min(note.Length, NoteMax + 1));
        var pend = false;
        foreach (var c in note)
        {
            // Whitespace and C0/C1 control characters are never copied; they only mark a pending
            // gap, so a run of them becomes one space and leading ones vanish, e.g. "\n  Sem
            // cebola\r\n" becomes "Sem cebola".
            if (IsJsSpace(c) || c is >= '\u0000' and <= '\u001F' or >= '\u007F' and <= '\u009F')
            {
                pend = true;
                continue;
            }
            // The gap space is written only between two visible characters, never at the start;
            // any trailing gap is simply never written.
            if (pend && sb.Length > 0)
            {
                sb.Append(' ');
            }
            pend = false;
            sb.Append(c);
            if (sb.Length >= NoteMax)
            {
                break;
            }
        }
        // A gap space plus the next character can take the length from NoteMax − 1 to NoteMax + 1,
        // e.g. 139 + " " + "x" = 141, so it is cut back to 140.
        if (sb.Length > NoteMax)
        {
            sb.Length = NoteMax;
        }
        // Um par surrogate nunca fica separado.
        if (sb.Length > 0 && char.IsHighSurrogate(sb[sb.Length - 1]))
        {
            // The cut at NoteMax, or a note that ends mid-pair, can leave a lone high half at the
            // end, and removing it leaves the note one unit shorter.
            sb.Length--;
        }
        // The cut can leave a gap space as the last character, which is trimmed here; if nothing
        // visible remains, the result is null.
        var text = sb.ToString().TrimEnd(' ');
        return text.Length > 0 ? text : null;
    }

    /// <summary>Descrição do combo na venda e no cupom.</summary>
    public static string ComboDescription(PizzaComboQuote quote)
    {
        ArgumentNullException.ThrowIfNull(quote);
        // The check ignores case, so "COMBO 2" is kept as it is, while "Família" becomes "Combo
        // Família".
        return quote.Name.StartsWith("combo", StringComparison.OrdinalIgnoreCase)
            ? quote.Name
            : "Combo " + quote.Name;
    }

    /// <summary>A linha do carrinho como item da venda: combo, pizza ou produto comum.</summary>
    public static SaleItemInput ToSaleItem(CartLine line)
    {
        ArgumentNullException.ThrowIfNull(line);
        // The combo is checked before the single pizza and is sent at one unit, using its unit
        // price together with the line's total discount.
        if (line.Pizza?.Combo is { } combo)
        {
            return SaleItemInput.ForPizzaCombo(combo, line.UnitPriceCents, line.TotalDiscountCents, line.Pizza.Menu);
        }
        if (line.Pizza?.Pizza is { } pizza)
        {
            // The thousandths are turned back into whole pizzas, so 3000 becomes 3, and any
            // fraction is cut off by the integer division.
            var combine = (int)(line.QuantityMilli / 1000L);
            return SaleItemInput.ForPizza(pizza, combine, line.UnitPriceCents, line.TotalDiscountCents, line.Pizza.Menu);
        }
        // A plain product keeps fractional quantities, so 1500 thousandths is sent as 1.5.
        return new SaleItemInput(line.ProductId, line.QuantityMilli / 1_000.0,
            line.UnitPriceCents, line.TotalDiscountCents, line.HasPromo ? line.PromotionId : null,
            Note: Observations.Note([], line.Note));
    }

    /// <summary>+/- do carrinho: a pizza vai de uma em uma e o combo fica sempre em uma unidade.</summary>
    public static long StepQuantity(CartLine line, int delta)
    {
        ArgumentNullException.ThrowIfNull(line);
        // The delta is ignored for combos, so + or − always leaves them at one unit.
        if (line.Pizza is { IsCombo: true })
        {
            return 1000L;
        }
        var current = line.QuantityMilli / 1000L;
        // Whole units only: 99000 with +1 stays at 99000, and 1000 with −1 stays at 1000.
        return Math.Clamp(current + delta, 1L, 99L) * 1000L;
    }

    /// <summary>
    /// Revalida as pizzas da venda contra o catálogo do restaurante: o quote
    /// guardado não vale mais — o preço e a regra podem ter mudado.
    /// </summary>
    public static RepriceResult Reprice(IReadOnlyList<CartLine> lines, PizzaCatalog catalog, ComposedLine? menu = null)
    {
        ArgumentNullException.ThrowIfNull(lines);
        ArgumentNullException.ThrowIfNull(catalog);
        // Lines are compared with this menu instance; with no menu, only lines of
        // ComposedLine.Pizza are re-quoted.
        var current = menu ?? ComposedLine.Pizza;
        var changed = false; string? problem = null;
        var result = new List<CartLine>(lines.Count);
        foreach (var line in lines)
        {
            // Revalida só as linhas deste menu.
            if (line.Pizza is { } p && !ReferenceEquals(p.Line, current))
            {
                result.Add(line);
                continue;
            }
            switch (line.Pizza)
            {
                case { Combo: { } combo }:
                {
                    var quoted = PizzaPricing.QuoteCombo(catalog, combo, current);
                    if (!quoted.Ok)
                    {
                        // The ??= keeps the first failure only; the failing line stays in the list
                        // unchanged, so the output keeps the same count and order as the input.
                        problem ??= $"{line.Description}: {PizzaPricing.Message(quoted.Reason!, current)}";
                        result.Add(line);
                        continue;
                    }
                    var q = quoted.Value;
                    // Changed is set only by a price difference; new descriptions or capped
                    // discounts alone do not set it.
                    if (q.TotalCents != line.UnitPriceCents)
                    {
                        changed = true;
                    }
                    result.Add(line with
                    {
                        UnitPriceCents = q.TotalCents,
                        Description = ComboDescription(q),
                        // Nunca desconto maior que o valor da linha.
                        DiscountCents = Math.Min(line.DiscountCents, q.TotalCents),
                        Pizza = line.Pizza with { ComboQuote = q },
                    });
                    break;
                }
                case { Pizza: { } pizza }:
                {
                    var quoted = PizzaPricing.Quote(catalog, pizza, current);
                    if (!quoted.Ok)
                    {
                        problem ??= $"{line.Description}: {PizzaPricing.Message(quoted.Reason!, current)}";
                        result.Add(line);
                        continue;
                    }
                    var q = quoted.Value;
                    if (q.UnitPriceCents != line.UnitPriceCents)
                    {
                        changed = true;
                    }
                    var repriced = line with
                    {
                        ProductId = q.ProductId,
                        UnitPriceCents = q.UnitPriceCents,
                        Description = q.Description,
                        Pizza = line.Pizza with { Quote = q },
                    };
                    // The cap is applied in a second step so that GrossCents is read from the
                    // record that already carries the new unit price.
                    result.Add(repriced with { DiscountCents = Math.Min(line.DiscountCents, repriced.GrossCents) });
                    break;
                }
                default:
                    result.Add(line);
                    break;
            }
        }
        // Problem is null when every re-quote succeeded, and it can be set even when Changed is
        // false.
        return new RepriceResult(result, changed, problem);
    }

    /// <summary>A pizza de uma linha, sempre a partir do que foi cotado — nunca da entrada bruta.</summary>
    public static SalePizza? ToSalePizza(CartLine line)
    {
        ArgumentNullException.ThrowIfNull(line);
        // Only single-pizza lines with a quote give a pizza; combos and plain products return
        // null.
        return line.Pizza?.Quote is { } q
            ? FromQuote(q, null, null, line.Pizza?.Pizza?.Note, line.Pizza?.Menu)
            : null;
    }

    /// <summary>
    /// Monta a pizza a partir do que foi cotado, para a pizza avulsa ou a de
    /// um combo.
    /// </summary>
    private static SalePizza FromQuote(PizzaQuote q, PizzaComboQuote? combo, int? slot, string? note, ComposedLine? menu)
        => new(
            Kind: "pizza", SizeId: q.SizeId, SizeName: q.SizeName,
            Flavors: q.Flavors, Crust: q.Crust, Dough: q.Dough,
            Extras: q.Extras, Removals: q.Removals, PriceRule: q.PriceRule,
            ListPriceCents: q.UnitPriceCents,
            ComboId: combo?.ComboId, ComboName: combo?.Name,
            Quantity: combo is null ? null : 1, ComboSlot: slot, Note: note,
            Line: menu is { IsMarked: true } ? menu.Key : null);

    // A composição vai no campo do seu tipo: açaí, sorvete, burger ou pizza.
    private static SaleItem WithComposition(SaleItem item, SalePizza? composition)
        => composition switch
        {
            _ when composition?.IsAcai == true => item with { Acai = composition },
            _ when composition?.IsSorvete == true => item with { Sorvete = composition },
            _ when composition?.IsBurger == true => item with { Burger = composition },
            _ => item with { Pizza = composition },
        };

    /// <summary>
    /// The note comes from the first combo input pizza in the same slot, or is null when there is
    /// no combo input or no pizza in that slot.
    /// </summary>
    private static string? SlotNote(PizzaComboInput? combo, int slot)
        => combo?.Pizzas.FirstOrDefault(p => p.Slot == slot)?.Pizza.Note;

    /// <summary>
    /// Itens do cupom: cada parte de um combo vira um item com a sua parte do
    /// desconto; as demais linhas vão como estão.
    /// </summary>
    public static List<SaleItem> ReceiptItems(IReadOnlyList<CartLine> lines)
    {
        // Numbering uses items.Count + 1 and runs across all lines, so a combo spread into three
        // parts takes three numbers in a row.
        ArgumentNullException.ThrowIfNull(lines);
        var items = new List<SaleItem>();
        foreach (var line in lines)
        {
            if (line.Pizza?.ComboQuote is { } combo)
            {
                // O desconto do combo é rateado: a pizza pelo unitário, os
                // demais itens pelo unitário vezes a quantidade.
                var weights = combo.Lines.Select(x => x.IsPizza ? x.UnitPriceCents : x.UnitPriceCents * (x.Quantity ?? 1)).ToList();
                // When Allocate returns null, every share is zero and each part keeps its full
                // weight as its total.
                var shares = Discounts.Allocate(line.TotalDiscountCents, weights) ?? new long[weights.Count];
                for (var i = 0; i < combo.Lines.Count; i++)
                {
                    var part = combo.Lines[i];
                    var menu = line.Pizza?.Menu;
                    // O menuKey vem do menu da linha.
                    var pizza = part.Pizza is { } ppart
                        // A nota vem da pizza do mesmo slot do combo.
                        ? FromQuote(ppart, combo, part.Slot, SlotNote(line.Pizza?.Combo, part.Slot), menu) with { ListPriceCents = part.ListPriceCents }
                        // Bebida e produto direto entram como produto do combo.
                        : new SalePizza("product", null, null, null, null, null, null, null, null, null, ComboId: combo.ComboId, ComboName: combo.Name, Quantity: 1, ComboSlot: part.Slot, Line: menu is { IsMarked: true } ? menu.Key : null);
                    // The item's total is the part's weight minus its share, and a pizza part
                    // always counts as one unit.
                    items.Add(WithComposition(new SaleItem(items.Count + 1, part.Pizza?.ProductId ?? part.ProductId,
                        part.Pizza?.Description ?? part.Description ?? "", part.IsPizza ? 1 : part.Quantity ?? 1,
                        part.UnitPriceCents, shares[i], weights[i] - shares[i], 0, null, null, 0,
                        null, null, null, null, null), pizza));
                }
                continue;
            }
            // Lines that are not combos keep their own totals, and the promo discount recorded is
            // capped at the line's total discount.
            items.Add(WithComposition(new SaleItem(items.Count + 1, line.ProductId, line.Description,
                line.QuantityMilli / 1_000.0, line.UnitPriceCents, line.TotalDiscountCents, line.TotalCents,
                Math.Min(line.PromoDiscountCents, line.TotalDiscountCents), line.HasPromo ? line.PromotionId : null,
                null, 0, null, null, null, null, null),
                ToSalePizza(line)));
        }
        return items;
    }

    /// <summary>
    /// Builds the text pieces for a pizza: its flavors, crust, dough, extras and removals, with
    /// labels taken from the menu named by pizza.Line; any other kind gives an empty list.
    /// </summary>
    public static IReadOnlyList<string> Composition(SalePizza pizza, bool withFlavors = true)
    {
        ArgumentNullException.ThrowIfNull(pizza);
        var parts = new List<string>();
        if (pizza.Kind != "pizza")
        {
            return parts;
        }
        var menu = ComposedLine.OfLine(pizza.Line);
        var flavors = pizza.Flavors ?? [];
        // Extras e exclusões citam a fração do sabor pelo índice, quando há
        // mais de um sabor.
        string Where(int? idx) => idx is { } i && i >= 0 && i < flavors.Count && flavors.Count > 1
            ? $" ({flavors[i].Fraction} {flavors[i].Name})" : "";
        // Flavors are listed only when there are several and withFlavors is set, because a single
        // flavor already appears in the kitchen title.
        if (withFlavors && flavors.Count > 1)
        {
            foreach (var flavor in flavors)
            {
                parts.Add($"{flavor.Fraction} {flavor.Name}");
            }
        }
        if (pizza.Crust is { } crust)
        {
            parts.Add($"{menu.Crust} {crust.Name}");
        }
        if (pizza.Dough is { } dough)
        {
            parts.Add($"{menu.Dough} {dough.Name}");
        }
        foreach (var extra in pizza.Extras ?? [])
        {
            // With two or more flavors and an index in range, an extra reads "+ name (fraction
            // flavor)"; otherwise, including a bad index, there is no suffix.
            parts.Add($"+ {extra.Name}{Where(extra.FractionIndex)}");
        }
        foreach (var removal in pizza.Removals ?? [])
        {
            parts.Add($"Sem {removal.Name}{Where(removal.FractionIndex)}");
        }
        return parts;
    }

    /// <summary>Detalhe da linha para telas: composição + observação do cliente.</summary>
    public static string? ScreenDetail(SalePizza? pizza)
    {
        if (pizza is null)
        {
            return null;
        }
        var parts = new List<string>(Composition(pizza));
        var note = pizza.Note;
        if (note is { Length: > 0 })
        {
            parts.Add($"Obs.: {note}");
        }
        // Pieces are joined with " · ", and a pizza with no pieces and no note gives null rather
        // than an empty string.
        return parts.Count > 0 ? string.Join(" · ", parts) : null;
    }

    /// <summary>
    /// Single pizzas are described from their quote, while a combo is described as its parts joined
    /// with " + "; other lines give null, and a combo whose parts are all empty gives an empty
    /// string.
    /// </summary>
    public static string? ScreenDetail(CartLine line)
    {
        ArgumentNullException.ThrowIfNull(line);
        if (line.Pizza?.Quote is not null)
        {
            return ScreenDetail(ToSalePizza(line));
        }
        if (line.Pizza is not { ComboQuote: { } combo } p)
        {
            return null;
        }

        var parts = new List<string>();
        foreach (var part in combo.Lines)
        {
            if (part.Pizza is { } q)
            {
                var detail = ScreenDetail(FromQuote(q, null, null, SlotNote(p.Combo, part.Slot), p.Menu));
                parts.Add(detail is null ? q.Description : $"{q.Description} ({detail})");
            }
            else
            {
                // Products show a "n× " prefix only when their quantity is set and not 1.
                parts.Add(part.Quantity is 1 or null ? part.Description ?? "" : $"{part.Quantity}× {part.Description}");
            }
        }
        return string.Join(" + ", parts.Where(x => x.Length > 0));
    }

    /// <summary>
    /// Builds kitchen tickets: a single pizza keeps its whole-unit count, while each pizza in a
    /// combo goes out as one unit tagged with the combo name, and drinks and products are left out.
    /// </summary>
    public static List<KitchenPizza> KitchenPizzas(IReadOnlyList<CartLine> lines)
    {
        ArgumentNullException.ThrowIfNull(lines);
        var result = new List<KitchenPizza>();
        foreach (var line in lines)
        {
            switch (line.Pizza)
            {
                case { Quote: { } q }:
                    result.Add(Kitchen((int)(line.QuantityMilli / 1000L), q, line.Pizza?.Pizza?.Note, null, line.Pizza?.Menu));
                    break;
                case { ComboQuote: { } c }:
                    foreach (var q in c.Lines.Where(x => x.Pizza is not null))
                    {
                        result.Add(Kitchen(1, q.Pizza!, SlotNote(line.Pizza!.Combo, q.Slot), c.Name, line.Pizza!.Menu));
                    }
                    break;
            }
        }
        return result;
    }

    private static KitchenPizza Kitchen(int quantity, PizzaQuote q, string? note, string? combo, ComposedLine? menu)
    {
        // The menu builds the title's head from the size name, and a single flavor is added after
        // it, since Composition lists flavors only when there are several.
        var head = (menu ?? ComposedLine.Pizza).Head(q.SizeName);
        var title = q.Flavors.Count == 1 ? $"{head} {q.Flavors[0].Name}" : head;
        // The composition is built with no note, because the note goes to the ticket as a separate
        // field.
        return new KitchenPizza(quantity, title, Composition(FromQuote(q, null, null, null, menu)), note, combo);
    }

    /// <summary>
    /// A null catalog gives an empty set, and ids are compared with ordinal comparison, so case
    /// matters.
    /// </summary>
    public static HashSet<string> SizeProductIds(PizzaCatalog? catalog)
        => catalog is null ? [] : catalog.Sizes.Select(s => s.ProductId).ToHashSet(StringComparer.Ordinal);

    public sealed record RepriceResult(List<CartLine> Lines, bool Changed, string? Problem);
}
