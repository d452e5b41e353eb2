using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Resultado da mesclagem: o cliente junta os itens das mesas de origem na FICHA
/// VIVA da mesa_destino (mergeWithTable — só se a mesa estiver aberta pro atendente) e
/// cancela as demais; AbsentIds são mesas que já não existem no Status 2 (paga/cancelada/
/// inexistente) — só a FICHA FINANCEIRA delas entra na venda fundida.</summary>
public sealed record TableLinkResult(
    bool Ok,
    string Error,
    List<string>? AbsentIds);

/// <summary>Cliente passa Error ao Callback.accept (toast do app mostra antes do navigate back).</summary>
public sealed record TableCancelResult(
    bool Ok,
    string Error,
    double CanceledQt);

/// <summary>
/// The full ComandeiraConfig travels with the table id, so the quote uses the config the client
/// sent.
/// </summary>
public sealed record TableQuotePrice(
    string TableId,
    ComandeiraConfig Config);
