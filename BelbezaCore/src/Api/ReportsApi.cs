using Belbeza.Core;
using Belbeza.Core.Data;

namespace Belbeza.Core.Api;

/// <summary>Aggregated output of GET /reports/orders: totals for a period.</summary>
public sealed record ReportSummary(
    int Orders,
    long RevenueCents,
    long DiscountCents,
    long? AverageTicketCents,
    int Canceled,
    long CanceledCents);

/// <summary>Row of GET /reports/daily (one per day, with orders).</summary>
public sealed record ReportDay(
    string Day,
    int Orders,
    long RevenueCents);

/// <summary>Row of GET /reports/products by product (collapsed service or qualitative one).</summary>
public sealed record ReportProduct(
    string ProductId,
    string Description,
    double Quantity,
    long RevenueCents);

/// <summary>Row of GET /reports/sellers by seller.</summary>
public sealed record ReportSeller(
    string SellerId,
    string SellerName,
    int Orders,
    long RevenueCents);

/// <summary>Row of GET /reports/methods — one settlement per row (journal, not order).
/// Method = the stable id (e.g. "transfer"); the Name is that method's display name
/// as registered at the PAYMENT TIME (never re-resolved: renaming a method must not
/// rewrite yesterday's report). Label is the Name, or the method's default label
/// when no name was recorded (see PaymentMethods.Label).</summary>
public sealed record ReportMethod(
    string Method,
    int Payments,
    long AmountCents,
    string? Name = null)
{
    /// <summary>
    /// Falls back to the catalog label only when no name was stored at payment time; both null and
    /// an empty string count as missing, so a row recorded with a blank name still shows a readable
    /// label. A stored name always wins, even if the method was renamed later, which keeps past
    /// reports stable.
    /// </summary>
    public string Label => string.IsNullOrEmpty(Name) ? PaymentMethods.Label(Method) : Name;
}
