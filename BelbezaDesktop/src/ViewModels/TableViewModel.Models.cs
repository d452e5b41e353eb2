using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Desktop.ViewModels;

/// <summary>One lançamento group as a cancellation desk row: the
/// meal, how much of it, its unit, its total, and whether it can be
/// cancelled (served, paid, or never fired are not).</summary>
public sealed partial class TableGroupRow : ObservableObject
{
    public TableGroupRow(TableGroup g, IReadOnlyList<TableLaunch> all, System.Action? selectionChanged = null, bool canPlus = false, bool canMinus = false, bool tabs = false)
    {
        _selectionChanged = selectionChanged;
        _tabs = tabs;
        G = g;
        // Plus is offered only when the caller allows it and TableQuantity finds a next quantity.
        CanPlus = canPlus && TableQuantity.Plus(all, g) is not null;
        CanMinus = TableQuantity.CanMinus(g, canMinus);
        // Only launches with this group's key are shown under it.
        Launches = TableLaunchRows.Of(all.Where(l => l.Key == g.Key), _tabs);
    }

    public TableGroup G { get; }
    public bool CanPlus { get; }
    public bool CanMinus { get; }

    // The group's key.
    public string Key => G.Key;
    /// <summary>
    /// Quantities are passed in thousandths: 1.5 becomes 1500 before formatting.
    /// </summary>
    public string Quantity => Money.FormatQuantity((long)System.Math.Round(G.Quantity * 1000)) + "×";
    public string Description => G.Description;
    public string Unit => Money.Brl(G.UnitPriceCents);
    public string Total => Money.Brl(G.TotalCents);

    // How much of the group is already paid.
    public bool AllPaid => G.OpenQty <= 1e-9;
    public string? PaidText => G.PaidQty > 1e-9
        ? (AllPaid ? "pago" : Money.FormatQuantity((long)System.Math.Round(G.PaidQty * 1000)) + " pago")
        : null;

    public bool IsCombo => G.Kind == "combo";

    /// <summary>Whose system launched this group.</summary>
    readonly bool _tabs;
    public string? Origin => TableRequests.OriginLabel(G.OriginNumber, G.OriginModule, _tabs);
    public bool ServiceExempt => G.ServiceExempt;

    /// <summary>The group's discount and what is left to pay. Null when there is none.</summary>
    public string? DiscountText => G.DiscountCents > 0
        ? "desconto − " + Money.Brl(G.DiscountCents) + " · a pagar " + Money.Brl(Tables.GroupDueCents(G))
        : null;

    /// <summary>The pizza's own recipe — the combo it was sold for, then the halves and how they went over the broto.</summary>
    public string? PizzaDetail
    {
        get
        {
            var p = G.Composed;
            if (p is null) return null;
            string?[] parts =
            [
                p.ComboName is { Length: > 0 } c ? "combo " + c : null,
                PizzaCart.ScreenDetail(p.ToSalePizza())
            ];
            var detail = string.Join(" · ", parts.OfType<string>());
            // An empty detail gives null, so no blank line is shown.
            return detail.Length > 0 ? detail : null;
        }
    }

    /// <summary>May Cancel take this group — served, paid, or never fired can't.</summary>
    public bool Cancellable => TableCancel.Cancellable(G);

    /// <summary>This group's lançamento lines — the bill's third level, ticked in the cancellation desk.</summary>
    public IReadOnlyList<TableLaunchLine> Launches { get; }

    [ObservableProperty]
    bool _selected;

    // A group that cannot be cancelled cannot be ticked.
    partial void OnSelectedChanged(bool value)
    {
        // Setting Selected back to false runs this handler again with false, and that run tells
        // the desk, so the callback still fires once.
        if (value && !Cancellable) { Selected = false; return; }
        _selectionChanged?.Invoke();
    }

    readonly System.Action? _selectionChanged;
}

/// <summary>
/// One line of the move desk: how much of the group to move.
/// </summary>
public sealed partial class MoveGroupRow : ObservableObject
{
    public MoveGroupRow(TableGroup g, System.Action? changed = null)
    {
        _changed = changed;
        G = g;
    }

    public TableGroup G { get; }
    public string Description => G.Description;
    public string Available => "de " + Money.FormatQuantity((long)System.Math.Round(G.OpenQty * 1000));
    /// <summary>
    /// Only whole units can be moved; the margin keeps 2.9999999999 from flooring to 2, while 2.5
    /// gives 2.
    /// </summary>
    public int Max => (int)System.Math.Floor(G.OpenQty + 1e-9);
    /// <summary>
    /// With nothing whole to move, a row never reads as full.
    /// </summary>
    public bool Full => Max > 0 && Quantity >= Max;

    [ObservableProperty]
    int _quantity;

    /// <summary>Tells the desk the quantity changed.</summary>
    partial void OnQuantityChanged(int value) => _changed?.Invoke();

    [RelayCommand]
    private void More() => Quantity = System.Math.Min(Max, Quantity + 1);

    [RelayCommand]
    private void Less() => Quantity = System.Math.Max(0, Quantity - 1);

    readonly System.Action? _changed;
}
