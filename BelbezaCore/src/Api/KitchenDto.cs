/*
 * Immutable records that carry kitchen items to be priced and the prices that come back: pizza
 * lines, which can be grouped into a combo list, quote requests per product kind, and pizza quote
 * results. Every property is init-only, so values are fixed once an object initializer or
 * deserializer sets them. Most properties are nullable, so fields left out stay null.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed record PizzaInput
{
    public string? PizzaId { get; init; }
    public string? PriceTableId { get; init; }
    public double? Size { get; init; }
    /// <summary>
    /// HalfA and HalfB are double here but long in PizzaQuoteRequest, so copying them between the
    /// two needs an explicit conversion.
    /// </summary>
    public double? HalfA { get; init; }
    public double? HalfB { get; init; }
    public int? EdgeId { get; init; }
    public int? CrustId { get; init; }
    public int? CombinationId { get; init; }
    public int? PricingType { get; init; }
    public string? Name { get; init; }
    public double? Qty { get; init; }
    public double? Price { get; init; }
    public double? LineTotal { get; init; }
    public string? ProductionLabel { get; init; }
    public string? Obs { get; init; }
}

public sealed record PizzaComboInput
{
    public List<PizzaInput>? Items { get; init; }
}

public sealed record PizzaQuoteRequest
{
    public string? PizzaId { get; init; }
    public string? PriceTableId { get; init; }
    public int? CrustId { get; init; }
    public int? EdgeId { get; init; }
    public int? CombId { get; init; }
    public long? HalfA { get; init; }
    public long? HalfB { get; init; }
}

public sealed record AcaiQuoteRequest
{
    public string PriceTableId { get; init; }
    public string? Name { get; init; }
    public string? PriceType { get; init; }
}

public sealed record SorveteQuoteRequest
{
    public string? Mode { get; init; }
    public string Scoop { get; init; }
    public string? PriceTableId { get; init; }
    public List<string>? Flavors { get; init; }
}

public sealed record BurgerQuoteRequest
{
    public int? BurgerId { get; init; }
    public string? PriceTableId { get; init; }
    public List<int>? AdicionalIds { get; init; }
}

public sealed record PizzaQuote
{
    /// <summary>
    /// Quote amounts are long, while PizzaInput carries Price and LineTotal as double.
    /// </summary>
    public long? Price { get; init; }
    public long? BasePrice { get; init; }
    public long? AdicionaisTotal { get; init; }
    public List<PizzaAdicional>? Adicionais { get; init; }
    public string? Source { get; init; }
}

public sealed record PizzaComboQuote
{
    public List<long>? Prices { get; init; }
    public long? TotalPrice { get; init; }
}
