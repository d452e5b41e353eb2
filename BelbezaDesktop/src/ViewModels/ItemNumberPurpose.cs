namespace Belbeza.Desktop.ViewModels;

/// O que o número digitado vale para o item: desconto ou cancelamento.
public enum ItemNumberPurpose
{
    /// <summary>
    /// The number typed is used as a discount.
    /// </summary>
    Discount,
    Cancel,
}
