/*
 * Declares the JSON bodies for pairing a device and logging an operator in, with each property
 * bound to a fixed key by JsonPropertyName.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed record PairRequest(
    [property: JsonPropertyName("code")] string Code,
    [property: JsonPropertyName("deviceName")] string DeviceName);

public sealed record PairResult(
    [property: JsonPropertyName("ok")] bool Ok,
    [property: JsonPropertyName("token")] string Token);

public sealed record OperatorLoginInput(
    [property: JsonPropertyName("pin")] string Pin,
    [property: JsonPropertyName("barcode")] string Barcode);

/// <summary>
/// Operator is nested as a Belbeza.Core.Sync.PdvOperator, so that type's own attributes shape this
/// part of the JSON.
/// </summary>
public sealed record OperatorLoginResult(
    [property: JsonPropertyName("sessionToken")] string SessionToken,
    [property: JsonPropertyName("operator")] Belbeza.Core.Sync.PdvOperator Operator);
