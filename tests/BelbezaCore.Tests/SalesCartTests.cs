/*
 * Tests the pure sales helpers: Cart adding lines, CartTotals, Discounts spreading and parsing,
 * Payments driving split payments, and PosEntry reading what is typed at the till. Quantities are
 * in thousandths (1000 is one unit), money is in cents and percentages are in basis points, so
 * each expected number below comes from integer arithmetic. Payment tests share one fixed Today so
 * that due dates compare the same on every run.
 */
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace BelbezaCore.Tests;

public class SalesCartTests
{
    /// <summary>
    /// The product id also serves as name and code, and the line starts with no discount.
    /// </summary>
    static CartLine Line(long key, string product, long qtyMilli = 1000, long price = 1000,
                         bool weighed = false, string? note = null) =>
        new(key, product, product, product, qtyMilli, price, 0, Weighed: weighed, Note: note);

    [Fact]
    public void Add_groups_identical_lines_and_appends_the_rest()
    {
        var cart = new List<CartLine> { Line(1, "a"), Line(2, "b") };

        var (grouped, key) = Cart.Add(cart, Line(3, "a", 2000), groupable: true)!.Value;
        Assert.Equal(1, key);
        Assert.Equal(2, grouped.Count);
        Assert.Equal(3000, grouped[0].QuantityMilli);

        // another note, a weighed line or a non-groupable product each get a line of their own
        Assert.Equal(3, Cart.Add(cart, Line(3, "a", note: "sem cebola"), true)!.Value.Cart.Count);
        Assert.Equal(3, Cart.Add(cart, Line(3, "a", weighed: true), true)!.Value.Cart.Count);
        Assert.Equal(3, Cart.Add(cart, Line(3, "a"), false)!.Value.Cart.Count);
    }

    [Fact]
    public void Add_refuses_a_new_line_past_200_but_still_groups()
    {
        // At 200 lines a new product is refused with null, but p7 at index 6 can still grow from
        // 1000 to 2000.
        var full = Enumerable.Range(1, 200).Select(i => Line(i, "p" + i)).ToList();
        Assert.Null(Cart.Add(full, Line(999, "new"), true));
        Assert.Equal(2000, Cart.Add(full, Line(999, "p7"), true)!.Value.Cart[6].QuantityMilli);
    }

    [Fact]
    public void Totals_sum_lines_and_clamp_discounts()
    {
        var lines = new List<CartLine>
        {
            Line(1, "a", 1500, 1000) with { DiscountCents = 100 },
            Line(2, "b", 1000, 500) with { PromoDiscountCents = 200, PromotionId = "p" },
        };
        // 1,5 x 10,00 + 1 x 5,00 = 20,00 subtotal; 1,00 discount plus 2,00 promotion = 3,00 off,
        // leaving 17,00.
        var t = CartTotals.Of(lines);
        Assert.Equal((2000L, 300L, 1700L, true), (t.SubtotalCents, t.DiscountCents, t.TotalCents, t.Ok));
        // A discount of 1001 above the line's 1000 makes the totals not Ok, and so does an empty
        // cart.
        Assert.False(CartTotals.Of([Line(1, "a") with { DiscountCents = 1001 }]).Ok);
        Assert.False(CartTotals.Of([]).Ok);
    }

    [Fact]
    public void Spread_shares_the_discount_down_and_gives_the_rest_to_the_largest()
    {
        var lines = new List<CartLine> { Line(1, "a", price: 1000), Line(2, "b", price: 2000), Line(3, "c", price: 1000) };
        // 100 over line values of 1000 : 2000 : 1000 gives 25, 50, 25.
        var spread = Discounts.Spread(lines, 100);
        // 25 + 50 + 25 = 100 exactly; 101 puts the extra cent on the largest line
        Assert.Equal(new long[] { 25, 50, 25 }, spread.Select(l => l.DiscountCents));
        Assert.Equal(new long[] { 25, 51, 25 }, Discounts.Spread(lines, 101).Select(l => l.DiscountCents));
        // A discount of 4001 is above the 4000 subtotal, so the same list comes back untouched.
        Assert.Same(lines, Discounts.Spread(lines, 4001));
        // Two cents over three equal weights land on the first two entries.
        Assert.Equal(new long[] { 1, 1, 0 }, Discounts.Allocate(2, [1, 1, 1]));
    }

    [Theory]
    [InlineData("10,5", 1050)]
    [InlineData("10.5%", 1050)]
    [InlineData("100", 10000)]
    [InlineData("100,01", null)]
    [InlineData("1.000", null)]
    [InlineData("abc", null)]
    [InlineData("１０", null)]
    public void ParsePercentBp_reads_basis_points(string text, int? bp) =>
        Assert.Equal(bp, Discounts.ParsePercentBp(text));

    [Theory]
    [InlineData("# 3", 5, 3)]
    [InlineData("0", 5, null)]
    [InlineData("6", 5, null)]
    [InlineData("+1", 5, null)]
    [InlineData("１", 5, null)]
    public void ParseItemNumber_takes_only_ascii_numbers_in_range(string text, int count, int? n) =>
        Assert.Equal(n, Discounts.ParseItemNumber(text, count));

    [Fact]
    public void Sale_discount_in_percent_rounds_half_up_and_policy_caps_it()
    {
        // 10,5% of 1999 is 209,895 cents, rounded half up to 210; with the flag false "12,34" is
        // read as money, 1234 cents; 200% gives null.
        Assert.Equal(210, Discounts.SaleDiscountCents("10,5", true, 1999));
        Assert.Equal(1234, Discounts.SaleDiscountCents("12,34", false, 1999));
        Assert.Null(Discounts.SaleDiscountCents("200", true, 1999));
        // 10% of 10000 allows exactly 1000; 1001 is over.
        Assert.True(Discounts.WithinPolicy(1000, 10000, 10));
        Assert.False(Discounts.WithinPolicy(1001, 10000, 10));
    }

    static readonly DateOnly Today = new(2026, 3, 10);

    static PaymentState State(string method, string amount, params PayLine[] lines) =>
        Payments.Initial(Today) with { Lines = lines, Method = method, Amount = amount };

    [Fact]
    public void Check_counts_cash_received_over_the_total_as_change()
    {
        // Paying 50,00 in cash on 32,70 records 3270 as the amount and 5000 as received, giving
        // 1730 change.
        var c = Payments.Check(State("cash", "50,00"), 3270, false, null, Today);
        Assert.True(c.Ok);
        Assert.Equal(0, c.Remaining);
        Assert.Equal((3270L, 5000L, 1730L), (c.CashAmount!.Value, c.ReceivedCents!.Value, c.Change!.Value));
        var pay = Assert.Single(c.Payload);
        Assert.Equal(("cash", 3270L, 5000L), (pay.Method, pay.AmountCents!.Value, pay.ReceivedCents!.Value));
    }

    [Fact]
    public void Check_refuses_card_overpay_and_credit_without_limit()
    {
        // A card amount above the total is refused and flagged OverDue instead of being treated as
        // change.
        var card = Payments.Check(State("debit", "40,00"), 3270, false, null, Today);
        Assert.False(card.Ok);
        Assert.True(card.OverDue);

        var credit = State("credit", "");
        Assert.False(Payments.Check(credit, 3270, false, null, Today).Ok);
        // Credit fails with no customer, with a CustomerCredit of 5000, 3000, 2000 against 3270
        // due, and with a due date before today; it passes with 5000, 0, 5000.
        Assert.False(Payments.Check(credit, 3270, true, new CustomerCredit(5000, 3000, 2000), Today).Ok);
        Assert.False(Payments.Check(credit with { DueDate = Today.AddDays(-1) }, 3270, true, new CustomerCredit(null, 0, 9999), Today).Ok);
        var ok = Payments.Check(credit, 3270, true, new CustomerCredit(5000, 0, 5000), Today);
        Assert.True(ok.Ok);
        // With no due date chosen, the payload takes Today as the due date.
        Assert.Equal("2026-03-10", ok.Payload[0].DueDate);
    }

    [Fact]
    public void Confirm_adds_the_draft_and_moves_to_the_next_free_method()
    {
        var methods = new[] { "cash", "debit", "credit" };
        // Confirming stores the draft under key 7, then moves to debit, the first method with no
        // line yet, and clears the amount.
        var s = Payments.Confirm(State("cash", "10,00"), 3270, methods, 7);
        Assert.Equal(("debit", ""), (s.Method, s.Amount));
        var line = Assert.Single(s.Lines);
        Assert.Equal((7L, "cash", 1000L), (line.Key, line.Method, line.AmountCents));
        // cash has its line: a second cash draft changes nothing
        var again = s with { Method = "cash", Amount = "5,00" };
        // Assert.Same shows the state object itself comes back when a method already has a line.
        Assert.Same(again, Payments.Confirm(again, 3270, methods, 8));
        Assert.Empty(Payments.Remove(s, 7).Lines);
    }

    [Fact]
    public void Check_keeps_the_last_slot_for_a_closing_line()
    {
        var four = Enumerable.Range(1, 4).Select(i => new PayLine(i, "pix", 100)).ToArray();
        // With four of five slots used, a 1,00 debit would fill the last slot and still leave 6,00
        // unpaid, so it cannot be confirmed.
        var partial = Payments.Check(State("debit", "1,00", four), 1000, false, null, Today, maxPayments: 5);
        Assert.False(partial.CanConfirm);
        // An empty amount pays the remaining 6,00, so this line closes the sale and can take the
        // last slot.
        var closing = Payments.Check(State("debit", "", four), 1000, false, null, Today, maxPayments: 5);
        Assert.True(closing.CanConfirm);
        Assert.True(closing.Ok);
    }

    [Fact]
    public void QuickCash_offers_the_exact_value_then_covering_notes()
    {
        // 32,70 is offered exactly, then the amounts 35,00, 40,00, 50,00 and 100,00 that cover it;
        // an exact 50,00 is not offered twice.
        Assert.Equal(new long[] { 3270, 3500, 4000, 5000, 10000 }, Payments.QuickCash(3270));
        Assert.Equal(new long[] { 5000, 6000, 10000 }, Payments.QuickCash(5000));
        Assert.Empty(Payments.QuickCash(0));
    }

    [Fact]
    public void Zero_total_is_blocked_unless_allowed()
    {
        Assert.True(Payments.ZeroTotalBlocked(0, false));
        Assert.False(Payments.ZeroTotalBlocked(0, true));
        // A zero total with an empty cash draft checks as Ok.
        Assert.True(Payments.Check(State("cash", ""), 0, false, null, Today).Ok);
    }

    [Fact]
    public void Pos_entry_reads_quantity_value_or_code_and_the_value_buys_a_quantity()
    {
        // Spaces are trimmed; "3 * 789" gives 3 units of code 789 and "10,20 / 789" a value of
        // 1020 cents; a zero quantity or a missing code is an Error.
        var plain = PosEntry.Parse(" 7891000315507 ");
        Assert.Equal((PosEntryKind.Plain, "7891000315507"), (plain.Kind, plain.Code));
        var three = PosEntry.Parse("3 * 789");
        Assert.Equal((PosEntryKind.Quantity, "789", 3000L), (three.Kind, three.Code, three.QuantityMilli));
        var value = PosEntry.Parse("10,20 / 789");
        Assert.Equal((PosEntryKind.Value, "789", 1020L), (value.Kind, value.Code, value.ValueCents));
        Assert.Equal(PosEntryKind.Error, PosEntry.Parse("0 * 789").Kind);
        Assert.Equal(PosEntryKind.Error, PosEntry.Parse("3 *").Kind);

        // R$ 10,20 of a R$ 40,80/kg product is 250 g; of a R$ 5,10 unit, 2 units; R$ 10,00 of it, none
        Assert.Equal(250, PosEntry.QuantityForValue(1020, 4080, true, "Queijo").Quantity);
        Assert.Equal(2000, PosEntry.QuantityForValue(1020, 510, false, "Pão").Quantity);
        Assert.NotNull(PosEntry.QuantityForValue(1000, 510, false, "Pão").Error);
    }
}
