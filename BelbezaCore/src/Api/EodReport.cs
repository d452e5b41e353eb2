namespace Belbeza.Core.Api;

/// <summary>
/// Cash-side totals for one session, read from the sealed local books (not the cloud,
/// which is masked offline). Everything the drawer reasons about, in the drawer's
/// currency: sales here are the cash take, not the basket total, because a card payment
/// never touches the drawer.
/// </summary>
public sealed record CashTotals(
    int SalesCount,
    /// <summary>
    /// What the drawer actually took — the cash portion of the sales. A card or transfer
    /// payment never touches the drawer, so projecting that float would be wrong; this is
    /// the honest number, <c>null</c> when nothing was paid in cash.
    /// </summary>
    long? CashSalesCents,
    long SuppliesCents, long WithdrawalsCents,
    long RefundsCents, long ReceiptsCents, long PayoutsCents,
    /// <summary>Opening float + cash sales + supplies − withdrawals − refunds + receipts − payouts.
    /// <c>null</c> when the session isn't resolvable.</summary>
    long? ExpectedCents);

/// <summary>One session for the close screen's running total.</summary>
public sealed record CashSessionRow(
    string Id, int Number, string Status,
    string OpenedAt, string OpenedByName, long OpeningCents,
    string? ClosedAt, string? ClosedByName,
    long? CountedCents, long? ExpectedCents, long? DifferenceCents,
    /// <summary>True when the signed-in user opened it.</summary>
    bool Mine,
    /// <summary>This is the store's cash session and the signed-in user's is another one —
    /// <see cref="ConflictSessionId"/> names that one to reopen. Only read on a row for the
    /// caller's own session.</summary>
    bool StoreCash = false,
    string? ConflictSessionId = null,
    /// <summary>What the till rang up on this session (the ticket basket totals, not the
    /// drawer's cash take) — the denominator the cash count is checked against, so a near
    /// balance never reads as an over-count. <c>null</c> outside the local ledger.</summary>
    long? SalesTotalCents = null)
{
    /// <summary>Only an open session can be counted.</summary>
    public bool Open => Status == "open";
}

/// <summary>An envelope slip that left the drawer as small change — positive out
/// (supplies), negative in (withdrawals). Kind is a <c>cash_movements.kind</c>.</summary>
public sealed record CashMovement(
    string Id, string Kind, long AmountCents, string? Note,
    string CreatedAt, string CreatedByName);

/// <summary>
/// What the session received, per payment method — so a card and transfer day is legible
/// as such, rather than showing a near-empty drawer that unaccounted for the takings.
///
/// <para><paramref name="Name"/> carries the payment method's <i>own</i> label where the
/// method is user-editable (a renamed «Transferencia» is «Yape» or «PayPal»); the canonical
/// keys (<c>cash</c>, <c>card</c>, <c>other</c>, <c>supply</c>) keep their built-in labels.
/// <c>null</c> reads as the built-in label, so reports over methods not on this Mac still
/// compose.</para>
/// </summary>
public sealed record CashMethodTotal(
    string Method, int Payments, long AmountCents, string? Name = null)
{
    /// <summary>The method's own (edited) name when it has one, else the built-in label.</summary>
    public string Label => Name ?? PaymentMethods.Label(Method);
}
