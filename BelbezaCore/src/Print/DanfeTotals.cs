/*
 * Immutable value holding an item count and four text amounts.
 */
namespace Belbeza.Core.Print;

/// <summary>
/// Surcharge, Discount and ToPay may be null; Products is declared non-nullable.
/// </summary>
public sealed record DanfeTotals(int ItemsCount, string Products, string? Surcharge,
        string? Discount, string? ToPay);
