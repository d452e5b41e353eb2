/*
 * Immutable record of one event on a table item; Quantity allows fractional amounts.
 */
namespace Belbeza.Core.Api;

public sealed record TableEvent(
    string Kind,
    string ItemId,
    string Description,
    double Quantity,
    string? Reason,
    int? ToTableNumber,
    string? CreatedAt,
    string? CreatedByName);
