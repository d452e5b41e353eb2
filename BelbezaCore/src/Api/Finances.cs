using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Fluxo de caixa: compromissos a pagar (contas a pagar) e a receber (contas a receber),
/// com liquidação parcial e multa por atraso.
/// </summary>
/// <param name="Id">Identificador do lançamento.</param>
/// <param name="Kind">Tipo: conta a receber ou conta a pagar.</param>
/// <param name="Status">Situação do lançamento.</param>
/// <param name="Origin">Origem do lançamento.</param>
/// <param name="Description">Descrição do compromisso.</param>
/// <param name="PartyName">Cliente (receber) ou fornecedor (pagar), conforme o tipo.</param>
/// <param name="AmountCents">Valor original do compromisso, em centavos.</param>
/// <param name="PaidCents">Total já liquidado, em centavos.</param>
/// <param name="FeeCents">Multa por atraso aplicada, em centavos.</param>
/// <param name="DueDate">Vencimento.</param>
/// <param name="PaidAt">Data da liquidação, quando houve.</param>
/// <param name="Overdue"><see langword="true"/> quando vencido.</param>
/// <param name="Note">Observação livre.</param>
/// <param name="CreatedAt">Instante de criação.</param>
/// <param name="CreatedByName">Operador que lançou.</param>
/// <param name="CanceledAt">Instante do cancelamento, quando houve.</param>
/// <param name="CanceledByName">Operador que cancelou.</param>
/// <param name="CancelReason">Motivo do cancelamento.</param>
/// <param name="Settlements">Liquidações do lançamento.</param>
public sealed record FinanceEntry(
    string Id, string Kind, string Status, string Origin, string Description,
    string PartyName, long AmountCents, long PaidCents, long FeeCents,
    string DueDate, string PaidAt, bool Overdue, string Note,
    string CreatedAt, string CreatedByName, string CanceledAt,
    string CanceledByName, string CancelReason,
    IReadOnlyList<FinanceSettlement> Settlements)
{
    /// <summary>Saldo em aberto: valor original menos o liquidado.</summary>
    public long BalanceCents => AmountCents - PaidCents;
}

/// <summary>Resumo do fluxo de caixa.</summary>
/// <param name="OpenCents">Soma dos saldos em aberto.</param>
/// <param name="OverdueCents">Soma dos saldos em atraso.</param>
/// <param name="DueSoonCents">Saldos a vencer em breve.</param>
/// <param name="SettledMonthCents">Quanto foi liquidado no mês corrente.</param>
public sealed record FinanceSummary(
    long OpenCents, long OverdueCents, long DueSoonCents, long SettledMonthCents);

/// <summary>Página de lançamentos de contas a pagar/receber.</summary>
/// <param name="Rows">Lançamentos da página.</param>
/// <param name="Next">Próxima página, ou <see langword="null"/> quando esgotado.</param>
/// <param name="Summary">Resumo agregado.</param>
public sealed record FinanceEntryPage(
    IReadOnlyList<FinanceEntryRow> Rows, string? Next, FinanceSummary Summary);

/// <summary>Entrada para lançar um compromisso manual.</summary>
/// <param name="RequestId">Chave de idempotência.</param>
/// <param name="Kind">Tipo: conta a receber ou conta a pagar.</param>
/// <param name="Description">Descrição.</param>
/// <param name="CustomerId">Cliente (receber), opcional.</param>
/// <param name="SupplierId">Fornecedor (pagar), opcional.</param>
/// <param name="AmountCents">Valor, em centavos.</param>
/// <param name="DueDate">Vencimento.</param>
/// <param name="Note">Observação livre.</param>
public sealed record FinanceEntryInput(
    string RequestId, string Kind, string Description,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? CustomerId,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? SupplierId,
    long AmountCents, string DueDate,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? Note);
