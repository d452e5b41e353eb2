namespace Belbeza.Core.Kitchen;

///<summary>
///Decides WHICH side prints the kitchen ticket of a pizza sale.
///</summary>
public static class PizzaKitchenTicket
{
    ///<summary>
    ///Module on + printing actually working + the cloud has the sale ⇒ the
    ///kitchen worker owns the printed ticket and the caixa does not print it.
    ///Any other combination keeps the ticket printing at the caixa.
    ///</summary>
    public static bool PrintHere(bool kitchenModule, bool kitchenPrintingLive, bool saleReachedCloud)
        => !(kitchenModule && kitchenPrintingLive && saleReachedCloud);
}
