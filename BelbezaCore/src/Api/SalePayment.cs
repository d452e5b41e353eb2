namespace Belbeza.Core.Api;

/// <summary>Uma parcela de venda — meios que continuam caindo na gaveta
/// (dinheiro, crédito) guardam troco e dinheiro recebido; os demais guardam só o
/// valor, já descontada a taxa onde a modalidade tem. Replica
/// <c>TipoPagamento</c> do contrato.</summary>
public sealed record SalePayment(
    string Method,
    long AmountCents,
    long? ReceivedCents,
    long ChangeCents,
    /// <summary>Data de recebimento ("AAAA-MM-DD"); vazio em vista → lançado pelo servidor.</summary>
    string DueDate,
    /// <summary>Qual entre os meios cadastrados foi cobrado — carimbo da época.</summary>
    string? PaymentMethodId = null,
    /// <summary>Nome exibido do meio, carimbado no lançamento.</summary>
    string? MethodName = null)
{
    /// <summary>Rótulo de recibo — o nome exibido do meio quando há um, cobrindo a
    /// opção criada; senão o rótulo embutido da modalidade.</summary>
    public string Label =>
        string.IsNullOrEmpty(MethodName) ? PaymentMethods.Label(Method) : MethodName!;
}

/// <summary>Meio de pagamento cadastrado — lista do <c>/api/payment-methods</c>.
/// <paramref name="Base"/> seleciona o comportamento no caixa ("cash", "card",
/// "debit" ou uma modalidade embutida); o resto é o que o operador configurou.
/// Replica <c>MeioConfig</c> do contrato.</summary>
public sealed record PaymentMethodConfig(
    string Id,
    string Name,
    string Base,
    bool Active,
    int Position,
    int? SettleDays = null,
    int? FeeBps = null);
