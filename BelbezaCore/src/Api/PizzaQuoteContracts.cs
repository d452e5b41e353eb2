/*
 * Immutable records carry a priced pizza quote through JSON serialization: a size, flavors, crust,
 * dough, added extras and removed ingredients, with each price held as a whole number of cents.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// JsonIgnore with Condition Never keeps FractionIndex in the JSON as null even when serializer
/// options omit null values.
/// </summary>
public sealed record PizzaQuoteIngredient(
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    int? FractionIndex,
    string IngredientId,
    string Name);
public sealed record PizzaQuoteExtra(
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    int? FractionIndex,
    string IngredientId,
    string Name,
    long PriceCents);
public sealed record PizzaQuoteOption(
    string Id,
    string Name,
    long PriceCents);
/// <summary>
/// The money components are separate long cent fields alongside UnitPriceCents; no arithmetic
/// relates them here.
/// </summary>
public sealed record PizzaQuote(
    string SizeId,
    string SizeName,
    string ProductId,
    string Description,
    string PriceRule,
    IReadOnlyList<PizzaQuoteFlavor> Flavors,
    PizzaQuoteOption Crust,
    PizzaQuoteOption Dough,
    IReadOnlyList<PizzaQuoteExtra> Extras,
    IReadOnlyList<PizzaQuoteIngredient> Removals,
    long FlavorsCents,
    long CrustCents,
    long DoughCents,
    long ExtrasCents,
    long UnitPriceCents);
