/*
 * Immutable request and result shapes for price quotes: one PizzaInput shape describes pizza,
 * acai, sorvete and burger orders alike, and a combo wraps several PizzaInputs by slot.
 */
namespace Belbeza.Core.Api;

public sealed record PizzaInput(
    string SizeId,
    IReadOnlyList<PizzaFlavorInput> Flavors,
    string? CrustId = null,
    string? DoughId = null,
    IReadOnlyList<PizzaIngredientInput>? Extras = null,
    IReadOnlyList<PizzaIngredientInput>? Removals = null,
    string? Note = null);

public sealed record PizzaComboPizzaInput(int Slot, PizzaInput Pizza);

public sealed record PizzaComboInput(string ComboId, IReadOnlyList<PizzaComboPizzaInput> Pizzas);

/// <summary>
/// Both parts default to null, so the record itself does not require either to be set or stop both
/// being set.
/// </summary>
public sealed record PizzaQuoteRequest(PizzaInput? Pizza = null, PizzaComboInput? Combo = null);

public sealed record AcaiQuoteRequest(PizzaInput Acai);

public sealed record SorveteQuoteRequest(PizzaInput Sorvete);

public sealed record BurgerQuoteRequest(PizzaInput Burger);

/// <summary>
/// The price is held as whole cents in a long, and Fraction is kept as text, not as a number.
/// </summary>
public sealed record PizzaQuoteFlavor(string FlavorId, string Name, string Fraction, long PriceCents);
