/*
 * Turns a pay request's JSON body into a PayInput record, or throws Input.Invalid naming the field
 * that failed, which is the reason the client sees. Parse reads the top-level fields, item lines
 * and payments in turn, then calls inp.Strict, and only after that checks rules that span fields
 * and depend on the mode. ParsePayment checks one payment object and returns null on any fault,
 * and Parse turns that null into a "payments" error. The records after PayInput hold sale lines,
 * deposit uses and the PayQuote built from them.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Belbeza.Core.Hub;
public sealed partial class HubTablesEngine : IDisposable
{
    internal sealed record PayInput(
        string RequestId, string Mode, string DepositId, string OrderId,
        string SaleId, IReadOnlyList<(string Key, decimal Quantity)> Items,
        int? CoverPeople, long? DiscountCents, string CustomerId,
        IReadOnlyList<PayPayment> Payments)
    {
        /// <summary>
        /// Upper limit on the payments array; a longer array is rejected as a whole with "payments"
        /// before any element is parsed.
        /// </summary>
        public const int MaxPayments = 20;
        /// <summary>
        /// Largest cents value that Cents accepts; anything above it makes Cents return null.
        /// </summary>
        const long PriceMax = 99999999999L;

        /// <summary>Body validation; the thrown code is the client-facing
        /// reason for bad input.</summary>
        public static PayInput Parse(ReadOnlyMemory<byte> body)
        {
            var inp = Input.Parse(body);
            var r = inp.Root;
            var requestId = inp.Uuid("requestId");
            // Mode must be a JSON string equal to "all", "items" or the DiscountAmount constant; a
            // number or null fails here too.
            if (inp.Element("mode") is not { ValueKind: JsonValueKind.String } mode
                || mode.GetString() is not ("all" or "items" or DiscountAmount))
                throw Input.Invalid("mode");
            var modeValue = mode.GetString();
            var depositId = inp.Uuid("depositId", optional: true, nullable: true);
            var orderId = inp.Uuid("orderId", optional: true, nullable: true);
            var saleId = inp.Uuid("saleId", optional: true, nullable: true);
            List<(string, decimal)> items = null;
            if (inp.Has("items"))
            {
                // An items value that is not an array or holds more than 200 elements is rejected
                // before any element is read.
                if (!r.TryGetProperty("items", out var arr)
                    || arr.ValueKind != JsonValueKind.Array
                    || arr.GetArrayLength() > 200)
                    throw Input.Invalid("items");
                items = [];
                foreach (var el in arr.EnumerateArray())
                {
                    if (el.ValueKind != JsonValueKind.Object) throw Input.Invalid("items");
                    string key = null;
                    decimal? qty = null;
                    // Each item object may hold only key and quantity. A key that is not a string
                    // or is over 200 characters falls through to the final else and throws. If a
                    // name repeats, the later value wins.
                    foreach (var p in el.EnumerateObject())
                    {
                        if (p.Name == "key"
                            && p.Value.ValueKind == JsonValueKind.String
                            && p.Value.GetString().Length <= 200) key = p.Value.GetString();
                        else if (p.Name == "quantity")
                        {
                            qty = Input.ParseQuantity(p.Value)
                                  ?? throw Input.Invalid("items");
                        }
                        else throw Input.Invalid("items");
                    }
                    // Both fields are required, so an empty object {} fails here.
                    if (key == null || qty == null) throw Input.Invalid("items");
                    items.Add((key, qty.Value));
                }
            }
            // Optional cover count, limited to the range 0 to MaxPeople.
            var coverPeople = inp.Int("coverPeople", 0, MaxPeople, optional: true);
            long? discountCents = null;
            if (inp.Has("discountCents"))
            {
                // Discount must be a whole number of cents from 0 to PriceMax; 0 is allowed.
                var d = Cents(r.GetProperty("discountCents"), min: 0);
                if (d == null) throw Input.Invalid("discountCents");
                discountCents = d.Value;
            }
            var customerId = inp.Uuid("customerId", optional: true, nullable: true);
            if (inp.Element("payments") is not { ValueKind: JsonValueKind.Array } pays
                || pays.GetArrayLength() > MaxPayments)
                throw Input.Invalid("payments");
            var payments = new List<PayPayment>();
            // One bad payment rejects the whole request. An empty array passes this loop.
            foreach (var pe in pays.EnumerateArray())
                payments.Add(ParsePayment(pe) ?? throw Input.Invalid("payments"));
            inp.Strict();
            // Only items mode needs at least one item; the other modes still accept items if they
            // are sent.
            if (modeValue == "items" && (items == null || items.Count == 0))
                throw Input.Invalid("items");
            // Discount-amount mode needs exactly one payment, and it must not be "credit" and must
            // give amountCents.
            if (modeValue == DiscountAmount
                && !(payments.Count == 1 && payments[0].Method != "credit"
                    && payments[0].AmountCents != null))
                throw Input.Invalid("payments");
            return new PayInput(requestId, modeValue, depositId, orderId, saleId,
                items, coverPeople, discountCents, customerId, payments);
        }

        /// <summary>
        /// Accepts only a JSON number that is whole and lies in [min, PriceMax]. For example, 1500
        /// gives 1500 and 12.0 gives 12, because Truncate leaves it unchanged, while 12.5, "1500"
        /// and -1 give null.
        /// </summary>
        static long? Cents(JsonElement v, long min)
            => v.ValueKind != JsonValueKind.Number || !v.TryGetDecimal(out var x)
               || x != decimal.Truncate(x) || x < min || x > PriceMax
                ? null : (long)x;

        /// <summary>
        /// Reports faults as null rather than throwing, so the caller chooses the error code.
        /// </summary>
        internal static PayPayment ParsePayment(JsonElement p)
        {
            if (p.ValueKind != JsonValueKind.Object
                || !p.TryGetProperty("method", out var m)
                || m.ValueKind != JsonValueKind.String) return null;
            var method = m.GetString();
            // Any method outside the six listed values, one of them the CashModule constant, makes
            // the payment invalid.
            if (method is not (CashModule or "pix" or "debit" or "credit_card" or "credit" or "other"))
                return null;
            long? amount = null, received = null;
            string dueDate = null, pmId = null;
            var hasReceived = false;
            var hasDue = false;
            var hasPm = false;
            // Any property name not handled below returns null. Method was already checked above,
            // so its case only skips it.
            foreach (var kv in p.EnumerateObject())
            {
                switch (kv.Name)
                {
                    case "method": break;
                    case "amountCents":
                        // amountCents may be left out, but when present it must be at least 1
                        // cent.
                        amount = Cents(kv.Value, 1);
                        if (amount == null) return null;
                        break;
                    case "receivedCents":
                        // receivedCents is allowed only for the cash method, and 0 is accepted.
                        if (method != CashModule) return null;
                        received = Cents(kv.Value, 0);
                        if (received == null) return null;
                        hasReceived = true;
                        break;
                    case "dueDate":
                        // dueDate is allowed only for credit and must be an exact yyyy-MM-dd
                        // string for a real calendar day, so impossible days fail TryParseExact.
                        if (method != "credit") return null;
                        if (kv.Value.ValueKind != JsonValueKind.String
                            || !DateOnly.TryParseExact(kv.Value.GetString(), "yyyy-MM-dd",
                                CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                            return null;
                        dueDate = kv.Value.GetString();
                        hasDue = true;
                        break;
                    case "paymentMethodId":
                        // An explicit null clears the id for every method except "other". Any
                        // other value must parse as a UUID.
                        if (kv.Value.ValueKind == JsonValueKind.Null && method != "other") pmId = null;
                        else if ((pmId = Input.ParseUuid(kv.Value)) == null) return null;
                        hasPm = true;
                        break;
                    default: return null;
                }
            }
            // Checks the fields each method needs: cash needs receivedCents, credit needs dueDate,
            // and other needs a non-null paymentMethodId.
            if (method == CashModule && !hasReceived) return null;
            if (method == "credit" && !hasDue) return null;
            if (method == "other" && (!hasPm || pmId == null)) return null;
            return new PayPayment(method, amount, received, pmId, dueDate);
        }
    }

    /// <summary>One sale line: the item, its quantity and its gross,
    /// promotion and discount amounts.</summary>
    internal sealed record SaleLine(int Line, ItemRow Item, decimal Quantity,
        long Gross, long Promo, long Discount)
    {
        /// <summary>Line total owed = gross minus discount.</summary>
        public long Total => Gross - Discount;
        public long ItemDiscount { get; init; }
    }
    internal sealed record DepositUse(DepositRow Deposit, long Amount);

    internal sealed partial record PayQuote(
        List<(ItemRow Item, decimal Qty)> Allocations, List<SaleLine> Lines, long Total,
        long ServiceCents, int CoverPeople, long CoverCents,
        List<DepositUse> Deposits, long Rest, JsonObject Preview,
        bool PaysEverything = false, IReadOnlyDictionary<string, long> ItemShares = null);
}
