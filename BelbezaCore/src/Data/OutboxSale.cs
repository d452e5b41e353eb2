/*
 * Immutable record carrying a string payload, a total in cents, an item count and a nullable
 * error.
 */
namespace Belbeza.Core.Data;

public sealed record OutboxSale(
    string  RequestId,
    string  Payload,
    long    TotalCents,
    int     ItemsCount,
    string  Summary,
    long    CreatedAt,
    string? Error,
    string? Operator);
