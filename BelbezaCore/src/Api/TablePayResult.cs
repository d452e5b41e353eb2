
namespace Belbeza.Core.Api;

/// <summary>Faturamento da mesa: conta encerrada, venda gerada e, se houve, o sinal aplicado.</summary>
public sealed record TablePayResult(TableAccount Account, Sale Sale, TableDeposit? Deposit, bool Offline = false, string? Message = null);
