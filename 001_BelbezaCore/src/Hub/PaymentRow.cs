namespace Belbeza.Core.Hub;

// ---------------------------------------------------------------------------
// Cash (payments)
// ---------------------------------------------------------------------------

public sealed record PaymentRow(
    string Id,
    string OrderId,
    int AmountCents,
    string Method,
    long PaidAt);
