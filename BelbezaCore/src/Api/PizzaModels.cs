/*
 * Declares the bodies for ticket numbering, pizza and observation catalogs, item quotes and combo
 * quotes. Several request records share identical key sets. PizzaComboQuote keeps its preset items
 * as raw JsonElement values instead of typed rows.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

// ---- Comandeira ----

public sealed record ComandeiraConfig(
    [property: JsonPropertyName("multipleTicketsEnabled")] bool MultipleTicketsEnabled,
    [property: JsonPropertyName("lastUsedNumber")] int LastUsedNumber,
    [property: JsonPropertyName("ticketMin")] int TicketMin,
    [property: JsonPropertyName("ticketMax")] int TicketMax);

public sealed record ComandeiraTicketInput(
    [property: JsonPropertyName("clientName")] string ClientName);

public sealed record ComandeiraTicketResult(
    [property: JsonPropertyName("ticketNumber")] int TicketNumber);

/// <summary>
/// CreatedAt and ClosedAt stay strings, so nothing is parsed as a date on read. ClosedAt reads as
/// null when absent.
/// </summary>
public sealed record ComandeiraTicket(
    [property: JsonPropertyName("ticketNumber")] int TicketNumber,
    [property: JsonPropertyName("clientName")] string ClientName,
    [property: JsonPropertyName("createdAt")] string CreatedAt,
    [property: JsonPropertyName("closedAt")] string? ClosedAt,
    [property: JsonPropertyName("status")] string Status,
    [property: JsonPropertyName("itemCount")] int ItemCount,
    [property: JsonPropertyName("totalCents")] long TotalCents);

// ---- Pizza ----

public sealed record PizzaCatalog(
    [property: JsonPropertyName("items")] IReadOnlyList<PizzaCatalogRow> Items);

public sealed record ObservationCatalog(
    [property: JsonPropertyName("items")] IReadOnlyList<ObservationCatalogRow> Items);

/// <summary>
/// Unlike ObservationCatalog, this adds nextCursor and a non-nullable total, which reads as 0 when
/// the key is missing.
/// </summary>
public sealed record ObservationSync(
    [property: JsonPropertyName("items")] IReadOnlyList<ObservationCatalogRow> Items,
    [property: JsonPropertyName("nextCursor")] string? NextCursor,
    [property: JsonPropertyName("total")] int Total);

/// <summary>
/// Every member is nullable, so a PizzaInput with only ProductId set serializes through BelbezaJson
/// as {"productId":"..."}. Its seven keys match PizzaQuoteRequest one for one.
/// </summary>
public sealed record PizzaInput(
    [property: JsonPropertyName("productId")] string? ProductId,
    [property: JsonPropertyName("crustId")] string? CrustId,
    [property: JsonPropertyName("flavorIds")] IReadOnlyList<string>? FlavorIds,
    [property: JsonPropertyName("sizeLabel")] string? SizeLabel,
    [property: JsonPropertyName("edgeIds")] IReadOnlyList<string>? EdgeIds,
    [property: JsonPropertyName("secondEdgeIds")] IReadOnlyList<string>? SecondEdgeIds,
    [property: JsonPropertyName("observationIds")] IReadOnlyList<string>? ObservationIds);

/// <summary>
/// Each entry in Pizzas is a full PizzaInput, so nested pizzas follow the same null-omission rule
/// when written.
/// </summary>
public sealed record PizzaComboInput(
    [property: JsonPropertyName("productId")] string? ProductId,
    [property: JsonPropertyName("pizzas")] IReadOnlyList<PizzaInput> Pizzas,
    [property: JsonPropertyName("comboPriceMode")] string? ComboPriceMode);

public sealed record PizzaQuoteRequest(
    [property: JsonPropertyName("productId")] string? ProductId,
    [property: JsonPropertyName("crustId")] string? CrustId,
    [property: JsonPropertyName("flavorIds")] IReadOnlyList<string>? FlavorIds,
    [property: JsonPropertyName("sizeLabel")] string? SizeLabel,
    [property: JsonPropertyName("edgeIds")] IReadOnlyList<string>? EdgeIds,
    [property: JsonPropertyName("secondEdgeIds")] IReadOnlyList<string>? SecondEdgeIds,
    [property: JsonPropertyName("observationIds")] IReadOnlyList<string>? ObservationIds);

/// <summary>
/// AcaiQuoteRequest, SorveteQuoteRequest and BurgerQuoteRequest share the same three keys, so the
/// same JSON text deserializes into any of them. Only the C# type the caller picks differs.
/// </summary>
public sealed record AcaiQuoteRequest(
    [property: JsonPropertyName("productId")] string? ProductId,
    [property: JsonPropertyName("optionIds")] IReadOnlyList<string>? OptionIds,
    [property: JsonPropertyName("observationIds")] IReadOnlyList<string>? ObservationIds);

public sealed record SorveteQuoteRequest(
    [property: JsonPropertyName("productId")] string? ProductId,
    [property: JsonPropertyName("optionIds")] IReadOnlyList<string>? OptionIds,
    [property: JsonPropertyName("observationIds")] IReadOnlyList<string>? ObservationIds);

public sealed record BurgerQuoteRequest(
    [property: JsonPropertyName("productId")] string? ProductId,
    [property: JsonPropertyName("optionIds")] IReadOnlyList<string>? OptionIds,
    [property: JsonPropertyName("observationIds")] IReadOnlyList<string>? ObservationIds);

/// <summary>
/// Both amounts are longs. A fractional number in the response fails to deserialize, while a
/// numeric string such as "1500" is accepted under the web defaults.
/// </summary>
public sealed record PizzaQuote(
    [property: JsonPropertyName("unitPriceCents")] long UnitPriceCents,
    [property: JsonPropertyName("extrasUnitCents")] long ExtrasUnitCents);

/// <summary>
/// Each PresetItemsFlat element keeps one item's JSON as is, whatever its shape, so consumers must
/// read its properties themselves. JsonElement is registered in BelbezaJson for this purpose.
/// </summary>
public sealed record PizzaComboQuote(
    [property: JsonPropertyName("unitPriceCents")] long UnitPriceCents,
    [property: JsonPropertyName("presetItemsFlat")] IReadOnlyList<JsonElement> PresetItemsFlat);
