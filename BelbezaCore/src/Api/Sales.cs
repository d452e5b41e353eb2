namespace Belbeza.Core.Api;

// ============================================================================
// VENDAS — LISTAGEM E DETALHE
// ============================================================================
// Consulta: lista com resumo do período, detalhe completo com itens e
// pagamentos.

/// <summary>Resumo de uma listagem de vendas.</summary>
public sealed record SaleListSummary(
    int Count,
    long TotalCents,
    long SubtotalCents = 0,
    long DiscountCents = 0,
    long ServiceCents = 0,
    long CoverCents = 0,
    long? PaidCents = null,
    int CanceledCount = 0,
    IReadOnlyList<SaleSeller>? Sellers = null)
{
    /// <summary>Totais <b>pagos</b> do período (faturado + serviço + couvert).</summary>
    public long Paid => PaidCents ?? TotalCents + ServiceCents + CoverCents;
}

/// <summary>Uma venda com itens e pagamentos.</summary>
public sealed record Sale(
    string Id,
    int Number,
    string Status,
    string? CreatedAt,
    string? CustomerId,
    string? CustomerName,
    long SubtotalCents,
    long DiscountCents,
    long TotalCents,
    int ItemsCount,
    IReadOnlyList<SaleItem> Items,
    IReadOnlyList<SalePayment> Payments,
    string? SellerName,
    string? CanceledAt,
    string? CanceledByName,
    string? CancelReason,
    long CashRefundCents,
    long PromoDiscountCents = 0,
    SaleReceiptCustomer? ReceiptCustomer = null,
    long? ServiceCents = null,
    long? CoverCents = null,
    int? TableNumber = null,
    int? TabNumber = null,
    string? WaiterName = null,
    bool Counter = false,
    bool Provisional = false,
    string? OfflineAt = null)
{
    /// <summary>
    /// A sale counts as canceled only when Status is exactly "canceled"; the comparison is ordinal
    /// and case-sensitive, so "Canceled" or a value with spaces reads as not canceled. CanceledAt,
    /// CanceledByName and CancelReason play no part in this check.
    /// </summary>
    public bool Canceled => Status == "canceled";

    /// <summary>Desconto <b>manual</b> (excluindo cupom de promoção).</summary>
    public long ManualDiscountCents => DiscountCents - PromoDiscountCents;
};
