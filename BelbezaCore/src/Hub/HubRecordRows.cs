namespace Belbeza.Core.Hub;

/// <summary>
/// Tipos de linha do estado de histórico da central (caixa e, depois, o espelho das
/// demais operações). São rótulos entre a superfície HTTP (<see cref="HubClient"/>) e o
/// que a implementação da central guarda — substituíveis sem mexer no wire, que é JSON
/// de contrato (docs/sync-hub-transport.md).
///
/// Convenção de nomes: números vivem no wire como inteiro em centavos (<c>*Cents</c>);
/// o texto exato enviado pelo terminal fica em <c>Sale</c>, para o
/// histórico nunca depender da re-serialização deste processo reproduzir o original.
/// Campos de valor ausente são null (nunca 0): a confirmação só carrega o que o
/// cliente conhece daquele pedido.
/// </summary>
public sealed class CashSessionRow
{
    /// <summary>
    /// Empty strings are the defaults; no field here checks that it was filled.
    /// </summary>
    public string Id { get; set; } = "";
    public string RequestId { get; set; } = "";
    public string OpenedBy { get; set; } = "";
    /// <summary>Login/ator persistido com a sessão.</summary>
    public string OpenedByName { get; set; } = "";
    /// <summary>
    /// The opening float is whole cents, so 150.75 is stored as 15075.
    /// </summary>
    public long OpeningCents { get; set; }
    public string? OpeningNote { get; set; }
    public DateTimeOffset OpenedAt { get; set; }
    public string? RosterVersion { get; set; }
    /// <summary>Esta gaveta entra na captura da alcada do cofre (política operacional)?</summary>
    public bool StoreCash { get; set; }
}

/// <summary>
/// One supply or bleed against the session named by SessionId. AmountCents carries no sign, so
/// direction comes only from Kind.
/// </summary>
public sealed class CashMovementRow
{
    public string Id { get; set; } = "";
    public string SessionId { get; set; } = "";
    public string RequestId { get; set; } = "";
    /// <summary>"supply" | "bleed" — o espelho de <c>CashMovement</c> do cliente.</summary>
    public string Kind { get; set; } = "supply";
    public long AmountCents { get; set; }
    public string? Note { get; set; }
    public string CreatedBy { get; set; } = "";
    /// <summary>Login/ator persistido com o movimento.</summary>
    public string CreatedByName { get; set; } = "";
    public DateTimeOffset CreatedAt { get; set; }
}

/// <summary>
/// SkipCount marks a closure without a count; the nullable amounts stay null rather than 0 when
/// they are unknown.
/// </summary>
public sealed class CashClosureRow
{
    public string Id { get; set; } = "";
    public string ClosedBy { get; set; } = "";
    /// <summary>Login/ator persistido com o fechamento.</summary>
    public string ClosedByName { get; set; } = "";
    public DateTimeOffset ClosedAt { get; set; }
    public bool SkipCount { get; set; }
    /// <summary>
    /// Counted minus expected gives the difference: counted 10000 with expected 10250 is short by
    /// 250 cents.
    /// </summary>
    public long? CountedCents { get; set; }
    /// <summary>Numerários contados por pagamento (Nome→centavos).</summary>
    public Dictionary<string, long>? Methods { get; set; }
    public string? Note { get; set; }
    public long? ExpectedCents { get; set; }
    public string? RosterVersion { get; set; }
}

/// <summary>Um pagamento da venda no espelho da central, por id/nome resolvidos.</summary>
public sealed class CashSalePayment
{
    /// <summary>
    /// Either id or name may be unresolved, so both can be null; Method holds the legacy value.
    /// </summary>
    public string? PaymentMethodId { get; set; }
    public string? MethodName { get; set; }
    public long AmountCents { get; set; }
    /// <summary>
    /// Null when the amount received was not reported. For example, received 5000 on an amount of
    /// 4200 gives change 800.
    /// </summary>
    public long? ReceivedCents { get; set; }
    public long ChangeCents { get; set; }
    /// <summary>Campo de método legado.</summary>
    public string Method { get; set; } = "";
}

/// <summary>
/// TotalCents is a separate field, and nothing here checks it against the payments or the Sale
/// text.
/// </summary>
public sealed class CashSaleRow
{
    public string Id { get; set; } = "";
    public string RequestId { get; set; } = "";
    public string SessionId { get; set; } = "";
    public string? DeviceId { get; set; }
    public string CreatedBy { get; set; } = "";
    public DateTimeOffset CreatedAt { get; set; }
    public long TotalCents { get; set; }
    /// <summary>Envelope da venda como enviado pelo terminal (texto exato).</summary>
    public string Sale { get; set; } = "{}";
    public List<CashSalePayment> Payments { get; set; } = [];
}
