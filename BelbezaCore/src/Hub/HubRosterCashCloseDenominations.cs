/*
 * Describes a cash count by denomination, once for closing and once for opening, as JSON with
 * fixed property names. Each line pairs a value with a quantity. CountedTotal sits beside the
 * lines and is not computed from them here. The two shapes are alike but are kept as separate
 * types.
 */
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

public sealed record HubRosterCashCloseDenominations(
    [property: JsonPropertyName("Denominations")] IReadOnlyList<HubRosterCashCloseDenomination>? Denominations,
    [property: JsonPropertyName("CountedTotal")] int CountedTotal);

public sealed record HubRosterCashCloseDenomination(
    [property: JsonPropertyName("Value")] int Value,
    [property: JsonPropertyName("Quantity")] int Quantity);

public sealed record HubRosterCashOpeningDenominations(
    [property: JsonPropertyName("Denominations")] IReadOnlyList<HubRosterCashOpeningDenomination>? Denominations,
    [property: JsonPropertyName("CountedTotal")] int CountedTotal);

public sealed record HubRosterCashOpeningDenomination(
    [property: JsonPropertyName("Value")] int Value,
    [property: JsonPropertyName("Quantity")] int Quantity);
