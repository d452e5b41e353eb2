namespace Belbeza.Core.Api;

/// <summary>Fechamento e pagamento da mesa num só passo: itens a lançar (opcional), pagamentos (1+ formas),
/// nº de pessoas do couvert, desconto e cliente opcionais.</summary>
public sealed record TablePayInput(
    string RequestId,
    string Mode,
    IReadOnlyList<SalePaymentInput> Payments,
    IReadOnlyList<TablePayItem>? Items = null,
    int? CoverPeople = null,
    long? DiscountCents = null,
    string? CustomerId = null);
