using System;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Data;
using Belbeza.Core.Sales;
using Belbeza.Core.Scales;

namespace Belbeza.Desktop.ViewModels;

/// <summary>One line of the launch cart, with the same up, down and remove buttons as the
/// sales cart: a weighed item has no quantity, so its ⊕ does nothing and its ⊖ removes it.
/// The weight, when there is one, is the item: "Açaí granel · 0,347 kg", one order line
/// with this quantity and its own total.</summary>
public sealed partial class LaunchCartRow : ObservableObject
{
    // The most the up button takes a line to.
    public const int QuantityMax = 999;

    private readonly TableLaunchViewModel _owner;

    public LaunchCartRow(TableLaunchViewModel owner, LocalProduct product, long? grams = null)
    {
        _owner = owner;
        Product = product;
        Grams = grams;
    }

    public LocalProduct Product { get; }
    public string Description => Product.Description;
    /// <summary>
    /// An unpriced product shows a text here, while its total stays empty and its cents count as
    /// zero.
    /// </summary>
    public string Price => Product.PriceCents is { } p ? Money.Brl(p) : "sem preço";
    /// <summary>The weighed amount in grams, set once at add: what the OrderItem sends.</summary>
    public long? Grams { get; }
    public bool Weighed => Grams is not null;
    /// <summary>How many of the item, on a line sold by the unit.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(QuantityText), nameof(Total))]
    public partial int Quantity { get; set; } = 1;
    /// <summary>The quantity the line launches: the grams in kilos for a weighed item, a
    /// whole number for an item sold by the unit.</summary>
    public double LaunchQuantity => Grams is { } g ? g / 1000d : Quantity;
    /// <summary>
    /// The cast to int assumes a weight under about 2.1 billion grams.
    /// </summary>
    public string QuantityText => Grams is { } g ? ScaleFormat.Kg((int)g) : Quantity.ToString(CultureInfo.InvariantCulture);
    public long TotalCents => Product.PriceCents is { } p
        ? (Grams is { } g ? Money.LineGrossCents(g, p) : p * Quantity)
        : 0;
    /// <summary>The line's total, or nothing — never "R$ 0,00" in the middle of a table's
    /// order: an unpriced line says nothing at all.</summary>
    public string Total => Product.PriceCents is null ? "" : Money.Brl(TotalCents);

    [ObservableProperty]
    public partial string Note { get; set; } = "";

    /// <summary>Up: raises the quantity on an ordinary line, and on a weighed one has nothing
    /// to add.</summary>
    [RelayCommand] private void More() { if (!Weighed) Quantity = Math.Min(QuantityMax, Quantity + 1); }

    /// <summary>Down: lowers the quantity until the line's last piece, and a weighed line —
    /// which has no quantity to lower — just comes out.</summary>
    [RelayCommand]
    private void Less()
    {
        // Down at quantity 1 removes the line instead of reaching zero, so a unit line never holds
        // less than 1 by these buttons.
        if (Weighed || Quantity <= 1) _owner.Remove(this);
        else Quantity--;
    }

    [RelayCommand] private void Remove() => _owner.Remove(this);

    /// <summary>
    /// Every quantity change tells the owner, so the cart's totals follow the line.
    /// </summary>
    partial void OnQuantityChanged(int value) => _owner.CartChanged();
}
