/*
 * Immutable product record with its price in integer cents, possibly null; the last five fields
 * take defaults when omitted.
 */
namespace Belbeza.Core.Data;

public sealed record LocalProduct(
    string  Id,
    string  Code,
    string? Gtin,
    string  Description,
    long?   PriceCents,
    bool    Active,
    string? PhotoId     = null,
    string? CategoryId  = null,
    bool    SoldByWeight = false,
    int     TareGrams    = 0,
    bool    Groupable    = true);
