using System.Text.Json;
using System.Text.Json.Serialization;
using Belbeza.Core.Data;
using Belbeza.Core.Kitchen;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Api;


/// <summary>pizza payload of a table_launch line — the same shape the
/// cashier/manager endpoints take, so the caller can forward each line
/// without re-rendering the composition.</summary>
public sealed record TablePizza(
    string Kind,
    string SizeId,
    string SizeName,
    IReadOnlyList<PizzaQuoteFlavor> Flavors,
    PizzaQuoteOption Crust,
    PizzaQuoteOption Dough,
    IReadOnlyList<PizzaQuoteExtra> Extras,
    IReadOnlyList<PizzaQuoteIngredient> Removals,
    string? PriceRule = null,
    long? ListPriceCents = null,
    string? ComboId = null,
    string? ComboName = null,
    string? ComboGroup = null,
    int? ComboSlot = null,
    string? Note = null,
    string? Line = null)
{
    /// <summary>the shared input shape the write verbs validate + price.</summary>
    public SalePizza ToSalePizza() => new(
        Kind, SizeId, SizeName, Flavors, Crust, Dough, Extras, Removals,
        PriceRule, ListPriceCents, ComboId, ComboName, ComboSlot: ComboSlot, Note: Note, Line: Line);
}
