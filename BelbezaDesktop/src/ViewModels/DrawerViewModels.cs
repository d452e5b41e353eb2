/*
 * Two dialog view models for the point-of-sale screen. ItemNumberViewModel keeps a typed item
 * number of at most four digits and checks it against the cart's item count through Discounts. On
 * confirm it passes the number to PosViewModel to cancel or discount that item.
 * LineEditorViewModel loads a cart line's quantity, price and discount into masked text fields. On
 * each edit it recomputes the discount in cents, any automatic promotion, the line total and
 * validity, and saves through PosViewModel.Update only while the edit is valid.
 */
using System;
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>The number asked after a key press: a discount, or an item cancel.</summary>
public sealed partial class ItemNumberViewModel : ObservableObject
{
    private readonly AppServices _s;
    private readonly PosViewModel _pos;
    /// <summary>
    /// Set after a failed confirm, so Error shows even while the field is still empty.
    /// </summary>
    private bool _tried;

    public ItemNumberViewModel(AppServices s, PosViewModel pos, ItemNumberPurpose purpose, int? number)
    {
        _s = s;
        _pos = pos;
        Purpose = purpose;
        // With no number given, the field starts empty.
        Number = number?.ToString(CultureInfo.InvariantCulture) ?? "";
    }

    public ItemNumberPurpose Purpose { get; }
    public bool IsCancel => Purpose == ItemNumberPurpose.Cancel;
    public string Title => IsCancel ? "Cancelar item" : "Desconto no item";
    public string ConfirmText => IsCancel ? "Cancelar item" : "Continuar";
    public string CloseText => IsCancel ? "Voltar" : "Cancelar";
    public string Range => _pos.ItemCount == 1 ? "O cupom tem 1 item."
        : $"Itens de 1 a {_pos.ItemCount} (o número ao lado do item no cupom).";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Item), nameof(Error))] private string _number = "";
    partial void OnNumberChanged(string value)
    {
        // Keeps only ASCII digits and at most four of them, so "1a23456" becomes "1234"; assigning
        // it back re-enters this handler, which then finds nothing to change and stops.
        var digits = new string([.. value.Where(char.IsAsciiDigit).Take(4)]);
        if (digits != value) Number = digits;
    }

    private int? Parsed => Discounts.ParseItemNumber(Number, _pos.ItemCount);

    public string? Item
    {
        get
        {
            // Null when the text does not parse to an item within the cart's count, or when that
            // item has no description.
            if (Parsed is not { } number) return null;
            var description = _pos.ItemDescription(number);
            if (description is null) return null;
            return IsCancel ? $"{description} — sai da venda (Enter confirma)" : description;
        }
    }

    /// <summary>
    /// Stays hidden while the field is empty until a confirm has been tried.
    /// </summary>
    public string? Error => Number.Length == 0 && !_tried
        ? null : Discounts.ItemNumberError(Number, _pos.ItemCount);

    [RelayCommand]
    private void Confirm()
    {
        // An invalid number marks the attempt and raises Error, so the message appears without the
        // text changing.
        if (Parsed is not { } number) { _tried = true; OnPropertyChanged(nameof(Error)); return; }
        if (IsCancel) _pos.CancelItem(number);
        else _pos.DiscountItem(number);
    }

    [RelayCommand] private void Cancel() => _s.CloseDialog();
}

/// <summary>Edits what the cashier may change on an item: units, price, item discount.</summary>
public sealed partial class LineEditorViewModel : ObservableObject
{
    private readonly AppServices _s;
    private readonly PosViewModel _pos;
    private readonly CartLine _line;

    public LineEditorViewModel(AppServices s, PosViewModel pos, CartLine line)
    {
        _s = s;
        _pos = pos;
        _line = line;
        Quantity = Money.FormatQuantity(line.QuantityMilli);
        Price = Money.CentsToMask(line.UnitPriceCents);
        Discount = line.DiscountCents > 0 ? Money.CentsToMask(line.DiscountCents) : "";
    }

    /// <summary>Opens the discount field (the selected line's shortcut).</summary>
    public bool FocusDiscount { get; init; }

    public string Description => _line.Description;

    /// <summary>
    /// Quantity cannot be edited on scale reads or pizza combos.
    /// </summary>
    public bool QuantityLocked => _line.ScaleRead || _line.Pizza?.IsCombo == true;
    /// <summary>
    /// Price editing needs the POS permission and a non-pizza line.
    /// </summary>
    public bool CanChangePrice => _pos.CanChangePrice && _line.Pizza is null;
    public bool CanDiscount => _pos.CanDiscount;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(TotalText), nameof(Valid), nameof(PromoText), nameof(DiscountHint))]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _quantity = "";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(TotalText), nameof(Valid), nameof(PromoText))]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _price = "";
    partial void OnPriceChanged(string value)
    {
        var clean = Money.MaskMoney(value);
        // Reassigning the masked text re-enters this handler once and then stops, because the text
        // is already clean.
        if (clean != value) Price = clean;
    }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(TotalText), nameof(Valid), nameof(PromoText), nameof(DiscountHint))]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _discount = "";
    partial void OnDiscountChanged(string value)
    {
        // The mask follows the chosen kind: percent (basis points) or money.
        var clean = DiscountPercent ? Discounts.MaskPercent(value) : Money.MaskMoney(value);
        if (clean != value) Discount = clean;
    }

    /// <summary>False = money (R$), true = percent of the line's gross.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(DiscountIsAmount), nameof(DiscountCaption),
        nameof(DiscountPlaceholder), nameof(TotalText), nameof(Valid), nameof(DiscountHint))]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private bool _discountPercent;
    /// <summary>
    /// Only setting it true has an effect: it switches to a money discount; false is ignored.
    /// </summary>
    public bool DiscountIsAmount { get => !DiscountPercent; set { if (value) DiscountPercent = false; } }
    /// <summary>
    /// Switching kind clears the field, since the old text was masked for the other kind.
    /// </summary>
    partial void OnDiscountPercentChanged(bool value) => Discount = "";

    public string DiscountCaption => DiscountPercent ? "Desconto no item (%)" : "Desconto no item (R$)";
    public string DiscountPlaceholder => DiscountPercent ? "0" : "0,00";
    public string? DiscountHint => DiscountPercent && Discount.Length > 0
        ? Discounts.ParsePercentBp(Discount) is null ? "Percentual inválido (até 100%)."
            : $"= {Money.Brl(DiscountCents)} de desconto"
        : null;

    private long? Qty => Money.ParseQuantity(Quantity);
    /// <summary>
    /// When the price cannot change, the line's stored price is used whatever Price holds;
    /// unparsable text counts as 0.
    /// </summary>
    private long PriceCents => CanChangePrice ? Money.MaskToCents(Price) ?? 0 : _line.UnitPriceCents;

    /// <summary>The typed discount: a money amount, or a percent of the gross.</summary>
    private long DiscountCents
    {
        get
        {
            // Without discount permission, any typed discount counts as 0.
            if (!CanDiscount) return 0;
            if (!DiscountPercent) return Money.MaskToCents(Discount) ?? 0;
            if (Qty is not { } qty || Discounts.ParsePercentBp(Discount) is not { } bp) return 0;
            // Basis points of the gross, rounded half up, with Int128 to avoid overflow: a gross
            // of 1999 cents at 1250 bp gives (2,498,750 + 5000) / 10000 = 250 cents.
            return (long)(((Int128)Money.LineGrossCents(qty, PriceCents) * bp + 5000) / 10000);
        }
    }

    /// <summary>
    /// Looked up with the current quantity and effective price, and null while the quantity does
    /// not parse.
    /// </summary>
    private PromoMatch? Promo => Qty is { } qty ? _pos.PromoFor(_line.ProductId, qty, PriceCents) : null;
    /// <summary>
    /// The typed discount plus the promotion may not exceed the gross, so a valid edit never yields
    /// a negative total.
    /// </summary>
    public bool Valid => Qty is { } qty && DiscountCents + (Promo?.DiscountCents ?? 0) <= Money.LineGrossCents(qty, PriceCents);

    public string TotalText =>
        Qty is not { } qty ? "—" : Money.Brl(Money.LineGrossCents(qty, PriceCents) - DiscountCents - (Promo?.DiscountCents ?? 0));

    /// <summary>The promotion notice under the form, when this edit would earn one.</summary>
    public string? PromoText => Promo is { } promo
        ? $"Promoção {promo.Name}: −{Money.Brl(promo.DiscountCents)} (automática)" : null;

    [RelayCommand(CanExecute = nameof(Valid))]
    private void Save()
    {
        // Qty has a value here because Save's CanExecute is Valid, which requires a parsed
        // quantity.
        _pos.Update(_line.Key, Qty!.Value, PriceCents, DiscountCents);
        _s.CloseDialog();
    }

    /// <summary>
    /// Removal goes through the POS remove command, with the line wrapped in a CartRow.
    /// </summary>
    [RelayCommand] private void Remove() { _pos.RemoveCommand.Execute(new CartRow(_line)); _s.CloseDialog(); }
    [RelayCommand] private void Cancel() => _s.CloseDialog();

}
