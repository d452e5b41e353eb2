using System.Text.Json;
using System.Text.Json.Serialization;
using Belbeza.Core.Data;
using Belbeza.Core.Kitchen;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Api;

/// <summary>
/// Envelope for one table launch: the lines to send plus an optional waiter. Items is read-only
/// here, so callers build the full list before constructing the record.
/// </summary>
public sealed record TableLaunchInput(
    string RequestId,
    IReadOnlyList<TableLaunchItem> Items,
    string? WaiterId = null);

/// <summary>one line of a table launch. pizza rows carry the full
/// composition payload (same shape as the cashier endpoints) so the caller
/// can forward each line without re-rendering. product rows stay lean.</summary>
public sealed record TableLaunchItem(
    string? ProductId,
    double? Quantity,
    string? Note = null,
    string? Kind = null,
    PizzaInput? Pizza = null,
    long? UnitPriceCents = null,
    PizzaComboInput? Combo = null,
    long? TotalCents = null,
    /// <summary>nested pizza line riding on an açaí cup.</summary>
    PizzaInput? Acai = null,
    /// <summary>nested pizza line riding on a sorvete cup.</summary>
    PizzaInput? Sorvete = null,
    /// <summary>nested pizza line riding on a burger line.</summary>
    PizzaInput? Burger = null)
{
    /// <summary>shared mapper for a priced pizza line (pizza, burger or
    /// açaí/sorvete cup with a nested pizza).</summary>
    public static TableLaunchItem ForPizza(PizzaInput pizza, int quantity, long unitPriceCents, Belbeza.Core.Sales.ComposedLine? line = null) =>
        line?.IsAcai == true
            ? new TableLaunchItem(ProductId: null, Quantity: quantity, Kind: line.SaleKind, UnitPriceCents: unitPriceCents, Acai: pizza)
            : line?.IsSorvete == true
                ? new TableLaunchItem(ProductId: null, Quantity: quantity, Kind: line.SaleKind, UnitPriceCents: unitPriceCents, Sorvete: pizza)
                : line?.IsBurger == true
                    ? new TableLaunchItem(ProductId: null, Quantity: quantity, Kind: line.SaleKind, UnitPriceCents: unitPriceCents, Burger: pizza)
                    : new TableLaunchItem(ProductId: null, Quantity: quantity, Kind: "pizza", Pizza: pizza, UnitPriceCents: unitPriceCents);

    /// <summary>
    /// A combo line carries no quantity and no unit price, only the combo payload and its total in
    /// cents. When no ComposedLine is given, the kind falls back to the pizza line's ComboKind, so
    /// a combo built without a line is always tagged as a pizza combo.
    /// </summary>
    public static TableLaunchItem ForPizzaCombo(PizzaComboInput combo, long totalCents, Belbeza.Core.Sales.ComposedLine? line = null) =>
        new(ProductId: null, Quantity: null, Kind: (line ?? Belbeza.Core.Sales.ComposedLine.Pizza).ComboKind, Combo: combo, TotalCents: totalCents);
}
