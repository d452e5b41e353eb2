using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Payload de entrada de uma venda. Mapeia 1:1 o JSON enviado pelo cliente.
///
/// RequestId é gerado pelo cliente e identifica o pedido. CustomerId é
/// opcional e sempre serializado, mesmo quando null. DiscountCents e Counter
/// ficam null quando o cliente não os envia. OfflineAt marca uma venda
/// registrada offline.
/// </summary>
public sealed record SaleInput(
    string RequestId,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    string? CustomerId,
    IReadOnlyList<SaleItemInput> Items,
    IReadOnlyList<SalePaymentInput> Payments,
    long? DiscountCents = null,
    string? WaiterId = null,
    bool? Counter = null,
    string? OfflineAt = null);
