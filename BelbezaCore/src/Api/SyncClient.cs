using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Resposta do pareamento. Versão <c>1</c> = API antiga (sem IdR); <c>2</c> = com esquema IdR.</summary>
public sealed record PairResult(int Version, string TenantDocumento, string Serie, long NfceIdrBase);

/// <summary>
/// The context uses Web defaults, so this goes out as camelCase "code"/"pin". A null Pin is dropped
/// from the body rather than sent as null.
/// </summary>
public sealed record OperatorLoginInput(string Code, string? Pin);

/// <summary>
/// Token authenticates the operator's later calls. Role drives what the session may do.
/// </summary>
public sealed record OperatorLoginResult(string Token, string Name, string Role);

/// <summary>Corpo da resposta de erro da API (<c>{ "error": { "code", "message" } }</c>).</summary>
public sealed record ApiErrorBody(ApiErrorDetail? Error);

/// <summary>Identificação da empresa na nuvem — mascarada conforme a sessão: tablet autenticado entrega tudo, operador tudo, desconhecido só a razão social (tela de login).</summary>
/// <param name="LogoUpdatedAt">Quando o logo da empresa mudou por último (ISO-8601) — invalida o cache da imagem.</param>
public sealed record MeCompany(
    string Id,
    string Name,
    string? TradeName,
    string Plan,
    string Role,
    string? Document,
    string? Cnpj,
    string? StateRegistration,
    string? Phone,
    string? Whatsapp,
    string? PostalCode,
    string? Street,
    string? Number,
    string? Complement,
    string? District,
    string? City,
    string? State,
    bool HasLogo,
    string? LogoUpdatedAt);

/// <summary>Dispositivo pareado (tela "Dispositivos conectados").</summary>
/// <param name="Name">Nome do dispositivo; null enquanto não nomeado.</param>
/// <param name="Modules">Módulos vinculados ao dispositivo.</param>
public sealed record MeDevice(
    string Id,
    string? Name,
    IReadOnlyList<string>? Modules);

/// <summary>Resposta de GET /api/sync/me — quem é este tablet/operador/chave (diagnóstico: "Testar credencial").</summary>
/// <param name="Device">Dispositivo pareado; null em sessão de operador/admin.</param>
public sealed record MeInfo(
    MeUser? User,
    MeCompany Company,
    IReadOnlyDictionary<string, ModuleAccess>? Modules,
    IReadOnlyDictionary<string, int>? Limits,
    IReadOnlyList<string>? Permissions,
    long? ExpiresAt,
    MeDevice? Device);

/// <summary>
/// NextSince is the cursor for the next pull. Truncated says more pages remain, so the caller
/// should keep pulling while it is true.
/// </summary>
public sealed record ProductSyncPage(IReadOnlyList<Product> Produtos, long NextSince, bool Truncated);

/// <summary>Configuração efetiva da balança pelo Core (GET /api/hardware/scale/settings, POST /scale/apply). Aceita tanto campos na raiz (resposta da ponte, ver <c>src/Belbeza.Server/Toledo/ToledoHardware.cs</c>) quanto aninhados em <c>saidaConfig</c> (forma do patch de aplicação). Modo auto-determinado pelo Core em <c>src/Belbeza.Core/Scales/ScaleManager.cs</c>: enviaPeso=true + autodetect=true = auto; qualquer outro caso = manual. Quando a ponte está ativa, no formato da ponte (campos na raiz), leitura/gravação só em manual e o link real na sessão vira a origem da verdade para modelo/porta/protocolo.</summary>
public sealed record ScaleCompanySettings
{
    /// <summary>
    /// Every field is nullable and omitted on write when null. A partial settings object therefore
    /// serializes only the fields that were set.
    /// </summary>
    public string? Modelo { get; init; }
    public string? Porta { get; init; }
    public string? Protocolo { get; init; }
    public string? AutomaticModelo { get; init; }
    /// <summary>
    /// EnviaPeso and Autodetect together decide the mode: both true means auto, and any other
    /// combination, null included, means manual.
    /// </summary>
    public bool? EnviaPeso { get; init; }
    public bool? Autodetect { get; init; }
}

/// <summary>Toggles operacionais de PDV vindos do IsPersist no POST /api/movimento (Tomou=1, Simples=1 "Pedido", Receita=1 "Com receita de farmácia"). Mesmos default false quando ausente do snapshot cacheado (<c>SyncPull.SaveToCache</c>).</summary>
public sealed record SaleSettings(bool TableMode, bool SimpleOrder, bool PharmacyPrescription);

/// <summary>
/// Each item asks for the thumbnail of one product, keyed by its barcode plus optional group and
/// subgroup.
/// </summary>
public sealed record ThumbsRequest(IReadOnlyList<ThumbItem> Items);

/// <summary>
/// Keyed by the requested barcode. Barcodes with no thumbnail may simply be missing from the map.
/// </summary>
public sealed record ThumbsResponse(IReadOnlyDictionary<string, string> Thumbs);

/// <param name="DividasRefinanciadas">Chave da renegociacao de divida (PK de crediario_renegociacoes): marca os titulos quitados como 'R' e cria o titulo novo UnificarDH no mesmo POST.</param>
/// <param name="ChildSales">Lista de vendas-filhas quitadas pelo pagamento consolidado desta venda-mae.</param>
public sealed record SaleInput(
    string Cliente,                                  // Nome (Nome="000" = consumidor final)
    string? ClienteCpf,                              // CPF da venda
    string? ClienteEmail,                            // Email do cliente
    string? ClienteTelefone,                         // Telefone1 do cliente
    decimal Subtotal,
    decimal Desconto,                                // desconto total (Erp_Sangria.Desconto)
    decimal DescontoPercentual,
    decimal Total,                                   // Venda = total com desconto
    string Formas,                                   // detalhe das formas (Formas)
    string FormaEco, string FormaDeb, string FormaCre, string FormaDin, string FormaChq, // colunas da linha-resumo
    decimal TaxaEco, decimal ValorEco,
    decimal ValorDinheiro, decimal ValorTroco, decimal? DinheiroRecebido,
    decimal ValorDebito, decimal ValorCredito, decimal ValorChqPre,
    decimal Acrescimo, decimal ValorJuros, decimal ValorCrediario,
    string? Obs, string? Observacao,
    decimal FatorTotal, decimal FatorJuros,
    int Tomou, int Simples, int Receita,             // flags do modal "Venda realizada" (Tomou/Simples/Receita)
    string Data, string Vendedor, string Lote, string? Cancelado, string? CanceladoObs,
    string? Origem, string? PdvId,                   // Origem: 'Caixa' (venda local) | 'Balcao' (PDV de Balanca)
    int Ppf,                                         // Parcelamento sem juros: 1 = lancar crediario em 1/N sem juros
    int Pjuros,                                      // Parcelamento com juros: 1 = lancar crediario em 1/N com juros
    int Pbalcao,                                     // Pagamento Balcao: 1 = marcar todo o crediario ja na criacao
    string? TemporaryId,
    IReadOnlyList<SaleItem> Itens,
    IReadOnlyList<SalePayment>? Pagamentos = null,
    string? DividasRefinanciadas = null,
    IReadOnlyList<CashierChildSale>? ChildSales = null);

/// <summary>Cabeçalho de físico vendido (Erp_Sangria) — devolvido por GET /api/movimento/ideidr e usado em cancelamento/emissão de NFC-e.</summary>
/// <param name="Cancelado">Flag do cabeçalho (<c>Erp_Sangria.Cancelado</c>): <c>null</c> = venda ativa; não nulo = cancelada.</param>
public sealed record Sale(int IdR, string ControleId, string? PdvId, decimal FatorTotal, decimal FatorJuros, string? Chave = null, string? Cancelado = null);

/// <summary>
/// Codigo and Erro carry a failure alongside an empty or partial Vendas. Check them before trusting
/// the list. Page starts at 1.
/// </summary>
public sealed record SalePage(
    IReadOnlyList<Sale> Vendas,
    int? Codigo = null,
    string? Erro = null,
    int Total = 0,
    int Page = 1,
    int PageSize = 30,
    int TotalPages = 1);

/// <summary>
/// Needs the same FatorTotal and FatorJuros as the sale being cancelled. Data and ClienteChave
/// default to null, so under the context's WhenWritingNull setting they are left out of the request
/// body when not set.
/// </summary>
public sealed record SaleCancelInput(
    int IdR,                                         // Erp_Sangria.IdR
    string ControleId,                               // Erp_CancelamentoMov.ControleId
    string? PdvId,                                   // conferência Erp_Sangria.PdvId
    string Operador,                                 // Erp_CancelamentoMov.Nome
    string Codi,                                     // código do operador/PDV
    string Motivo,                                   // Erp_CancelamentoMov.Justificativa
    decimal FatorTotal,                              // igual à venda (reestorno de estoque)
    decimal FatorJuros,
    string? Data = null,                             // ISO; normalmente gerada no Core
    string? ClienteChave = null);                    // Erp_Sangria.Cliente = PK de Erp_Clientes

/// <summary>Resultado do cancelamento de venda no Legado.</summary>
public sealed record SaleCancelResult(bool Ok, string? ControleId, string? Error, string? Codigo = null, string? Justificativa = null, SaleCancelNfceInfo? Nfce = null);

/// <summary>Input do fluxo de sinal de cancelamento fiscal — POST <c>/api/movimento/cancelpendenfce</c>. <c>Acao</c> ∈ {PENDENTE, CANCELADO, DEVIDO_VALIDADE, RECUSADO}.</summary>
public sealed record NfceEmitInput(int IdR, string Acao, string? ChaveAcesso = null, string? Protocolo = null, string? Xml = null, decimal? ValorNfce = null, string? Erro = null);

/// <summary>Body vazio do POST de scan de notas.</summary>
public sealed record EmptyInput;

/// <summary>Snapshot de sangria de NFC-e do período devolvido por GET /api/NfceConsultas/{ano}/{mes}/{dia}.</summary>
public sealed record NfceSummary(
    long IdSangria,
    string ControleId,
    string? PdvId,
    string Data,
    decimal Total,
    string Formas,
    string? ClienteChave,
    string? Cnpj,
    string? Nome,
    string? Email,
    string? Telefone,
    string Cancelado,
    string CanceladoObs);

/// <summary>DANFE da NFC-e de uma venda para o balcão imprimir — GET /api/movimento/danfe query { idr }, servido como PNG base64. anonymous=true quando a venda foi gerada com a identificação de consumidor pulada — o cupom omite o CPF.</summary>
public sealed record Danfe(bool Anonymous, string Title, string PngBase64);

/// <summary>
/// When the page fields are absent in the response, they fall back to page 1 of 1, size 30, total
/// 0.
/// </summary>
public sealed record CustomerPickerPage(
    IReadOnlyList<Customer> Customers,
    int Page = 1,
    int PageSize = 30,
    int Total = 0,
    int TotalPages = 1);

/// <summary>
/// A null Limite is left out of the JSON body entirely, because the context ignores nulls when
/// writing.
/// </summary>
public sealed record CreditLimitInput(decimal? Limite);

/// <summary>
/// A minimal acknowledgement for endpoints that return only success or failure.
/// </summary>
public sealed record OkResult(bool Ok);

/// <summary>
/// Disponivel is sent as its own field next to Limite and Usado. Read it as given and don't
/// recompute it here, for example Limite 500 and Usado 120 gives 380.
/// </summary>
public sealed record CustomerCredit(bool Pode, decimal Limite, decimal Usado, decimal Disponivel);

/// <summary>
/// Open and PlannerActive are nullable, so an absent flag stays null rather than false. Callers
/// must handle the three states.
/// </summary>
public sealed record CashOverview(bool? Open, bool? PlannerActive, CashSession? Session = null, string? StartedAt = null);

/// <summary>
/// Every totals field defaults to zero, so a response that leaves out a payment bucket reads as 0,
/// not as missing. Only Abertura and Codigo stay null when absent. A consumer can't tell "no
/// movement" apart from "not reported".
/// </summary>
public sealed record CashSession(
    int Caixa,
    decimal Saldo,
    string? Operador = null,
    int? Codigo = null,
    decimal? Abertura = null,
    decimal Dinheiro = 0,
    decimal Debito = 0,
    decimal Credito = 0,
    decimal Cheque = 0,
    decimal Crediario = 0,
    decimal Pix = 0,
    decimal Depositos = 0,
    decimal Totalizador = 0,
    decimal Sangria = 0,
    decimal Estorno = 0,
    decimal Sincronizado = 0,
    decimal Outros1 = 0,
    decimal Outros2 = 0,
    decimal Saque = 0,
    decimal SupriMovimentado = 0,
    decimal SangriaMovimentada = 0,
    decimal Dia = 0,
    decimal Semana = 0,
    decimal Mes = 0,
    int Vendas = 0,
    string? Mensagem = null,
    string? Encerramento = null);

/// <summary>
/// Movement and Balance are totals across all sectors in the list.
/// </summary>
public sealed record CashSessionPage(IReadOnlyList<CashSession> Sectors, decimal Movement, decimal Balance);

/// <summary>
/// Both fields are optional. Send them only when carrying the previous register and balance into
/// the new session.
/// </summary>
public sealed record CashOpenInput(int? CaixaAnterior = null, decimal? SaldoAnterior = null);

/// <summary>
/// Tipo selects the kind of movement. Valor is the amount, and Obs is dropped from the body when
/// null.
/// </summary>
public sealed record CashMovementInput(string Tipo, decimal Valor, string? Obs = null);

/// <summary>
/// Tipo selects how the register is closed, and Valor is the amount declared.
/// </summary>
public sealed record CashCloseInput(string Tipo, decimal Valor);

/// <summary>
/// FileSize is in bytes, to check the download against. Notes may be absent.
/// </summary>
public sealed record ReleaseInfo(string Version, string? Notes, string DownloadUrl, long FileSize);

/// <summary>Resposta de GET /api/dashboard — espelha a <c>DashboardData</c> do plugin.</summary>
public sealed record DashboardData(
    decimal Total,
    decimal TotalDia,
    decimal TotalSemana,
    decimal TotalMes,
    decimal TotalMesAnterior,
    decimal TotalVenda,
    int TotalClienteCD,
    int TotalCliente,
    IReadOnlyDictionary<string, decimal>? VendasPorDia = null,
    IReadOnlyList<DashboardReceber>? AReceber = null,
    IReadOnlyList<DashboardAniversariante>? Aniversariantes = null,
    IReadOnlyList<DashboardProdutoVendido>? ProdutosMaisVendidos = null);

/// <summary>
/// Same paging defaults as the other pages: page 1, size 30, one page when absent.
/// </summary>
public sealed record PartyPage(IReadOnlyList<Party> Registers, int Page = 1, int PageSize = 30, int Total = 0, int TotalPages = 1);

/// <summary>
/// Inserted, Existing and Invalid count rows by outcome. Skipped lists the rows not imported. Ok
/// false with Error set means the whole import failed.
/// </summary>
public sealed record CnpjImportResult(
    bool Ok,
    string? File = null,
    int Inserted = 0,
    int Existing = 0,
    int Invalid = 0,
    IReadOnlyList<CnpjImportSkip>? Skipped = null,
    string? Error = null);

/// <summary>
/// The optional fields are omitted from the body when null, so the server applies its own defaults
/// for them.
/// </summary>
public sealed record CnpjImportInput(
    IReadOnlyList<CnpjImportRow> Rows,
    string? FileName = null,
    string? Modulo = null,
    bool? Simples = null,
    string? Fonte = null);

/// <summary>
/// Only PostalCode is guaranteed. Any address part may be missing from the lookup.
/// </summary>
public sealed record CepInfo(string PostalCode, string? Street, string? District, string? City, string? State);

/// <summary>
/// Four switches for table service, read as one settings block.
/// </summary>
public sealed record TableSettings(bool Mode, bool Service, bool CloseTable, bool DividePayment);

/// <summary>
/// Same paging defaults as the other pages.
/// </summary>
public sealed record StockPage(IReadOnlyList<StockRow> Rows, int Page = 1, int PageSize = 30, int Total = 0, int TotalPages = 1);

/// <summary>
/// Totals is nullable and defaults to null. A page can come without aggregate totals.
/// </summary>
public sealed record StockMovementPage(
    IReadOnlyList<StockMovement> Registers,
    int Page = 1,
    int PageSize = 30,
    int Total = 0,
    int TotalPages = 1,
    StockMovementTotals? Totals = null);

/// <summary>
/// Id and Code identify the movement that was recorded. Message is text meant for the user.
/// </summary>
public sealed record StockMovementResult(int Id, string Code, string Message);

/// <summary>
/// Exhausted and Recovered describe how far a paged scan got. Warning is set only when the result
/// may be incomplete, so a non-null Warning means the list should not be treated as final.
/// </summary>
public sealed record PurchasePage(
    IReadOnlyList<Purchase> Compras,
    int MaxPages = 0,
    bool Exhausted = false,
    int Recovered = 0,
    string? Warning = null);

/// <summary>
/// Bills is nullable, so metrics may be absent while Entries is still filled. Total counts all
/// entries, not just this page.
/// </summary>
public sealed record FinanceEntryPage(BillMetrics? Bills, IReadOnlyList<FinanceEntry> Entries, int Total, int Page, int PageSize);

/// <summary>
/// Average and Units come as server-computed values next to Total and Transactions.
/// </summary>
public sealed record SalesReport(
    decimal Total,
    int Transactions,
    decimal Average,
    int Units,
    decimal Sangria,
    IReadOnlyList<SalesReportPayment> Payments,
    IReadOnlyList<SalesReportResponsible> Responsibles,
    IReadOnlyList<SalesReportTop> Top,
    IReadOnlyList<SalesReportPoint> Chart);

/// <summary>
/// Resolved is null when no account matches the waiter lookup.
/// </summary>
public sealed record TableWaiterResolved(TableAccount? Resolved);
