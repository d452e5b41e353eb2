namespace Belbeza.Core.Sales;

/// <summary>
/// O que um número digitado no teclado da mesa significa, e se ele de fato
/// lança alguma coisa.
/// </summary>
public sealed record TableKeypadDecision(
    TableKeypadKind Kind, int Number = 0, string? AccountId = null)
{
    /// <summary>Se o gesto lança comanda na mesa.</summary>
    public bool Launches =>
        Kind is TableKeypadKind.Launch or TableKeypadKind.Open or TableKeypadKind.OpenNext
            or TableKeypadKind.New or TableKeypadKind.Capture;
}
