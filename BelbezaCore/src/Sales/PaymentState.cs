using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>One payment row in a draft <c>Payments</c> list. <c>Method</c> is the internal
/// id; <c>PaymentMethodId</c> + <c>MethodName</c> carry the catalog record when it maps to a
/// real payment method. Amounts are base-unit cents. <c>Label</c> prefers the catalog name
/// and falls back to the label of the internal id.</summary>
public sealed record PayLine(long Key, string Method, long AmountCents,
    long? ReceivedCents = null, string? PaymentMethodId = null, string? MethodName = null)
{
    /// <summary>
    /// When MethodName is null, the label is derived from the internal Method id via
    /// PaymentMethods.Label. When a catalog name is present, it always wins, so a row mapped to a
    /// real payment method shows that name even if the internal id has its own label. Changing the
    /// fallback order changes what every payment row displays.
    /// </summary>
    public string Label => MethodName ?? PaymentMethods.Label(Method);
}

/// <summary>A whole <c>Payments</c> draft: <c>Lines</c> plus the working add-row
/// (<c>Method</c>/<c>Amount</c>/<c>DueDate</c>) and the optional catalog method of that
/// row.</summary>
public sealed record PaymentState(IReadOnlyList<PayLine> Lines, string Method, string Amount,
    DateOnly DueDate, string? MethodId = null, string? MethodName = null);

/// <summary>Result of a payment-completeness check. <c>Paid</c>/<c>Due</c>/<c>Remaining</c>/
/// <c>DraftValue</c> are amounts in cents; <c>CreditAmount</c> is the credit-note portion of
/// <c>Paid</c>; <c>CanConfirm</c> tells whether the sale may be confirmed and <c>Partial</c>
/// whether anything has been paid. <c>Payload</c> is the exact list of payments derived from
/// the <c>PaymentState</c> lines, to be saved as is. <c>CashAmount</c>, <c>ReceivedCents</c>
/// and <c>Change</c> describe the cash leg and are <c>null</c> when there is none.</summary>
public sealed record PaymentCheck(bool Ok, long Paid, long Due, long Remaining, long DraftValue,
    bool Partial, bool CanConfirm, bool OverDue, long? CashAmount, long? ReceivedCents, long? Change,
    long? CreditAmount, IReadOnlyList<SalePaymentInput> Payload);
