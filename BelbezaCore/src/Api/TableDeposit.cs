/*
 * Immutable deposit record for a table; AmountCents and LeftCents hold whole cents.
 */
namespace Belbeza.Core.Api;

public sealed record TableDeposit(
    string Id,
    string Method,
    string MethodName,
    long AmountCents,
    long LeftCents,
    string? CreatedAt,
    string? CreatedByName);
