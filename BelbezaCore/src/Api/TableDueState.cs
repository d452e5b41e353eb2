/*
 * Defines two immutable records, a table's sale reference and its due amounts, with money held as
 * whole cents in long fields.
 */
namespace Belbeza.Core.Api;

public sealed record TableSaleRef(
    string Id,
    int Number,
    string Status,
    long TotalCents,
    long ServiceCents,
    long CoverCents,
    string CreatedAt,
    string SellerName);

/// <summary>
/// DiscountCents defaults to zero, so callers that leave it out build a due with no discount.
/// </summary>
public sealed record TableDue(
    long ItemsCents,
    long ServiceCents,
    long CoverCents,
    long DepositsCents,
    long DueCents,
    double OpenQty,
    int CoverLeft,
    long DiscountCents = 0);
