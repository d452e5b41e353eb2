/*
 * Immutable records for stock reads: pages of per-product stock rows with a summary, and pages of
 * movements, each page with an optional Next string.
 */
using System.Collections.Generic;

namespace Belbeza.Core.Api;

/// <summary>
/// Money fields are whole cents in long, while quantities are double, so stock quantities need not
/// be whole numbers.
/// </summary>
public sealed record StockRow(string ProductId, string? Code, string? Description, string? Gtin, string? ProductStatus,
    double Quantity, double? MinQuantity, long? CostCents, long? PriceCents, long ValueCents, string Status,
    string? LastMovementAt);

public sealed record StockSummary(int Products, long ValueCents, int Low, int Out);

public sealed record StockPage(IReadOnlyList<StockRow> Rows, string? Next, StockSummary Summary);

public sealed record StockMovement(string Id, string? Kind, double Quantity, double BalanceAfter,
    long? UnitCostCents, string? Note, int? OrderNumber, int? PurchaseNumber, string? CreatedAt,
    string? CreatedByName);

public sealed record StockMovementPage(IReadOnlyList<StockMovement> Rows, string? Next);
