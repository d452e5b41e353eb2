/*
 * Defines the hub's cash-session data: an open register session, the parsed body of a close
 * request, per-method payment totals, a session ledger and sets of unreflected ids. OpenCash
 * combines an optional hub baseline with an optional local session row to report the opening
 * amount. CloseInput.Parse reads a JSON body, checks each field in turn, then applies the
 * cross-field rule.
 */
using System.Text.Json;
using Microsoft.Data.Sqlite;

namespace Belbeza.Core.Hub;

public sealed partial class HubTablesEngine : IDisposable
{
    internal sealed record OpenCash(
        string Id,
        int Number,
        string UserId,
        string UserName,
        DateTimeOffset OpenedAt,
        CashSessionRow? Local,
        bool StoreCash = false,
        string? HubDevice = null,
        string? ConflictSessionId = null,
        HubCashBaseline? Baseline = null)
    {
        // `caixa.session_baseline.v1`: the receipt wins over the capture-time
        // snapshot; a session the hub opened before its first report has
        // neither, and the opening stays unknown rather than zero.
        public long? OpeningCents => Baseline?.OpeningCents ?? Local?.OpeningCents;
        /// <summary>
        /// Known is true when either the baseline or the local row is present.
        /// </summary>
        public bool Known => Baseline is not null || Local is not null;
    }

    // `Close` validates and parses the wire body; the `skipCount OR countedCents`
    // cross-field rule is checked last, so method-token errors outrank it.
    // An absent `skipCount` reads as false.
    internal sealed record CloseInput(
        long? CountedCents,
        Dictionary<string, long>? Methods,
        string? Note,
        bool SkipCount)
    {
        public static CloseInput Parse(ReadOnlyMemory<byte> body)
        {
            Input input = Input.Parse(body);
            long? counted = input.Has("countedCents") ? CashCents(input, "countedCents", 0) : null;
            Dictionary<string, long>? methods = null;
            if (input.Element("methods") is { } methodsElement)
            {
                if (methodsElement.ValueKind != JsonValueKind.Object) throw Input.Invalid("methods", "invalid_body");
                methods = new Dictionary<string, long>();
                foreach (JsonProperty property in methodsElement.EnumerateObject())
                {
                    // Only the three listed method names are accepted, each with a whole,
                    // non-negative amount up to 99_999_999_999; for example 12.5 fails the
                    // truncation check and -1 fails the lower bound.
                    if (property.Name is not ("pix" or "debit" or "credit_card") || property.Value.ValueKind != JsonValueKind.Number
                        || !property.Value.TryGetDecimal(out decimal cents) || cents != decimal.Truncate(cents)
                        || cents < 0 || cents > 99_999_999_999m) throw Input.Invalid("methods", "invalid_body");
                    // The bounds check above guarantees the cast to long cannot overflow; a
                    // repeated method name overwrites the earlier value.
                    methods[property.Name] = (long)cents;
                }
            }

            string? note = CashNote(input);
            bool skipCount = input.Bool("skipCount", true) ?? false;
            // Strict runs before the cross-field check, so its errors also outrank it.
            input.Strict();
            // A body with neither countedCents nor a true skipCount fails here.
            if (!skipCount && counted is null) throw Input.Invalid("countedCents", "invalid_body");
            return new CloseInput(counted, methods, note, skipCount);
        }
    }

    internal sealed record CashMethodSum(string Method, string Name, int Payments, long AmountCents);

    internal sealed record CashLedger(
        int SalesCount,
        long CashSalesCents,
        long SuppliesCents,
        long WithdrawalsCents,
        long? ExpectedCents,
        IReadOnlyList<CashMethodSum> ByMethod,
        long RefundsCents = 0,
        long ReceiptsCents = 0,
        long PayoutsCents = 0,
        IReadOnlyList<HubCashBaselineMovement>? Movements = null);

    /// <summary>
    /// HashSet drops duplicate ids and allows quick membership checks.
    /// </summary>
    internal sealed record CashUnreflected(
        HashSet<string> Orders,
        HashSet<string> Deposits,
        HashSet<string> Movements,
        HashSet<string> SaleRequests);
}
