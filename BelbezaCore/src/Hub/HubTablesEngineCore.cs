/*
 * Validates JSON sale-line items into a normalized tuple of integer cents, and parses a
 * sales-listing query string into a typed filter-and-sort record. ParseItem handles three groups
 * of kinds: "product", any kind ending in "Combo", and four fixed names. Each group uses Cents to
 * check money fields. Malformed items yield null, but a product whose discount exceeds its gross
 * throws a 400 error. SalesQuery.Parse walks the query pairs and rejects unknown keys or bad
 * values through Bad, which builds an invalid_query error naming the offending field.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Hub;

public sealed partial class HubTablesEngine : IDisposable
{
    internal sealed partial record SaleBody
    {
        /// <summary>
        /// Accepts only JSON numbers that are whole, non-negative and at most 99,999,999,999, so
        /// 150 and 150.0 give 150, while 150.5, -1 and the string "150" give null; TryGetDecimal
        /// also fails for numbers outside decimal range.
        /// </summary>
        static long? Cents(JsonElement value)
        {
            if (value.ValueKind != JsonValueKind.Number
                || !value.TryGetDecimal(out var cents)
                || cents != decimal.Truncate(cents)
                || cents < 0
                || cents > 99_999_999_999m
            )
            {
                return null;
            }
            return (long)cents;
        }
        /// <summary>
        /// A null result means the item is malformed, so the caller can reject it without an
        /// exception; the product discount check is the one case that throws instead.
        /// </summary>
        static (string? ProductId, string Kind, decimal Quantity, long UnitCents, long DiscountCents, long NetCents, string? Note)? ParseItem(JsonElement value)
        {
            if (value.ValueKind != JsonValueKind.Object)
            {
                return null;
            }
            // A missing kind defaults to "product", but a kind that is present and not a string
            // yields null rather than falling back.
            var kind = value.TryGetProperty("kind", out var kindElement)
                ? kindElement.ValueKind == JsonValueKind.String ? kindElement.GetString() : null
                : "product";
            if (kind is null)
            {
                return null;
            }
            // discountCents is required for every kind, so an item without it is rejected even
            // when no discount applies.
            var discount = value.TryGetProperty("discountCents", out var discountElement) ? Cents(discountElement) : null;
            if (discount is null)
            {
                return null;
            }
            if (kind == "product")
            {
                string? productId = value.TryGetProperty("productId", out var productIdElement) ? Input.ParseUuid(productIdElement) : null;
                decimal? quantity = value.TryGetProperty("quantity", out var quantityElement) ? Input.ParseQuantity(quantityElement) : null;
                long? unitCents = value.TryGetProperty("unitPriceCents", out var unitElement) ? Cents(unitElement) : null;
                if (productId is null || quantity is null || unitCents is null)
                {
                    return null;
                }
                string? note = null;
                if (value.TryGetProperty("note", out var noteElement))
                {
                    note = Input.ParseNote(noteElement, out var okNote);
                    if (!okNote)
                    {
                        return null;
                    }
                }
                // Converts the quantity to thousandths with decimal.Round, whose default is
                // round-half-to-even, so 2.25 becomes 2250 and 0.0005 becomes 0.
                var milli = (long)decimal.Round(quantity.Value * 1000m);
                var gross = Money.LineGrossCents(milli, unitCents.Value);
                // Only this branch reports an excessive discount as a distinct discount_too_high
                // error; the other kinds return null for the same condition.
                if (discount > gross)
                {
                    throw new HubTablesException(400, "discount_too_high", null);
                }
                return (productId, kind, quantity.Value, unitCents.Value, discount.Value, gross - discount.Value, note);
            }
            // The suffix match is ordinal and case-sensitive, and any such kind is priced as a
            // single unit at totalCents, with no product id or note.
            if (kind.EndsWith("Combo", StringComparison.Ordinal))
            {
                var total = value.TryGetProperty("totalCents", out var totalElement) ? Cents(totalElement) : null;
                if (total is null || discount.Value > total.Value)
                {
                    return null;
                }
                return (null, kind, 1m, total.Value, discount.Value, total.Value - discount.Value, null);
            }
            // Kinds that are neither product nor combo must be one of these four names, otherwise
            // the item is rejected.
            if (kind is not ("pizza" or "acai" or "sorvete" or "burger"))
            {
                return null;
            }
            var unit = value.TryGetProperty("unitPriceCents", out var unitElem) ? Cents(unitElem) : null;
            var quantityValue = value.TryGetProperty("quantity", out var quantityElem) ? Input.ParseInt(quantityElem, 1, 999) : null;
            // Unit price and whole quantity multiply directly, e.g. 1200 × 3 = 3600, less a 600
            // discount leaves 3000. The maximum of 99,999,999,999 × 999 still fits in a long.
            if (unit is null || quantityValue is null || discount.Value > unit.Value * quantityValue.Value)
            {
                return null;
            }
            return (null, kind, quantityValue.Value, unit.Value, discount.Value, unit.Value * quantityValue.Value - discount.Value, null);
        }
    }

    internal sealed record SalesQuery(
        string? Q,
        DateOnly? From,
        DateOnly? To,
        string? Status,
        string? Method,
        string? Seller,
        string? Origin,
        string Sort,
        bool Asc,
        bool Cursor)
    {
        /// <summary>
        /// Whitelist for the sort parameter; a value outside it fails with the field name "sort".
        /// </summary>
        static readonly string[] Sorts =
        [
            "date",
            "number",
            "items",
            "subtotal",
            "discount",
            "service",
            "total"
        ];

        /// <summary>
        /// Defaults are date descending with no filters. Blank values are skipped, so "status="
        /// behaves as if absent. A repeated key overwrites the earlier value. "limit" is accepted
        /// but ignored here, "method" is stored unvalidated, and any non-blank "cursor" value turns
        /// cursor mode on.
        /// </summary>
        public static SalesQuery Parse(string? query)
        {
            string? terms = null;
            string? status = null;
            string? method = null;
            string? seller = null;
            string? origin = null;
            DateOnly? from = null;
            DateOnly? to = null;
            var sort = "date";
            var asc = false;
            var cursor = false;
            foreach (var (name, value) in QueryPairs(query))
            {
                var raw = value.Trim();
                if (raw.Length == 0)
                {
                    continue;
                }
                switch (name)
                {
                    case "limit":
                        break;
                    case "q":
                        // Search terms longer than 100 characters after trimming are rejected
                        // rather than truncated.
                        if (raw.Length > 100)
                        {
                            throw Bad(name);
                        }
                        terms = raw;
                        break;
                    case "from":
                        from = Day(raw, name);
                        break;
                    case "to":
                        to = Day(raw, name);
                        break;
                    case "status":
                        if (raw is not ("completed" or "canceled"))
                        {
                            throw Bad(name);
                        }
                        status = raw;
                        break;
                    case "method":
                        method = raw;
                        break;
                    case "seller":
                        if (!UuidPattern().IsMatch(raw))
                        {
                            throw Bad(name);
                        }
                        seller = raw;
                        break;
                    case "origin":
                        if (raw is not ("pos" or "web" or "table" or "tab"))
                        {
                            throw Bad(name);
                        }
                        origin = raw;
                        break;
                    case "sort":
                        if (!Sorts.Contains(raw))
                        {
                            throw Bad(name);
                        }
                        sort = raw;
                        break;
                    case "dir":
                        asc = raw switch
                        {
                            "asc" => true,
                            "desc" => false,
                            _ => throw Bad(name)
                        };
                        break;
                    case "cursor":
                        cursor = true;
                        break;
                    default:
                        throw Bad(name);
                }
            }
            return new SalesQuery(terms, from, to, status, method, seller, origin, sort, asc, cursor);
        }
        static DateOnly Day(string value, string field)
        {
            // The exact format with invariant culture rejects single-digit months or days and any
            // time component.
            return DateOnly.TryParseExact(value, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var day)
                ? day
                : throw Bad(field);
        }
        /// <summary>
        /// Returns the exception instead of throwing it, so callers can write throw Bad(name),
        /// including as an arm of the switch expression used for "dir".
        /// </summary>
        static HubTablesException Bad(string field)
        {
            return new HubTablesException(400, "invalid_query", new JsonObject { ["field"] = field });
        }
    }

    /// <summary>
    /// Detail is a delegate, so the detail object is built only when invoked rather than when the
    /// record is created.
    /// </summary>
    sealed record KnownSale(JsonObject Row, Func<JsonObject> Detail, string CreatedBy);

    internal sealed partial record DueInfo(long ItemsCents, long ServiceCents, long CoverCents, long DepositsCents, long DueCents, decimal OpenQty, int CoverLeft, long DiscountCents = 0);
}
