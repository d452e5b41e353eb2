using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Cobrança por cliente a partir da mesa (convênio/crédito).</summary>
public sealed record TableCreditChargeInput(long CustomerId, double Amount,
    string Mode /* FULL|PARTIAL */, string? Description);
/// <summary>Pré-autorização de cartão para a mesa (<c>POST /api/tables/card-preauth</c>).</summary>
public sealed record TableCardPreauthInput(double? AmountCents);
/// <summary>Baixa de uma conta aberta com meios de pagamento legados.</summary>
public sealed record TableSettleInput(string Payments, string? WaiterCode, double? DiscountCents, bool? NoFiscalNote, double? Tip);
