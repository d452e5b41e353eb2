using System.Collections.Generic;

namespace Belbeza.Core.Api;

/// <summary>
/// Buyer identity printed on a sale receipt.
/// </summary>
public sealed record SaleReceiptCustomer(string Kind,
                                         string Document,
                                         IReadOnlyList<string> AddressLines);

/// <summary>
/// Sale totals for a set of sales. TotalCents is a sum in integer cents, so 3 sales of R$ 12.50
/// each give Count 3 and TotalCents 3750; a long keeps large sums exact where int could overflow.
/// Nothing here stops Count being zero or negative.
/// </summary>
public sealed record SaleSummary(int Count, long TotalCents);

/// <summary>
/// One fetched listing page plus whole-filter aggregates.
/// Next is the query for the following page, null when there is none.
/// </summary>
public sealed record SalePage(IReadOnlyList<SaleRow> Rows,
                              string? Next,
                              SaleListSummary Summary,
                              bool Offline = false);

/// <summary>
/// Request to cancel a sale. RefundCash refunds the sale in cash.
/// </summary>
public sealed record SaleCancelInput(string? Reason, bool RefundCash);

/// <summary>Sale returned after cancellation plus the refund applied.</summary>
public sealed record SaleCancelResult(Sale Sale, long RefundedCents, bool RefundPending);

/// <summary>
/// One NFC-e emission request. RequestId identifies the request;
/// ConsumerDocument is the optional consumer CPF/CNPJ.
/// </summary>
public sealed record NfceEmitInput(string RequestId, string? ConsumerDocument);
