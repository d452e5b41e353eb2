/*
 * Exercises the pizza sale path from catalogue to kitchen: a fixed catalogue feeds
 * PizzaPricing.Quote and QuoteCombo, and their results go through PizzaCart into sale items,
 * kitchen tickets and table launches. Every input starts from Pizza at the large size "g", with
 * crust, dough, extras and removals added by with-expressions. PizzaBuilder and PizzaComboDraft
 * are driven step by step, and TableSummary rows stand in for accounts. Catalog builds a new
 * catalogue on each call, so no test shares state with another.
 */
using Belbeza.Core.Api;
using Belbeza.Core.Printing;
using Belbeza.Core.Sales;

namespace BelbezaCore.Tests;

public class SalesPizzaTests
{
    /// <summary>
    /// Builds a price map with a single entry, for size "g", the only size the flavors, crust and
    /// extras here are priced at.
    /// </summary>
    static Dictionary<string, long> G(long cents) => new() { ["g"] = cents };

    /// <summary>
    /// Makes an active flavor priced only at "g", savory by default. The recipe pairs ingredient
    /// ids with a flag: the removal cases below accept onion on Calabresa (flagged true) and refuse
    /// cheese (flagged false).
    /// </summary>
    static PizzaFlavor Flavor(string id, string name, long cents, string kind = PizzaFlavor.Savory,
                              params PizzaRecipeItem[] recipe) =>
        new(id, name, kind, "", "", null, 0, true, G(cents), recipe);

    /// <summary>
    /// The price rule defaults to the average. Size "g" takes the four-flavor splits, while "p"
    /// refuses two flavors. Only bacon is accepted as an extra, since onion as an extra is refused.
    /// Crust "cat" costs 800 at "g", and dough "fina" has no prices and is refused. Combo c1 costs
    /// 7000 for two savory large pizzas plus an 800 soda.
    /// </summary>
    static PizzaCatalog Catalog(string rule = PizzaCatalog.RuleAverage) => new(
        "1", rule, false,
        [new PizzaSize("g", "Grande", 8, 4, 0, true, null, null),
         new PizzaSize("p", "Broto", 4, 1, 1, true, null, null)],
        [Flavor("cal", "Calabresa", 4000, PizzaFlavor.Savory, new PizzaRecipeItem("cebola", true), new PizzaRecipeItem("queijo", false)),
         Flavor("mus", "Mussarela", 5000, PizzaFlavor.Savory, new PizzaRecipeItem("queijo", false)),
         Flavor("por", "Portuguesa", 4500),
         Flavor("cho", "Chocolate", 6000, PizzaFlavor.Sweet)],
        [new PizzaIngredient("bacon", "Bacon", true, 0, true, G(1200)),
         new PizzaIngredient("cebola", "Cebola", false, 1, true, G(300)),
         new PizzaIngredient("queijo", "Queijo", false, 2, true, G(300))],
        [new PizzaOption("cat", "Catupiry", 0, true, G(800))],
        [new PizzaOption("fina", "Fina", 0, true, new Dictionary<string, long>())],
        [new PizzaCombo("c1", "Duas grandes + refri", 7000, 0, true,
            [new PizzaComboSlot(1, "pizza", "g", [PizzaFlavor.Savory]),
             new PizzaComboSlot(2, "pizza", "g", [PizzaFlavor.Savory]),
             new PizzaComboSlot(3, "product", ProductId: "coca", Description: "Coca 2L", PriceCents: 800)])]);

    /// <summary>
    /// Keeps the pairs in the given order, so the index of a flavor in Flavors is its position in
    /// the argument list.
    /// </summary>
    static PizzaInput Pizza(params (string Flavor, string Fraction)[] flavors) =>
        new("g", flavors.Select(f => new PizzaFlavorInput(f.Flavor, f.Fraction)).ToList());

    [Fact]
    public void Quote_weighs_flavors_by_twelfths_and_adds_crust_and_extras()
    {
        // Extras and removals name a flavor by its index in Flavors; here index 0 is the Calabresa
        // half.
        var input = Pizza(("cal", "1/2"), ("mus", "1/2")) with
        {
            CrustId = "cat",
            Extras = [new PizzaIngredientInput(0, "bacon")],
            Removals = [new PizzaIngredientInput(0, "cebola")],
        };
        var q = PizzaPricing.Quote(Catalog(), input);
        Assert.True(q.Ok);
        // The description joins the size title and the flavor names with "e", in input order.
        Assert.Equal("Pizza Grande Calabresa e Mussarela", q.Value.Description);
        // (4000*6 + 5000*6)/12 = 4500; crust 800; bacon on a half pays 6/12 of 1200
        Assert.Equal((4500L, 800L, 600L, 5900L), (q.Value.FlavorsCents, q.Value.CrustCents, q.Value.ExtrasCents, q.Value.UnitPriceCents));
        Assert.Equal("Cebola", Assert.Single(q.Value.Removals).Name);

        // Under RuleHighest the pizza costs as its dearest flavor, so the Mussarela half sets the
        // price at 5000.
        Assert.Equal(5000, PizzaPricing.Quote(Catalog(PizzaCatalog.RuleHighest), Pizza(("cal", "1/2"), ("mus", "1/2"))).Value.FlavorsCents);
        // Thirds weigh 8 and 4 twelfths: (4000*8 + 4500*4)/12 = 50000/12 = 4166.67, which the
        // quote gives as 4167.
        Assert.Equal(4167, PizzaPricing.Quote(Catalog(), Pizza(("cal", "2/3"), ("por", "1/3"))).Value.FlavorsCents);
    }

    /// <summary>
    /// Each row pairs an input with the Reason the quote must return. The rows cover fractions that
    /// don't close a whole pizza, a repeated or unknown flavor, too many flavors for "p", an
    /// unknown crust, an unpriced dough, and a non-extra ingredient given as an extra. They also
    /// cover bacon given both whole (null index) and on a half, an index past the last flavor, a
    /// removal outside the flavor's removable recipe, and the same removal given both whole and per
    /// half.
    /// </summary>
    public static TheoryData<PizzaInput, string> Refused => new()
    {
        { Pizza(("cal", "1/2"), ("mus", "1/4")), "fraction" },
        { Pizza(("cal", "1/2"), ("cal", "1/2")), "flavor_repeated" },
        { Pizza(("cal", "1/2"), ("xxx", "1/2")), "flavor" },
        { Pizza(("cal", "1/2"), ("mus", "1/2")) with { SizeId = "p" }, "flavor_count" },
        { Pizza(("cal", "1")) with { CrustId = "nope" }, "crust" },
        { Pizza(("cal", "1")) with { DoughId = "fina" }, "dough" },
        { Pizza(("cal", "1")) with { Extras = [new(null, "cebola")] }, "extra" },
        { Pizza(("cal", "1/2"), ("mus", "1/2")) with { Extras = [new(null, "bacon"), new(1, "bacon")] }, "extra_repeated" },
        { Pizza(("cal", "1/2"), ("mus", "1/2")) with { Extras = [new(2, "bacon")] }, "extra" },
        { Pizza(("cal", "1/2"), ("mus", "1/2")) with { Removals = [new(null, "queijo")] }, "removal" },
        { Pizza(("cal", "1/2"), ("mus", "1/2")) with { Removals = [new(1, "cebola")] }, "removal" },
        { Pizza(("cal", "1")) with { Removals = [new(null, "cebola"), new(0, "cebola")] }, "removal_repeated" },
    };

    [Theory, MemberData(nameof(Refused))]
    public void Quote_refuses_what_the_catalog_does_not_allow(PizzaInput input, string reason)
    {
        var q = PizzaPricing.Quote(Catalog(), input);
        Assert.Equal(reason, q.Reason);
        // Every refusal code must have its own message, not the generic fallback text.
        Assert.NotEqual("Pizza inválida.", PizzaPricing.Message(reason));
    }

    [Fact]
    public void QuoteCombo_charges_the_deal_plus_upcharges_and_spreads_the_cut()
    {
        // The crust on slot 1 is not part of the deal, so it is charged on top as an add-on.
        var combo = new PizzaComboInput("c1",
            [new PizzaComboPizzaInput(1, Pizza(("cal", "1")) with { CrustId = "cat" }),
             new PizzaComboPizzaInput(2, Pizza(("mus", "1")))]);
        var q = PizzaPricing.QuoteCombo(Catalog(), combo);
        Assert.True(q.Ok);
        // deal 7000 + crust 800; the pizzas (4800 + 5000) carry 7000 after the 800 soda
        Assert.Equal((800L, 10600L, 7800L, 2800L), (q.Value.AddonsCents, q.Value.ListCents, q.Value.TotalCents, q.Value.SavingsCents));
        // The 7000 left for the pizzas after the soda is split by list price: 7000*4800/9800 =
        // 3428.6 gives 3429, and 7000*5000/9800 = 3571.4 gives 3571. The soda keeps its 800, so
        // the lines add up to the total exactly.
        Assert.Equal(new long[] { 3429, 3571, 800 }, q.Value.Lines.Select(l => l.UnitPriceCents));
        Assert.Equal(q.Value.TotalCents, q.Value.Lines.Sum(l => l.UnitPriceCents));
    }

    [Fact]
    public void QuoteCombo_refuses_wrong_slots_and_flavor_kinds()
    {
        // Chocolate is sweet, while slots 1 and 2 accept only savory flavors.
        var sweet = new PizzaComboInput("c1",
            [new PizzaComboPizzaInput(1, Pizza(("cho", "1"))), new PizzaComboPizzaInput(2, Pizza(("mus", "1")))]);
        Assert.Equal("combo_flavor_kind", PizzaPricing.QuoteCombo(Catalog(), sweet).Reason);
        // Leaving slot 2 unfilled is refused as combo_slot, and an unknown combo id as combo.
        var one = new PizzaComboInput("c1", [new PizzaComboPizzaInput(1, Pizza(("cal", "1")))]);
        Assert.Equal("combo_slot", PizzaPricing.QuoteCombo(Catalog(), one).Reason);
        Assert.Equal("combo", PizzaPricing.QuoteCombo(Catalog(), one with { ComboId = "x" }).Reason);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    public void Every_offered_split_closes_a_whole_pizza(int count)
    {
        // Each split gets distinct flavors in order, so only the offered fractions could make a
        // quote fail.
        var ids = new[] { "cal", "mus", "por", "cho" };
        foreach (var split in PizzaSplit.For(count))
        {
            var input = Pizza(split.Fractions.Select((f, i) => (ids[i], f)).ToArray());
            Assert.True(PizzaPricing.Quote(Catalog(), input).Ok, split.Label);
        }
    }

    [Fact]
    public void Description_is_cut_to_the_tablet_limit_without_a_dangling_e()
    {
        // The first name is already long enough that adding " e Mussarela" would pass the limit,
        // so the second flavor is dropped whole instead of leaving a trailing "e".
        var text = PizzaPricing.Compose("Pizza Grande", [new string('a', 104), "Mussarela"]);
        Assert.Equal("Pizza Grande " + new string('a', 104), text);
        // A bare size name gets "Pizza " in front, while a name that already starts with pizza is
        // only trimmed and keeps its own case.
        Assert.Equal("Pizza Broto", PizzaPricing.SizeTitle("Broto"));
        Assert.Equal("pizza broto", PizzaPricing.SizeTitle(" pizza broto "));
    }

    [Fact]
    public void Pizza_line_goes_to_the_sale_and_to_the_kitchen_ticket()
    {
        var input = Pizza(("cal", "1/2"), ("mus", "1/2")) with
        {
            CrustId = "cat", Extras = [new(0, "bacon")], Removals = [new(0, "cebola")],
        };
        // Quantity 2 is kept as 2000 thousandths, and the unit price is the quoted 5900.
        var line = PizzaCart.PizzaLine(1, input, PizzaPricing.Quote(Catalog(), input).Value, 2, "bem\nassada");
        Assert.Equal((2000L, 5900L), (line.QuantityMilli, line.UnitPriceCents));

        var item = PizzaCart.ToSaleItem(line);
        Assert.Equal((SaleItemInput.PizzaKind, 2d, 5900L), (item.Kind, item.Quantity, item.UnitPriceCents));
        // The line break in the note becomes a space on the sale item.
        Assert.Equal("bem assada", item.Pizza.Note);

        var kitchen = Assert.Single(PizzaCart.KitchenPizzas([line]));
        // Decode turns the printer bytes back into text lines. The test checks the title, the
        // customer on the third line, then under the pizza line its halves, the crust, extras and
        // removals tied to their half, and the note after ">".
        var lines = EscPosPreview.Decode(Receipts.PizzaKitchen([kitchen], "Venda #00042", "19:30", "João", PrinterModels.ElginI9, 80))
            .Select(l => l.Text).ToList();
        Assert.Equal(["PIZZARIA - COZINHA", "Cliente: João"], [lines[0], lines[2]]);
        var at = lines.IndexOf("2x Pizza Grande");
        Assert.Equal(["1/2 Calabresa", "1/2 Mussarela", "Borda Catupiry", "+ Bacon (1/2 Calabresa)",
                      "Sem Cebola (1/2 Calabresa)", "> bem assada"], lines.Skip(at + 1).Take(6));
        Assert.Contains("2 pizza(s)", lines);
    }

    [Fact]
    public void Taking_a_flavor_off_drops_the_whole_pizza_removal_only_it_carried()
    {
        var pizza = new PizzaBuilder(Catalog());
        pizza.SelectSize("g");
        Assert.True(pizza.PickFlavor("cal") && pizza.PickFlavor("mus"));
        // A whole-pizza removal (null index) of onion, which only Calabresa's recipe holds.
        Assert.True(pizza.ToggleRemoval("cebola", null));
        // Picking Calabresa again takes it off, which leaves no flavor carrying onion, so the
        // removal goes too.
        Assert.True(pizza.PickFlavor("cal"));
        Assert.Empty(pizza.Removals);
    }

    [Fact]
    public void Combo_draft_builds_one_pizza_a_slot_at_the_slot_size()
    {
        var catalog = Catalog();
        // The draft opens on slot 1 with the builder fixed to the slot's size, so a size change or
        // a flavor of another kind is refused.
        var draft = new PizzaComboDraft(catalog, catalog.Combos[0]);
        var first = draft.Active!;
        Assert.Equal((1, "g"), (draft.ActiveSlot, first.SizeId));
        Assert.False(first.SelectSize("p"));
        Assert.False(first.PickFlavor("cho"));
        Assert.True(first.PickFlavor("cal"));
        // Slot 2 is still empty, so NextIncomplete names it and Quote stays null until every pizza
        // slot is filled.
        Assert.Equal(2, draft.NextIncomplete());
        Assert.Null(draft.Quote());

        draft.Select(2);
        // Two flavors make slot 2 half-and-half, while slot 1 with one flavor is a whole pizza
        // with fraction "1".
        draft.Active!.SetFlavorCount(2);
        Assert.True(draft.Active.PickFlavor("mus") && draft.Active.PickFlavor("por"));
        Assert.Null(draft.NextIncomplete());
        var input = draft.ToInput()!;
        Assert.Equal([(1, "1"), (2, "1/2")], input.Pizzas.Select(p => (p.Slot, p.Pizza.Flavors[0].Fraction)));
        // Neither pizza has a crust or extras, so the total is the bare deal price.
        Assert.Equal(7000, draft.Quote()!.Value.TotalCents);
    }

    [Fact]
    public void Table_launch_sends_the_pizza_priced_and_products_by_id_and_finds_the_typed_table()
    {
        var input = Pizza(("cal", "1/2"), ("mus", "1/2"));
        var pizza = PizzaCart.PizzaLine(1, input, PizzaPricing.Quote(Catalog(), input).Value, 2, null);
        var coca = new CartLine(2, "coca", "Coca 2L", "789", 1000, 800, 0, Note: "gelada");

        // The pizza keeps its kind and quoted price, and the product goes by id with its quantity
        // and note.
        var plan = PizzaTableLaunch.Items([pizza, coca], 0);
        Assert.Null(plan.Problem);
        Assert.Equal(("pizza", 2d, 4500L), (plan.Items[0].Kind, plan.Items[0].Quantity, plan.Items[0].UnitPriceCents));
        Assert.Equal(("coca", 1d, "gelada"), (plan.Items[1].ProductId, plan.Items[1].Quantity, plan.Items[1].Note));
        // The same lines with a second argument of 100 instead of 0 make the plan report a
        // problem.
        Assert.NotNull(PizzaTableLaunch.Items([pizza, coca], 100).Problem);

        TableSummary Account(string id, int n, string status) =>
            new(id, n, n, status, "w1", "Ana", 2, "", "", "", 1, 1000, 0, false);
        // Only "open" counts as open. Find reports a prebill account as Locked and offers a new
        // account for a paid number.
        IReadOnlyList<TableSummary> all = [Account("a8", 8, "prebill"), Account("a7", 7, "open"), Account("a9", 9, "paid")];
        Assert.Equal(["a7"], PizzaTableLaunch.Open(all).Select(a => a.Id));
        Assert.Equal((PizzaTableTarget.Existing, "a7"), (PizzaTableLaunch.Find(all, 7).Target, PizzaTableLaunch.Find(all, 7).Found?.Id));
        Assert.Equal(PizzaTableTarget.Locked, PizzaTableLaunch.Find(all, 8).Target);
        Assert.Equal(PizzaTableTarget.OpenNew, PizzaTableLaunch.Find(all, 9).Target);
    }
}
