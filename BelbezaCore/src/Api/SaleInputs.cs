/*
 * Sale line and payment inputs as immutable records, with factories that build pizza and
 * pizza-combo lines.
 */
namespace Belbeza.Core.Api;

using System.Text.Json.Serialization;
using Belbeza.Core.Sales;

/// <summary>
/// JSON reading and writing go through SaleItemInputConverter.
/// </summary>
[JsonConverter(typeof(SaleItemInputConverter))]
public sealed record SaleItemInput(
    string ProductId,
    double Quantity,
    long UnitPriceCents,
    long DiscountCents,
    string PromotionId = null,
    string Kind = null,
    PizzaInput Pizza = null,
    PizzaComboInput Combo = null,
    long? TotalCents = null,
    string Note = null)
{
    /// <summary>
    /// Kinds come in pairs of a product and its combo form.
    /// </summary>
    public const string PizzaKind = "pizza";
    public const string PizzaComboKind = "pizzaCombo";
    public const string AcaiKind = "acai";
    public const string AcaiComboKind = "acaiCombo";
    public const string SorveteKind = "sorvete";
    public const string SorveteComboKind = "sorveteCombo";
    public const string BurgerKind = "burger";
    public const string BurgerComboKind = "burgerCombo";

    /// <summary>
    /// Builds a line with an empty ProductId and takes Kind from line.SaleKind, or from
    /// ComposedLine.Pizza when line is null.
    /// </summary>
    public static SaleItemInput ForPizza(PizzaInput pizza, int quantity, long unitPriceCents, long discountCents, ComposedLine line = null)
        => new("", quantity, unitPriceCents, discountCents,
            Kind: (line ?? ComposedLine.Pizza).SaleKind,
            Pizza: pizza);

    /// <summary>
    /// A combo line is always quantity 1, with its total as both the unit price and TotalCents.
    /// </summary>
    public static SaleItemInput ForPizzaCombo(PizzaComboInput combo, long totalCents, long discountCents, ComposedLine line = null)
        => new("", 1, totalCents, discountCents,
            Kind: (line ?? ComposedLine.Pizza).ComboKind,
            Combo: combo,
            TotalCents: totalCents);
}

/// <summary>
/// Only Method is required; the amounts, due date and payment method id default to null.
/// </summary>
public sealed record SalePaymentInput(
    string Method,
    long? AmountCents = null,
    long? ReceivedCents = null,
    string DueDate = null,
    string PaymentMethodId = null);
