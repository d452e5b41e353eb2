/*
 * Immutable records carry finance data: one entry row with cent amounts and a computed balance,
 * and one recorded settlement payment.
 */
using System.Text.Json;

namespace Belbeza.Core.Api;

public sealed record FinanceEntryRow(
    string Id,
    string Kind,
    string Status,
    string Origin,
    string Description,
    string PartyName,
    long AmountCents,
    long PaidCents,
    long FeeCents,
    string DueDate,
    string PaidAt,
    bool Overdue)
{
    /// <summary>
    /// Computed on each read, so it follows the other fields; 10000 minus 2500 paid gives 7500, and
    /// overpayment yields a negative balance.
    /// </summary>
    public long BalanceCents => AmountCents - PaidCents;
}

public sealed record FinanceSettlement(
    string Id,
    long AmountCents,
    string Method,
    string PaidOn,
    string Note,
    string CreatedAt,
    string CreatedByName,
    bool InCash);
