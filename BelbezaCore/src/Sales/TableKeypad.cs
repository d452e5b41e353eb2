namespace Belbeza.Core.Sales;
/// <summary>
/// O que um número digitado na mesa faz.
/// </summary>
public enum TableKeypadKind
{
    /// <summary>Número que não lança.</summary>
    None,

    /// <summary>Lança a comanda na mesa.</summary>
    Launch,

    /// <summary>A mesa já está aberta: não lança.</summary>
    OpenExisting,

    /// <summary>Abre a mesa e lança.</summary>
    Open,

    /// <summary>Várias vagas no mesmo número: comanda nova na próxima
    /// vaga livre.</summary>
    OpenNext,
}
