using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Item de venda. Preço, desconto e total em inteiros (centavos).
///
/// PromoDiscountCents — desconto promocional da linha, distinto do
/// <see cref="DiscountCents"/>. ComboDiscountCents — desconto de combo da linha.
/// </summary>
public sealed record SaleItem(
    int Line,
    string ProductId,
    string Description,
    double Quantity,
    long UnitPriceCents,
    long DiscountCents,
    long TotalCents,
    long PromoDiscountCents = 0,
    string? PromotionId = null,
    // Nome do combo da linha.
    string? ComboName = null,
    // Desconto de combo da linha, em centavos.
    long ComboDiscountCents = 0,
    // Composição do item, quando houver. Null se o item não é composto.
    SalePizza? Pizza = null,
    SalePizza? Acai = null,
    SalePizza? Sorvete = null,
    SalePizza? Burger = null,
    string? Note = null)
{
    // Pizza/Açaí/Sorvete/Burger viram o COMPOSED. Prioridade pizza → açaí →
    // sorvete → burger. O Line da composição é carimbado com a categoria.
    [JsonIgnore]
    public SalePizza? Composed =>
        Pizza        is { } p ? p with { Line = "pizza"   } :
        Acai         is { } a ? a with { Line = "acai"    } :
        Sorvete      is { } s ? s with { Line = "sorvete" } :
        Burger       is { } b ? b with { Line = "burger"  } :
        null;

    /// <summary>
    /// Valor informado (<see cref="DiscountCents"/>) abatido dos descontos
    /// dedicados (<see cref="PromoDiscountCents"/> + <see cref="ComboDiscountCents"/>),
    /// em centavos.
    /// </summary>
    public long ManualDiscountCents =>
        DiscountCents - PromoDiscountCents - ComboDiscountCents;
}
