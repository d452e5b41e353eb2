namespace Belbeza.Core.Hub;

/// <summary>
/// Linhas de resposta SSR — contrato wire igual ao TS `rows.ts`.
/// Chaves snake_case.
/// </summary>
public sealed record DepositRow
{
    public required string Id { get; init; }
    public required string AccountId { get; init; }
    public string Method { get; init; }
    /// <summary>
    /// Property names become snake_case keys, so AmountCents is sent as "amount_cents". Renaming a
    /// property changes the wire key.
    /// </summary>
    public long AmountCents { get; init; }
    /// <summary>
    /// Null is written as an explicit "received_cents": null rather than omitted, because the
    /// context uses JsonIgnoreCondition.Never.
    /// </summary>
    public long? ReceivedCents { get; init; }
    public long ChangeCents { get; init; }
    public string? PaymentMethodId { get; init; }
    public string? MethodName { get; init; }
    public string? CashSessionId { get; init; }
    public required string RequestId { get; init; }
    /// <summary>
    /// This is serialized as an ISO 8601 string with its offset, so the offset the value carries
    /// reaches the client unchanged.
    /// </summary>
    public DateTimeOffset CreatedAt { get; init; }
    public required string CreatedBy { get; init; }
    public string CreatedByName { get; init; }

    /// <summary>
    /// Campos não fechados do JSON (settlement extra): preservados verbatim
    /// (como o TS — spread + defaults).
    /// </summary>
    [System.Text.Json.Serialization.JsonExtensionData]
    public Dictionary<string, System.Text.Json.JsonElement>? Extra { get; set; }
}
