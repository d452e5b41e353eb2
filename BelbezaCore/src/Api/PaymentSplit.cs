/*
 * Payment split into a method name and an amount in whole cents.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed record PaymentSplit(
    [property: JsonPropertyName("method")] string Method,
    [property: JsonPropertyName("cents")] long Cents);
