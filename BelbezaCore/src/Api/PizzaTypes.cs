using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// A pizza ingredient (sabor), with a price map.
public sealed record PizzaIngredient(string Id, string Name, bool Extra, int Position, bool Active, IReadOnlyDictionary<string, long> Prices);

/// A pizza catalog option: id/name/position/active + name→price map.
public sealed record PizzaOption(string Id, string Name, int Position, bool Active, IReadOnlyDictionary<string, long> Prices);

/// A combo slot as stored with the combo.
public sealed record PizzaComboSlot(
    int Position, string Kind,
    string? SizeId = null,
    IReadOnlyList<string>? FlavorKinds = null,
    string? ProductId = null,
    int Quantity = 1,
    string? Description = null,
    long? PriceCents = null,
    bool ProductActive = true)
{
    /// <summary>
    /// Only the exact, case-sensitive string "pizza" marks a pizza slot; every other Kind value,
    /// including "Pizza" or null, reads as a non-pizza slot.
    /// </summary>
    public bool IsPizza => Kind == "pizza";
}

/// <summary>
/// PriceCents is the combo's own price in cents, held apart from any PriceCents on its slots.
/// </summary>
public sealed record PizzaCombo(string Id, string Name, long PriceCents, int Position, bool Active, IReadOnlyList<PizzaComboSlot> Slots);

/// A fraction of a pizza: a flavor and its sizing fraction.
public sealed record PizzaFlavorInput(string FlavorId, string Fraction);

/// An ingredient on a pizza item: which fraction of the pizza, which ingredient.
public sealed record PizzaIngredientInput(
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] int? FractionIndex,
    string IngredientId);
