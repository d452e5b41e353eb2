using System.Globalization;
using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>
/// Payment-split rules shared by the caixa UI (<c>CaixaFragment</c>) and the store theme's
/// cart side panel — one place for what money can count, what the suggestions are and when
/// the sale may be confirmed, so both front ends finalize the same way.
/// </summary>
public static class Payments
{
    /// <summary>Message of the zero-total gate (see <see cref="ZeroTotalBlocked"/>).</summary>
    public const string ZeroTotalBlockedMessage =
        "Esta loja não vende com o valor igual a R$ 0,00. Confira os preços ou o desconto (Ajustes › Vendas).";

    /// <summary>Store timezone (Brasília).</summary>
    public static readonly TimeZoneInfo SaoPaulo = TimeZoneInfo.FindSystemTimeZoneById("E. South America Standard Time");

    /// <summary>Today's date in São Paulo (the store's day — due dates roll over at local midnight).</summary>
    public static DateOnly TodaySp()
        => DateOnly.FromDateTime(TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow, SaoPaulo).DateTime);

    /// <summary>
    /// A R$ 0,00 total (e.g. everything on promotion) needs the configurable override — by
    /// default it would be an accidental sale, so we block it, guiding back to the price.
    /// </summary>
    public static bool ZeroTotalBlocked(long total, bool allowZeroTotal) => total == 0 && !allowZeroTotal;

    /// <summary>The open dialog's initial state: no lines, cash selected, the given due date in case "Fiado" is picked.</summary>
    public static PaymentState Initial(DateOnly dueDate)
        => new(Array.Empty<PayLine>(), Method: "cash", Amount: "", DueDate: dueDate);

    /// <summary>
    /// Whether the method already has its line — cash and credit take one line each.
    /// </summary>
    public static bool UsedOnce(PaymentState s, string method)
    {
        ArgumentNullException.ThrowIfNull(s);
        return method is "cash" or "credit" && s.Lines.Any(l => l.Method == method);
    }

    /// <summary>
    /// The line the state is editing, not yet committed: the typed amount, or the whole
    /// remaining when nothing valid is typed. Null when nothing remains or the amount isn't
    /// positive, and for a non-cash amount over the remaining — cash keeps what was received
    /// and counts only up to the remaining.
    /// </summary>
    private static PayLine? Draft(PaymentState s, long due)
    {
        // An empty or unparseable amount falls back to the whole remaining, so opening the dialog
        // and confirming pays everything with the selected method.
        long value = Money.MaskToCents(s.Amount) ?? due;
        if (due <= 0 || value <= 0) return null;
        // Non-cash can't overpay, since there is no change to give. Cash can, and the amount
        // counted is capped at the remaining while the full value stays as received.
        if (s.Method != "cash" && value > due) return null;
        return new PayLine(
            Key: 0,
            Method: s.Method,
            AmountCents: Math.Min(value, due),                       // the excess is change
            ReceivedCents: s.Method == "cash" ? value : null,
            PaymentMethodId: s.MethodId,
            MethodName: s.MethodName);
    }

    /// <summary>
    /// Evaluates the split: the typed draft line counts as if confirmed; the sale may go through
    /// when the lines cover the total exactly, cash and credit appear at most once each and a
    /// credit line has a customer with enough limit and a due date from today on.
    /// </summary>
    /// <param name="maxPayments">Server cap (LocalApiConfig.MaxPaymentLines) — none of the tiles is added past it, Draft included.</param>
    public static PaymentCheck Check(PaymentState s, long total, bool hasCustomer, CustomerCredit? credit, DateOnly today, int maxPayments = 5)
    {
        ArgumentNullException.ThrowIfNull(s);
        long paid = s.Lines.Sum(l => l.AmountCents);
        long rest = total - paid;

        // Typed is reported even when it isn't drafted. With nothing valid typed it shows the
        // remaining, floored at zero when lines already overpay.
        long typed = Money.MaskToCents(s.Amount) ?? Math.Max(rest, 0);
        // A non-cash amount over the remaining is flagged instead of drafted.
        bool surplus   = s.Method != "cash" && typed > rest && rest > 0;
        // Once cash or credit has its line, a second one is never drafted, so typing under that
        // method adds nothing to lines.
        PayLine? draft = UsedOnce(s, s.Method) ? null : Draft(s, rest);

        var lines = draft is null ? s.Lines : [.. s.Lines, draft];
        // Missing can go negative only through committed lines, because a draft is capped at the
        // remaining.
        long missing = total - lines.Sum(l => l.AmountCents);

        var cash = lines.FirstOrDefault(l => l.Method == "cash");
        var fiado = lines.FirstOrDefault(l => l.Method == "credit");
        // "Fiado" needs an identified customer whose available limit covers the line
        // and a due date from today on.
        bool fiadoOk = fiado is null || (hasCustomer && credit is not null
                                         && credit.AvailableCents >= fiado.AmountCents
                                         && s.DueDate >= today);

        // Env repeats the once-only rule for cash and credit on the combined lines, including any
        // already committed.
        bool Env(string method) => lines.Count(l => l.Method == method) <= 1;

        // R$ 0,00: nothing to cover — the sale goes through as it is.
        bool ok = total == 0 || (missing == 0 && lines.Count > 0 && lines.Count <= maxPayments
                                 && Env("cash") && Env("credit") && fiadoOk);

        // Payload lines: cash carries what was received, credit its due date.
        var send = lines.Select(l => l.Method switch
        {
            "cash"   => new SalePaymentInput("cash", l.AmountCents, l.ReceivedCents ?? l.AmountCents,
                                             PaymentMethodId: l.PaymentMethodId),
            "credit" => new SalePaymentInput("credit", l.AmountCents, DueDate: s.DueDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                                             PaymentMethodId: l.PaymentMethodId),
            _        => new SalePaymentInput(l.Method, l.AmountCents, PaymentMethodId: l.PaymentMethodId),
        }).ToList();

        // A draft can be added as cash while something is still missing, and as a tile while
        // there's room under the line cap — the last slot only for a line that closes the sale.
        bool addCash = draft is not null && missing > 0;
        // The last slot under the cap is kept for a line that closes the sale. With cap 5 and four
        // lines committed, a tile is offered only when nothing would be missing after the draft.
        bool addTile = draft is not null && s.Lines.Count < maxPayments && (missing <= 0 || s.Lines.Count + 1 < maxPayments);
        // Cash line: what was received (its amount when none was given) and the change from it;
        // with no cash line, neither.
        long? change  = cash is null ? null : cash.ReceivedCents ?? cash.AmountCents;
        // Despite the names, change holds the amount received and tendered holds received minus
        // the cash line's amount, which is the change due. E.g. 5000 received on a 3270 cash line
        // gives change 5000 and tendered 1730.
        long? tendered = change is null ? null : change - cash!.AmountCents;

        return new PaymentCheck(ok, paid, rest, missing, typed, addCash, addTile, surplus, cash?.AmountCents, change, tendered,
                                fiado?.AmountCents, send);
    }

    /// <summary>
    /// Adds the draft line under the given key and moves on to the next method — the first one
    /// still free other than the current, else the first free, else the current — with the
    /// amount cleared. Unchanged when there's no draft or the method already has its line.
    /// </summary>
    public static PaymentState Confirm(PaymentState s, long total, IReadOnlyList<string> methods, long key)
    {
        ArgumentNullException.ThrowIfNull(s);
        ArgumentNullException.ThrowIfNull(methods);
        // The remaining is recomputed from total here rather than taken from Check, so both
        // functions must be given the same total.
        var draft = Draft(s, total - s.Lines.Sum(l => l.AmountCents));
        if (draft is null || UsedOnce(s, s.Method)) return s;

        var after = s with { Lines = [.. s.Lines, draft with { Key = key }] };
        // This prefers a different free method so the cashier moves forward. With every method
        // taken, it keeps the current one.
        string next = methods.FirstOrDefault(m => !UsedOnce(after, m) && m != s.Method)
                      ?? methods.FirstOrDefault(m => !UsedOnce(after, m))
                      ?? s.Method;
        return after with { Method = next, Amount = "", MethodId = null, MethodName = null };
    }

    /// <summary>Removes the line with the given key.</summary>
    public static PaymentState Remove(PaymentState s, long key)
    {
        ArgumentNullException.ThrowIfNull(s);
        // Keys are expected to be unique; every line sharing the key is removed.
        return s with { Lines = s.Lines.Where(l => l.Key != key).ToList() };
    }

    /// <summary>
    /// Quick-add suggestion chips for cash (the value received in notes/coins): the exact amount
    /// first, then the first multiples of R$ 5, R$ 10, R$ 20, R$ 50 and R$ 100 that cover it —
    /// repeats dropped, at most five chips.
    /// </summary>
    public static IReadOnlyList<long> QuickCash(long due)
    {
        if (due <= 0) return [];
        // Ceiling to the step: due 3270 with step 500 gives (3270+499)/500*500 = 3500.
        long Up(long step) => (due + step - 1) / step * step;   // multiple of the step covering the value
        // For due 3270 the chips are 3270, 3500, 4000, 5000 and 10000, which is five. If due is
        // already a multiple, Distinct collapses the repeats.
        return new[] { due, Up(500), Up(1000), Up(2000), Up(5000), Up(10_000) }
               .Distinct()
               .Where(v => v >= due)
               .Take(5)
               .ToList();
    }
}
