using System.Globalization;
using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>The items an order sends to a table or tab, or why it cannot go yet.</summary>
public sealed record PizzaTableLaunchPlan(IReadOnlyList<TableLaunchItem> Items, string? Problem);

/// <summary>
/// The rules of launching the order built at the counter (pizzeria, açaí, ice cream, burger) into
/// an open table or tab: which accounts take it, what a typed number points to, and the items.
/// </summary>
public static class PizzaTableLaunch
{
    /// <summary>"Pedido lançado na mesa 5." / "Pedido lançado na comanda 12."</summary>
    public static string LaunchedText(bool tab, int number) =>
        "Pedido lançado na " + (tab ? "comanda " : "mesa ") + number.ToString(CultureInfo.InvariantCulture) + ".";

    /// <summary>The accounts that take new items (the open ones), by number.</summary>
    public static IReadOnlyList<TableSummary> Open(IEnumerable<TableSummary> accounts) =>
        accounts.Where(a => TableRequests.AcceptsItems(a.Status)).OrderBy(a => a.TableNumber).ToList();

    /// <summary>
    /// What a typed number points to: an open account to launch into, one in pre-bill (locked for
    /// launches), or no active account, which is then opened.
    /// </summary>
    public static (PizzaTableTarget Target, TableSummary? Found) Find(IReadOnlyList<TableSummary> accounts, int number)
    {
        var found = accounts.FirstOrDefault(a => a.TableNumber == number && Tables.IsActive(a.Status));
        if (found is null) return (PizzaTableTarget.OpenNew, null);
        return (TableRequests.AcceptsItems(found.Status) ? PizzaTableTarget.Existing : PizzaTableTarget.Locked, found);
    }

    /// <summary>
    /// The cart as launch items: pizzas and combos with their composition and price, products by
    /// id and quantity. A discount is given when the account is received, so a discounted order
    /// does not go.
    /// </summary>
    public static PizzaTableLaunchPlan Items(IReadOnlyList<CartLine> lines, long saleDiscountCents)
    {
        if (lines.Count == 0) return new([], "Monte o pedido antes de lançar.");
        if (!CartTotals.Of(lines).Ok) return new([], "Há um item inválido no pedido: confira as quantidades.");
        if (saleDiscountCents > 0 || lines.Any(l => l.DiscountCents > 0))
            return new([], "Desconto se dá ao receber a conta: tire o desconto do pedido para lançar.");
        return new(lines.Select(Item).ToList(), null);
    }

    private static TableLaunchItem Item(CartLine line)
    {
        if (line.Pizza?.Combo is { } combo)
            return TableLaunchItem.ForPizzaCombo(combo, line.UnitPriceCents, line.Pizza.Menu);
        if (line.Pizza?.Pizza is { } pizza)
            return TableLaunchItem.ForPizza(pizza, (int)(line.QuantityMilli / 1000L), line.UnitPriceCents, line.Pizza.Menu);
        return new TableLaunchItem(line.ProductId, line.QuantityMilli / 1_000.0, Observations.Note([], line.Note));
    }
}
