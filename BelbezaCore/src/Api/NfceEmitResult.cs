/*
 * Emission response whose JsonPropertyName attributes pin the snake_case keys regardless of any
 * naming policy.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed record NfceEmitResult(
    [property: JsonPropertyName("danfe_url")] string? DanfeUrl,
    [property: JsonPropertyName("invoice_id")] string? InvoiceId,
    [property: JsonPropertyName("status")] string? Status);
