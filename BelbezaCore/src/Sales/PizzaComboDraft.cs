/*
 * Holds the editing state of one pizza combo. The constructor sorts the combo's slots by position
 * and creates one PizzaBuilder for each pizza slot, keyed by that position. Select moves between
 * tabs, and Active exposes the builder of the chosen tab. Once every builder is complete, ToInput
 * assembles the combo input, and Quote passes that input to PizzaPricing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>Rascunho de combo pizzaria: uma sub-pizza por pizza da combo, navegáveis por aba.</summary>
public sealed class PizzaComboDraft
{
    public PizzaComboDraft(PizzaCatalog catalog, PizzaCombo combo, ComposedLine? line = null)
    {
        ArgumentNullException.ThrowIfNull(catalog);
        Combo = combo ?? throw new ArgumentNullException(nameof(combo));
        Catalog = catalog;
        Line = line ?? ComposedLine.Pizza;
        Slots = combo.Slots.OrderBy(s => s.Position).ToList();
        foreach (var slot in Slots.Where(s => s.IsPizza)) {
            // A slot with null FlavorKinds accepts both savory and sweet flavors.
            Builders[slot.Position] = new PizzaBuilder(catalog, slot.SizeId, slot.FlavorKinds ?? new[] { "savory", "sweet" }, Line);
        }
        // Starts on the first pizza slot, or on the first slot of any kind. With no slots it uses
        // position 1, where Active returns null.
        ActiveSlot = Slots.FirstOrDefault(s => s.IsPizza)?.Position ?? (Slots.Count > 0 ? Slots[0].Position : 1);
    }

    public PizzaCatalog Catalog { get; }
    public PizzaCombo Combo { get; }
    public ComposedLine Line { get; }
    public IReadOnlyList<PizzaComboSlot> Slots { get; }
    public Dictionary<int, PizzaBuilder> Builders { get; } = new();
    public int ActiveSlot { get; private set; }

    public PizzaBuilder? Active => Builders.GetValueOrDefault(ActiveSlot);

    public void Select(int position)
    {
        // Positions that are not in the combo are ignored.
        if (Slots.Any(s => s.Position == position)) ActiveSlot = position;
    }

    /// <summary>
    /// Indexing Builders cannot miss, because the constructor created a builder for every pizza
    /// slot. Returns null when all pizzas are complete.
    /// </summary>
    public int? NextIncomplete() => Slots.Where(s => s.IsPizza && !Builders[s.Position].Complete).Select(s => (int?)s.Position).FirstOrDefault();

    /// <summary>Todas as pizzas da combo montadas.</summary>
    public bool Complete => Builders.Values.All(b => b.Complete);

    /// <summary>
    /// <paramref name="withNotes"/>: anota cada sub-pizza.
    /// </summary>
    public PizzaComboInput? ToInput(bool withNotes = false)
    {
        // All() is true on an empty set, so a combo with no pizza slots yields an input with an
        // empty list.
        if (!Complete) return null;
        var pizzas = Slots.Where(s => s.IsPizza).Select(s => {
            var b = Builders[s.Position];
            var pizza = b.ToInput();
            return new PizzaComboPizzaInput(s.Position, withNotes ? pizza with { Note = PizzaCart.CleanNote(b.Note) } : pizza);
        }).ToList();
        return new PizzaComboInput(Combo.Id, pizzas);
    }

    public PizzaResult<PizzaComboQuote>? Quote()
    {
        var input = ToInput();
        return input is null ? null : PizzaPricing.QuoteCombo(Catalog, input, Line);
    }

    /// <summary>Rótulo da aba de um slot: "{Pizza} 1" e, depois de escolher o tamanho, "Pizza 1 · Grande".</summary>
    public string TabLabel(PizzaComboSlot slot)
    {
        ArgumentNullException.ThrowIfNull(slot);
        if (!slot.IsPizza) return string.IsNullOrEmpty(slot.Description) ? "Produto" : slot.Description;
        // Numbering counts only pizza slots: in [drink, pizza, pizza], the last slot gets 2.
        var index = Slots.Where(s => s.IsPizza).ToList().IndexOf(slot) + 1;
        var size = Catalog.Sizes.FirstOrDefault(s => s.Id == slot.SizeId)?.Name;
        return size is null ? $"{Line.ItemTitle} {index}" : $"{Line.ItemTitle} {index} · {size}";
    }
}
