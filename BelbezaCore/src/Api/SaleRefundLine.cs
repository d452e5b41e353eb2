namespace Belbeza.Core.Api;

/// <summary>
/// NuvemDebito and CreditLimit are decimals.
/// </summary>
public sealed record CustomerRow(
    string Id, string CompanyId, string Name, string? Document, string? CreatedAt,
    string? UpdatedAt, decimal CreditLimit, decimal NuvemDebito, long Version);

/// <summary>
/// Qty is an int here, while stock and table quantities are decimals. WarehouseId is required even
/// when IsStocked is false.
/// </summary>
public sealed record SaleRefundLine(
    Guid ProductId, Guid? CategoryId, string? ProductName,
    bool IsStocked, Guid WarehouseId, int Qty, decimal TotalNet);

/// <summary>
/// A refund line pays back a fixed amount to one cash session.
/// </summary>
public sealed record SaleRefundCashLine(Guid CashSessionId, decimal Amount);
