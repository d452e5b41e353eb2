using System.Data.Common;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Primitives;
using Belbeza.Core.Api;

namespace Belbeza.Core.Hub;

/// <summary>
/// Table accounts of the hub: statuses and visibility under the module's policy (waiters only see their own tables) and payments.
/// </summary>
public sealed partial class HubTablesEngine : IDisposable
{
    /// <summary>
    /// The state of one request: who acts, under which module state, at what time and with which body.
    /// </summary>
    internal sealed class Ctx
    {
        /// <summary>
        /// Ordinal comparison: account ids match only when they are exactly equal.
        /// </summary>
        public HashSet<string> Accounts { get; } = new HashSet<string>(StringComparer.Ordinal);

        public bool Logged { get; set; } = true;

        public bool BodyIds { get; set; } = true;

        public List<KJobRow> KitchenJobs { get; } = new List<KJobRow>();

        /// <summary>
        /// Private, so contexts come only from Read or Write, which take the clock once; Now stays
        /// fixed for the whole request.
        /// </summary>
        private Ctx(HubTablesEngine e, HubActor actor, ModuleState m, DateTimeOffset now, JsonObject b)
        {
            E = e;
            Actor = actor;
            M = m;
            Now = now;
            Body = b;
        }

        /// <summary>
        /// The actor's roster member.
        /// </summary>
        public HubRosterMember Member => Actor.Member;

        /// <summary>
        /// The engine under which everything runs.
        /// </summary>
        public HubTablesEngine E
        {
            get;
        }

        /// <summary>
        /// Who is addressing the request.
        /// </summary>
        public HubActor Actor
        {
            get;
        }

        /// <summary>
        /// The hub's state.
        /// </summary>
        public ModuleState M
        {
            get;
        }
        public DateTimeOffset Now
        {
            get;
        }

        /// <summary>
        /// The member's id.
        /// </summary>
        public string Me => Actor.UserId;

        /// <summary>
        /// The parsed POST body (empty for reads).
        /// </summary>
        public JsonObject Body
        {
            get;
        }

        /// <summary>
        /// Whether the response already has the document the client should print.
        /// </summary>
        public bool Printed { get; set; }

        /// <summary>
        /// The kitchen "stamp" of the document to print.
        /// </summary>
        public long KitchenStamp { get; set; }

        /// <summary>
        /// A context for reads, with an empty body.
        /// </summary>
        public static Ctx Read(HubTablesEngine e, HubActor actor, ModuleState m) =>
            new(e, actor, m, e._now(), new JsonObject());

        /// <summary>
        /// Like Read, but carries the parsed POST body.
        /// </summary>
        public static Ctx Write(HubTablesEngine e, HubActor actor, ModuleState m, JsonObject b) =>
            new(e, actor, m, e._now(), b);

        /// <summary>
        /// The actor's level in the module.
        /// </summary>
        public int Level => Actor.Level(M.Module);

        /// <summary>
        /// Owner/administrator (level 3) or a member with the see_all flag: sees everyone's tables.
        /// </summary>
        public bool SeeAll => Level >= 3 || Actor.Policy(M.Policy("see_all")) == 1;

        /// <summary>
        /// Administration: level 3.
        /// </summary>
        public bool Manage => Level >= 3;

        /// <summary>
        /// Whether the account is visible to this member: all of them while the comandeira is open or with SeeAll; otherwise only their own.
        /// </summary>
        public bool Visible(AccountRow a) => ComandeiraOpen || Level >= 1 && (SeeAll || a.WaiterId == Me);

        /// <summary>
        /// When set, every account is visible.
        /// </summary>
        public bool ComandeiraOpen { get; set; }
    }

    /// <summary>
    /// The payment body validated as a whole: nothing may be recorded for the sale before knowing that the rest adds up.
    /// </summary>
    internal sealed partial record SaleBody(
        string RequestId, string CustomerId, long TotalCents, long SubtotalCents, long DiscountCents,
        IReadOnlyList<PayPayment> Payments,
        IReadOnlyList<(string? ProductId, string Kind, decimal Quantity, long UnitPriceCents, long DiscountCents, long TotalCents, string? Note)> Items,
        bool Counter)
    {
        public const int MaxItems = 200;
        public const int MaxPayments = 5;

        /// <summary>
        /// Reads and validates the whole body; the totals are recomputed from the lines.
        /// </summary>
        public static SaleBody Parse(ReadOnlyMemory<byte> body)
        {
            var inp = Input.Parse(body);
            var id = inp.Uuid("requestId")!;
            var cid = inp.Uuid("customerId", optional: true, nullable: true)!;
            // A sale needs between 1 and MaxItems lines.
            if (inp.Element("items") is not JsonElement x || x.ValueKind != JsonValueKind.Array || x.GetArrayLength() is < 1 or > MaxItems)
                throw Input.Invalid("items", "invalid_body");
            var lot = new List<(string, string, decimal, long, long, long, string)>();
            foreach (var it in x.EnumerateArray())
                lot.Add(ParseItem(it) ?? throw Input.Invalid("items", "invalid_body"));
            var order = 0L;
            if (inp.Has("discountCents"))
                order = Cents(inp.Element("discountCents")!.Value) ?? throw Input.Invalid("discountCents", "invalid_body");
            var pays = new List<PayPayment>();
            // Exactly one of "payments" or "payment" must be present; sending both or neither is
            // rejected.
            if ((inp.Element("payments") is not null) == (inp.Element("payment") is not null))
                throw Input.Invalid("payments", "invalid_body");
            if (inp.Element("payments") is JsonElement px)
            {
                // Between 1 and MaxPayments payments.
                if (px.ValueKind != JsonValueKind.Array || px.GetArrayLength() is < 1 or > MaxPayments)
                    throw Input.Invalid("payments", "invalid_body");
                foreach (var pe in px.EnumerateArray())
                    pays.Add(PayInput.ParsePayment(pe) ?? throw Input.Invalid("payments", "invalid_body"));
            }
            else
                pays.Add(PayInput.ParsePayment(inp.Element("payment")!.Value) ?? throw Input.Invalid("payment", "invalid_body"));
            // waiterId is only checked and then discarded; this method keeps no waiter.
            inp.Uuid("waiterId", true, true);
            var counter = inp.Bool("counter", true) ?? false;
            // offlineAt, when present, must be a string parseable with the invariant culture; the
            // parsed value is discarded.
            if (inp.Element("offlineAt") is JsonElement ox &&
                (ox.ValueKind != JsonValueKind.String || !DateTimeOffset.TryParse(ox.GetString(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _)))
                throw Input.Invalid("offlineAt", "invalid_body");
            inp.Strict();
            // The totals are derived from the line tuples, not read from the body. Lines with
            // fifth/sixth values (100, 900) and (0, 500) and an order discount of 200 give gross
            // 1400, total 1200, subtotal 1500 and discount 300.
            var sub = lot.Sum(x => x.Item6 + x.Item5);
            var gross = lot.Sum(x => x.Item6);
            // An order discount equal to the gross is allowed and yields a total of zero; only a
            // larger one is rejected.
            if (order > gross) throw new HubTablesException(400, "discount_too_high");
            return new SaleBody(id, cid, gross - order, sub, lot.Sum(x => x.Item5) + order, pays, lot, counter);
        }
    }

    /// <summary>
    /// Request to preview the payment breakdown: the whole gross to divide or only the lines marked to pay now, mutually exclusive.
    /// </summary>
    internal sealed record PreviewInput(string Mode, IReadOnlyList<(string Key, decimal Qty)>? Items, int? CoverPeople, long? DiscountCents)
    {
        /// <summary>
        /// Reads and validates the body of <c>payment/preview</c>.
        /// </summary>
        public static PreviewInput Parse(ReadOnlyMemory<byte> body)
        {
            var inp = Input.Parse(body);
            // mode must be the string "all" or "items"; any other value or type is rejected.
            if (inp.Root.TryGetProperty("mode", out var mo) && mo.ValueKind == JsonValueKind.String && mo.GetString() is "all" or "items")
                inp.Has("mode");
            else
                throw Input.Invalid("mode", "invalid_body");
            var mode = mo.GetString()!;
            List<(string, decimal)>? items = null;
            if (inp.Has("items"))
            {
                // Unlike the sale body, an empty array passes here; the upper limit is 200.
                if (!inp.Root.TryGetProperty("items", out var x) || x.ValueKind != JsonValueKind.Array || x.GetArrayLength() > 200)
                    throw Input.Invalid("items", "invalid_body");
                items = new List<(string, decimal)>();
                foreach (var it in x.EnumerateArray())
                {
                    if (it.ValueKind != JsonValueKind.Object) throw Input.Invalid("items", "invalid_body");
                    string? k = null; decimal? q = null;
                    // Each entry may carry only key (at most 200 characters) and quantity; any
                    // other property rejects the body, and a repeated property keeps its last
                    // value.
                    foreach (var p in it.EnumerateObject())
                        if (p.Name is "key" && p.Value is { ValueKind: JsonValueKind.String } ks && ks.GetString()!.Length <= 200) k = ks.GetString();
                        else if (p.Name is "quantity" && Input.ParseQuantity(p.Value) is decimal qz) q = qz;
                        else throw Input.Invalid("items", "invalid_body");
                    if (k is null || q is null) throw Input.Invalid("items", "invalid_body");
                    items.Add((k, q.Value));
                }
            }
            // Optional; when given it must be between 0 and MaxPeople.
            var people = inp.Int("coverPeople", 0, MaxPeople, true);
            long? discount = null;
            if (inp.Has("discountCents"))
            {
                var d = inp.Root.GetProperty("discountCents");
                // Must be a whole, non-negative number no larger than 99,999,999,999, so the cast
                // to long below cannot overflow or drop a fraction.
                if (d.ValueKind != JsonValueKind.Number || !d.TryGetDecimal(out var dz) || dz != decimal.Truncate(dz) || dz < 0 || dz > 99_999_999_999m)
                    throw Input.Invalid("discountCents", "invalid_body");
                discount = (long)dz;
            }
            inp.Strict();
            // Checked after Strict. An "items" preview needs at least one line; an "all" preview
            // may still carry lines.
            if (mode == "items" && (items is null || items.Count == 0)) throw Input.Invalid("items", "invalid_body");
            return new PreviewInput(mode, items, people, discount);
        }
    }

    /// <summary>
    /// A computed breakdown: lines with the credits distributed, service and its cover, deposits, the remainder and the preview document.
    /// </summary>
    internal sealed partial record PayQuote
    {
        public List<DepositUse> Deposits { get; init; } = Deposits;

        public long Rest { get; init; } = Rest;

        public JsonObject Preview { get; init; } = Preview;

        public bool PaysEverything { get; init; } = PaysEverything;

        public IReadOnlyDictionary<string, long> ItemShares { get; init; } = ItemShares;
    }

    /// <summary>
    /// The resolved payment state, shared unchanged between the quote and its write recomputation.
    /// </summary>
    private sealed record PayContext(PayInput Input, IReadOnlyList<PaymentMethodConfig> Methods);
}
