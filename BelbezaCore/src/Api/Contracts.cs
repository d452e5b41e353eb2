#pragma warning disable IDE1006 // nomes dos campos ficam em camelCase, igual ao JSON da API

using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Entrada da pareação — code gerado no painel admin.</summary>
public sealed record PairRequest(string Code);

/// <summary>Token de longa vida do app + dados da empresa contra a qual foi pareado.</summary>
public sealed record PairResult(
    string Token,
    string CompanyId,
    string CompanyName,
    int ScalePrecision,
    int Version);

/// <summary>
/// DeviceName comes from the client. Only the credentials take part in the login itself.
/// </summary>
public sealed record OperatorLoginInput(
    string Username,
    string Password,
    string DeviceName);

/// <summary>
/// SaleNumberWidth and OperatorRole come only from operator login. PairResult has neither, so code
/// shared by both flows cannot assume these fields exist.
/// </summary>
public sealed record OperatorLoginResult(
    string Token,
    string CompanyId,
    string CompanyName,
    int ScalePrecision,
    int SaleNumberWidth,
    int Version,
    string EmployeeId,
    string OperatorName,
    int OperatorRole);

public sealed record ApiErrorBody(string error);

/// <summary>GET /api/me — resolve o token na entidade login (companyId, qual aparelho —
/// garçom tablet ou escala PC) e o nome do funcionário dono.</summary>
public sealed record MeInfo(
    string Device,
    string CompanyId,
    string? EmployeeId,
    string? OperatorName,
    string CompanyName,
    int ScalePrecision);

/// <summary>GET /api/company — dados mínimos da empresa do login: nome + balança.</summary>
public sealed record MeCompany(
    string CompanyName,
    int ScalePrecision);

/// <summary>Página do sync delta (cursor ts:rowid).</summary>
public sealed record ProductSyncPage(
    int Version,
    string Cursor,
    bool HasMore,
    int Stale,
    List<ProductCategorySync> Categories);

/// <summary>Config de balança da empresa — mergeada no modo caixa PESO (precisão),
/// puxada pelo app a cada ~8s quando o caixa abre.</summary>
public sealed record ScaleCompanySettings(
    int Precision);

/// <summary>GET /api/sale-settings — toggle PDV 2.0 + métodos de pagamento; o WebView do
/// PDV consome para decidir o layout e popular os botões de pagamento.</summary>
public sealed record SaleSettings(
    List<PaymentMethodConfig> PaymentMethods,
    int Pdv2,
    int ShowCaixa,
    int ShowBarra,
    int ShowObs,
    int ShowComanda,
    int ShowDesc,
    int ShowPdv2Two,
    int ShowPendentes,
    int ShowComPaga,
    int ShowComPagas,
    int ShowComPendentes,
    int ComViewCompact,
    int ComShowList,
    int ComShowSummaries,
    int ComShowPostit,
    int ComShowBtns,
    int ComShowMetrics,
    int ShowComDiaAnt,
    int PdvTitular,
    int PdvCliente,
    int PdvVendedor,
    int PdvSalvar,
    int PdvParcial,
    int ShowMesas,
    int ShowCancelTable,
    int ShowMesasDetails,
    int ShowMesasAbertas,
    int ShowMesasPagas,
    int ShowMesasPendentes,
    int ShowMesasSplit,
    string ObsButtonText);

/// <summary>Sessão persistente de uma seção de vendas remota (oficial/gorjeta — o mesmo
/// módulo/UI do PDV 2.0, com stationId próprio e oficial ligado). O token fica na URL (?=)
/// pra que "Atualizar" do WebView não recarregue como aparelho sem sessão; cookie HttpOnly
/// (opaco, SameSite=Strict) é o apoio e carrega no navigate do openUrl externo.</summary>
public sealed record ThumbsRequest(
    string Section,
    string? TableId = null);

/// <summary>
/// CookieName and ThumbsUrl are returned together, so the client gets both the cookie name and the
/// URL that carries the token.
/// </summary>
public sealed record ThumbsResponse(
    string CookieName,
    string ThumbsUrl);

/// <summary>
/// Deserialization goes through this constructor. Any property missing from the request body takes
/// the default written here. For example, a body without sellerName is recorded as "Caixa", and one
/// without subtotalCents is recorded with 0. Number and Payments may be null, and Official stays
/// null unless the client sends it. All money values are whole cents in a long.
/// </summary>
public sealed record SaleInput(
    string Id,
    long? Number,
    List<SaleItem> Items,
    List<PaymentSplit>? Payments,
    string? CustomerId = null,
    long SubtotalCents = 0,
    long DiscountCents = 0,
    long ChangeCents = 0,
    string? DiscountType = null,
    string? DiscountLabel = null,
    string? DiscountActor = null,
    long DiscountActorId = 0,
    string? DiscountActorName = null,
    string SellerName = "Caixa",
    bool? Official = null,
    long ServiceCents = 0,
    int Waiter = 0);

/// <summary>Venda gravada na empresa (espelho do Venda do desktop; campos enxutos).</summary>
public sealed record Sale(
    string Id,
    long Number,
    long EmittedAt,
    long Cents,
    string Payment,
    List<SalePayment> Payments,
    bool Cancelled,
    string SellerName,
    string? Client);

/// <summary>
/// Error is optional, so it appears in the body only when it is set. The list and cursor are still
/// present even when Error is set.
/// </summary>
public sealed record SalePage(
    List<Sale> Sales,
    string Cursor,
    bool HasMore,
    string? Error = null);

/// <summary>Cancelamento direto pelo PDV online (senha do admin) ou pelo painel (sem senha).</summary>
public sealed record SaleCancelInput(
    string SaleId,
    string? Password,
    string Justification);

/// <summary>
/// Error is null on success, so it is left out of the JSON and only Ok is written.
/// </summary>
public sealed record SaleCancelResult(bool Ok, string? Error);

/// <summary>Emissão/cancelamento/inutilização da NFC-e. response é o JSON da Sefaz (acksec/
/// xml) — passa direto pro nfce.js (@require do ZERO; shape validado contra o fonte).
/// Cancel/inutilize mandam response nulo: os métodos da Fiscal no ZERO usam o saleId salvo
/// pela NFC-e, e o método sem argumento só atualiza o status (Problemas 12/13).</summary>
public sealed record NfceEmitInput(
    string SaleId,
    long CreatedAt,
    string Method,
    System.Text.Json.JsonElement? Response,
    long Demo = 0);

/// <summary>
/// A record with no members reads and writes as {}. It lets endpoints with no arguments still bind
/// a typed JSON body through this context.
/// </summary>
public sealed record EmptyInput;

/// <summary>
/// The three last counters are separate totals. They are not a breakdown of SynchronizedCount.
/// </summary>
public sealed record NfceSummary(
    bool IssuedToday,
    bool IssuedYesterday,
    long SynchronizedCount,
    long NotSynchronizedCount,
    long PendingSynchronizeCount,
    long InvalidatedCount);

/// <summary>
/// FiscalXml and CompanyXml are omitted from the JSON when null, so a sale without fiscal data
/// still produces a Danfe with only the sale.
/// </summary>
public sealed record Danfe(
    Sale Sale,
    string? FiscalXml,
    string? CompanyXml);

/// <summary>Escolhedor de cliente do PDV — projeção pequena (uma linha por carregamento) pra
/// cadastros com dezenas de milhares de clientes, com filtro de tipo servidor-side.</summary>
public sealed record CustomerPickerPage(
    List<Party> Customers,
    string Cursor,
    bool HasMore);

/// <summary>Crédito em compra a prazo do cliente num período: total das vendas e o que já foi
/// recebido (Σ timesPaid) — o cálculo é o do SaleCreditTotal do app.</summary>
public sealed record CustomerCredit(
    long TotalCents,
    long PaidCents);

/// <summary>Estado do caixa pro painel remoto: só aberto, o aberto com número, turno e os
/// vendedores ativos (o caixa escolhe quem fica à frente do caixa — a identidade da venda).</summary>
public sealed record CashOverview(
    bool Open,
    CashSession? Session,
    long SaleNumberNext,
    List<TableWaiter> Sellers);

/// <summary>
/// The amounts are whole cents. ClosedAt, FirstSale and LastSale are plain longs with no null form,
/// so a session that is still open can only report a numeric value here.
/// </summary>
public sealed record CashSession(
    string Id,
    int Number,
    long OpenedAt,
    long ClosedAt,
    long OpeningCents,
    long SalesCents,
    long SuppliesCents,
    long RemovalsCents,
    long ClosingCents,
    string OpeningDescription,
    string ClosingDescription,
    string Console,
    string Operator,
    long FirstSale,
    long LastSale);

/// <summary>
/// Cursor and HasMore follow the same paging contract as the other *Page records.
/// </summary>
public sealed record CashSessionPage(
    List<CashSession> Sessions,
    string Cursor,
    bool HasMore);

/// <summary>
/// OpeningCents is whole cents. Operator is free text taken from the client.
/// </summary>
public sealed record CashOpenInput(
    long OpeningCents,
    string Description,
    string Operator);

/// <summary>
/// The sign or kind of the movement is not carried here. Which endpoint receives the body decides
/// whether it is a supply or a removal.
/// </summary>
public sealed record CashMovementInput(
    string SessionId,
    long Cents,
    string Description);

/// <summary>
/// SessionId must refer to the session being closed. ClosingCents is the counted amount in whole
/// cents.
/// </summary>
public sealed record CashCloseInput(
    string SessionId,
    long ClosingCents,
    string Description);

/// <summary>Informe de versão do aparelho: o cliente lê este JSON (GitHub), compara com o
/// VersionName embutido e, se maior, oferece baixar o Url.</summary>
public sealed record ReleaseInfo(
    string VersionName,
    long VersionCode,
    string Url,
    string Notes,
    int Mandatory);

/// <summary>Dashboard da seção Resumo: cards do dia (vendas, atendimentos, ticket médio,
/// promoções ativas — " (N categoria)" só quando > 0), badges de envio fiscal e a tabela por
/// vendedor (nome, n.º canceladas, valor total + contador, conta o turno que modera
/// <c>S.Cancell</c>).</summary>
public sealed record DashboardData(
    int Sales,
    string Attendance,
    string Sales2,    // card "Vendas" dividido em Caixa/Garçom: " (N garçom)" só quando > 0
    string Avg,
    string Promotions,
    int Nfce,
    int NfceErr,
    DashboardSeller[] Sellers);

/// <summary>Parceiro do ZERO (tela Parceiros): clientes, fornecedores e transportadoras — a
/// empresa pode ser mais de uma ao mesmo tempo. Identidade por string estável (rowid como
/// string, como os demais ids do ZERO) — é o id que viaja na venda (ClientId), no cheque e na
/// NFC-e, pra que renomear um cliente não desassocie o histórico (mesmo gancho do estoque). Os
/// extras (limite de crédito, observação) já existem na tabela do ZERO; tags e o flag fiscal
/// (NFC-e/CFe por parceiro) são colunas próprias ignoradas pelo desktop.</summary>
public sealed record PartyPage(
    List<Party> Parties,
    string Cursor,
    bool HasMore,
    string? Error = null);

/// <summary>
/// The three role flags are independent, so one party can be a customer and a supplier at the same
/// time. Tags is left out of the JSON when null.
/// </summary>
public sealed record Party(
    string Id,
    string Name,
    string Document,
    string Phone,
    bool Cliente,
    bool Fornecedor,
    bool Transportadora,
    long CreditLimitCents,
    string Note,
    string? Tags,
    int FiscalFlag);

/// <summary>Entrada pra cadastrar/editar — id null = criar; document null em edição = mantém
/// o atual (CNPJ tem tela dedicada). Ao editar, o mapeador só mexe nas propriedades do ZERO já
/// mapeadas (product.df-mapping.json verificado byte a byte — nunca toca as demais, nem as de
/// btw linkado). flags null em edição = mantém os atuais; ao criar sempre marca ao menos
/// cliente (o default das colunas do ZERO). FiscalFlag vai nas colunas ativo/cliente/
/// fornecedor/transportadora da mesma propriedade PartyFiscal do desktop — é o que aparece como
/// NFC-e (0x800) / CFe (0) / NFC-e + CFe (0xC00) na tela de cadastro, então o mesmo campo
/// alimenta os dois.</summary>
public sealed record PartyInput(
    string? Id,
    string Name,
    string? Document,
    string Phone,
    bool? Cliente,
    bool? Fornecedor,
    bool? Transportadora,
    long CreditLimitCents,
    string Note,
    string? Tags,
    int? FiscalFlag);

/// <summary>CNPJ pesquisado online (aba [Online] do tablet) pronto pra abrir o cadastro —
/// preenche o form com dados da Receita, sem precisar digitar o CNPJ.</summary>
public sealed record CnpjImportResult(
    string Name,
    string Phone);

/// <summary>
/// Document is the CNPJ to look up, passed in whatever form the client typed.
/// </summary>
public sealed record CnpjImportInput(
    string Document);

/// <summary>CEP pesquisado online pra autopreencher o endereço: HTTPS BrasilAPI v2. Logradouro
/// vai pro nome, o resto pra nota (mesmo padrão do CNPJ v1 — ZERO não tem colunas de rua no
/// customer/provider, só name/note).</summary>
public sealed record CepInfo(
    string Name,
    string Note);

/// <summary>
/// This sets only the credit limit, in whole cents, for the party with that Id.
/// </summary>
public sealed record CreditLimitInput(string Id, long CreditLimitCents);

/// <summary>
/// This is the generic success body for endpoints that return nothing else.
/// </summary>
public sealed record OkResult(bool Ok);

/// <summary>Modo de mesas da empresa (config individual): v1 = lançar do menu do terminal/
/// tablet (só torra, sem item) — perfil atual; v2 = mesa 2.0, o tablet lança itens do celular
/// no waiter.js do ZERO, o PC/gorjeta do tablet exibe a conta viva (polling).</summary>
public sealed record TableSettings(string Mode);

/// <summary>Página do estoque (uma linha por produto ativo) — cursor opaco do app.</summary>
public sealed record StockPage(
    List<StockRow> Products,
    string Cursor,
    bool HasMore);

/// <summary>
/// Balance, Min and Max are doubles because stock can be fractional, as with weighed goods. The
/// money fields are whole cents.
/// </summary>
public sealed record StockRow(
    string ProductId,
    double Balance,
    int AlertType,
    double Min,
    double Max,
    long StockCents,
    long SaleCents,
    long CostCents);

/// <summary>Histórico (kardex) de movimentações de um produto — cursor por data decrescente.</summary>
public sealed record StockMovementPage(
    List<StockMovementEntry> Entries,
    string Cursor,
    bool HasMore,
    double Balance);

/// <summary>
/// Quantity is a double, so fractional movements are allowed. CostCents is whole cents.
/// </summary>
public sealed record StockMovementInput(
    string ProductId,
    long Date,
    int Kind,
    double Quantity,
    long CostCents,
    string Description);

/// <summary>
/// Balance is the product balance returned after the movement. Error is omitted when null.
/// </summary>
public sealed record StockMovementResult(
    bool Ok,
    double Balance,
    string? Error = null);

/// <summary>Estoque mínimo (só MinQty — unidade, conforme o alert do produto).</summary>
public sealed record StockMinInput(
    string ProductId,
    double Min);

/// <summary>Página das compras (cursor opaco do <c>Purchase.List</c> do ZERO, já reverso — mais
/// recente primeiro). <c>Error</c> vai no corpo da 200 quando a leitura falha de verdade — é o
/// único jeito de o app distinguir "compra do dia bruxuleou" de "o banco saiu do ar", porque o
/// WebView não expõe o status HTTP das respostas do JS bridge (mensagens stale no canal, mas o
/// body chega certo); o @require api.* de /purchases.</summary>
public sealed record PurchasePage(
    List<Purchase> Purchases,
    string Cursor,
    bool HasMore,
    string? Error = null);

/// <summary>Uma compra a prazo com os itens inline — shape do <c>Purchase</c> do ZERO: <c>Cost</c>
/// em REAIS (o app converte pra centavos no parse), <c>PerUnit</c> só informativo (CostCents é a
/// soma dos itens), <c>Status</c> pt, <c>Number</c> do agregador (zera ao virar o mês) —
/// <c>CustomText</c> leva a nota digitada na entrada.</summary>
public sealed record Purchase(
    string? Id,
    long Number,
    long Date,
    string ProviderId,
    List<PurchaseItem> Items,
    long CostCents,
    string Status,
    string? Invoice,
    string CustomText,
    long CancelledAt,
    long ReceivedAt,
    string? CancelType,
    string? CancelReason,
    string? OperatorLogin);

/// <summary>Compra gravada pelo app — sempre a prazo com contas a pagar vinculadas (a baixa da
/// compra À VISTA e o "último lote" não passam por aqui — produto e estoque ficam DEPOIS pelos
/// botões de /products e /inventory). <c>Providers</c> lista os ids dos fornecedores escolhidos
/// ("separar por filial"): 1 id = uma compra + 1 título com o valor todo; 2+ = uma
/// compra + 1 título POR fornecedor, cada um com seu quinhão proporcional (último ajustado
/// pra as parcelas fecharem o CostCents — PurchaseFinanceSplit). <c>OperatorLogin</c> é o login
/// do operador logado (entrada manual no app, igual ao "Informado por" da tela de Estoque) —
/// gravado em Purchase.OperatorLogin do ZERO como a auditoria do desktop mostra.
/// Inteiro obedece `Option Strict Off`; `Parcels`/`Payment` ficam null — viram à vista.</summary>
public sealed record PurchaseInput(
    string ProviderId,
    long CostCents,
    List<PurchaseItem>? Items,
    List<string>? Providers,
    long Date,
    string? Invoice,
    string CustomText,
    string? OperatorLogin,
    List<FinanceParcelInput>? Parcels,
    FinancePaymentInfo? Payment);

/// <summary>Página de lançamentos financeiros do ZERO — modo <c>Financial.List</c> (visão das
/// contas sem parcelamento de compra à prazo: cada título [À Receber]/[À Pagar] vira 1 linha,
/// valor = Value[0]-ValueCancelled). <c>Pay</c> 0=a receber, 1=a pagar.</summary>
public sealed record FinanceEntryPage(
    List<FinanceEntry> Entries,
    string Cursor,
    bool HasMore,
    string? Error = null);

/// <summary>
/// CostCents and CancelledCents are reported separately. The open value is CostCents minus
/// CancelledCents, for example 10000 - 2500 = 7500. DueDate is a string here, while
/// FinanceEntryInput takes it as a long.
/// </summary>
public sealed record FinanceEntry(
    string Id,
    long Date,
    string? DueDate,
    string Description,
    long CostCents,
    long CancelledCents,
    int Pay,
    string? PartyId,
    bool Paid,
    string? Invoice);

/// <summary>Lançamento financeiro avulso (sem venda nem compra) — título à receber (Pay=0) ou a
/// pagar (Pay=1). Como o <c>Payment.Encapsulate</c> do desktop não aceita Order=0 na 1ª
/// parcela (descarta silenciosamente quando <c>Payments()</c> já tem alguma a mais) e o
/// <c>AddPayment</c> atualiza Value[0]+Date mas NÃO as colunas Original (deixa [0] intacta),
/// o api.finance[-entries] cria Systems na mão e atualiza as duas tabelas pra a parcela única
/// aparecer como o ÚNICO histórico em /validate-balance.</summary>
public sealed record FinanceEntryInput(
    int Pay,
    string Description,
    long CostCents,
    long Date,
    long DueDate,
    string? PartyId,
    string? Invoice);

/// <summary>Entrada de liquidação — <c>Status</c> 1=Pago, 2=Recebimento (mantém Associated
/// como está, caso a balança ou o desktop tenham criado um lançamento espelho/duplo). Cancel
/// = false opcional (qualquer valor != true = pagar — sem null porque o app manda sempre).</summary>
public sealed record SettlementInput(
    string TransactionId,
    long PaidCents,
    long PaidDate,
    int Status,
    string PaidDescription,
    bool? Cancel);

/// <summary>Entrada de cancelar um lançamento financeiro (modo Financial.Cancel do ZERO) —
/// Reason é a justificativa igual à do cancelamento de venda (PDV online).</summary>
public sealed record EntryCancelInput(
    string Id,
    string Reason);

/// <summary>Relatório de vendas — agregado das vendas do período (mesmo filtro do painel: data,
/// canal de emissão e "incluir bloqueadas/pendentes"). Cartões: Vendas/Valor/Ticket + bruto,
/// Descontos, Serviços e Juros (pago− subtotal). Achatado em linha no mobile; porta no desktop.</summary>
public sealed record SalesReport(
    long Count,
    long ValueCents,
    long AvgCents,
    long ItemCount,
    long DiscountCents,
    long ServiceCents,
    long PaidCents,
    System.Collections.Generic.List<ReportSeller> Sellers,
    System.Collections.Generic.List<ReportMethod> Methods,
    System.Collections.Generic.List<ReportProduct> Products);

/// <summary>
/// ValueCents is whole cents summed per seller, alongside Count.
/// </summary>
public sealed record ReportSeller(string Name, long Count, long ValueCents);
/// <summary>
/// Name is nullable, so WhenWritingNull omits it from the JSON when there is no display name.
/// Method is always written.
/// </summary>
public sealed record ReportMethod(string Method, int Payments, long AmountCents, string? Name = null)
{
    /// <summary>
    /// This get-only property is serialized too, as "label". It falls back to Method, so the client
    /// always has text to show. For example, Method "pix" with no Name gives Label "pix".
    /// </summary>
    public string Label => Name ?? Method;
}
/// <summary>
/// ProductId may be null, and is then omitted, for lines without a catalog product. Description
/// identifies the line in that case.
/// </summary>
public sealed record ReportProduct(string? ProductId, string Description, double Quantity, long RevenueCents);

/// <summary>Config móvel de comanda: o que o app do garçom mostra e lança — lido do config
/// geral do Checker.pdv (box 0/key NULL); defaults = comportamento atual (tudo mostrado).
/// Pessoa leva os campos de consumidor — quando ChefeIdent está em COMANDAS PESSOAIS (2) eles
/// são obrigatórios no /tables/ticket (Problemas 18+20).</summary>
public sealed record ComandeiraConfig(
    bool ShowObs,
    bool ShowCustomer,
    bool ShowPizza,
    bool QuotePrice,
    bool ShowAcai,
    bool ShowSorvete,
    bool ShowBurger,
    bool ChefeObrigatoria,
    bool Pessoa,
    ObservationCatalog Observations);

/// <summary>Pedido da comanda ao chefe (KDS): itens da comanda (nomes resolvidos, o KDS não
/// tem o catálogo) + repeticoes = cópias do papel (2ª via; cancelados saem riscados).</summary>
public sealed record ComandeiraTicketInput(
    string TableId,
    string Number,
    string TableName,
    List<SaleItem> Ticket,
    int Waiter,
    int Station,
    string? Printer = null,
    int Repeticoes = 0,
    string Customer = "");

/// <summary>
/// Kds is nullable and is dropped from the JSON when null. Error is always a string, and Printer
/// defaults to an empty string.
/// </summary>
public sealed record ComandeiraTicketResult(
    bool Ok,
    List<string>? Kds,
    string Error,
    string Printer = "");

/// <summary>
/// Identifiers is a list of decimal, so JSON numbers keep their exact decimal value when read.
/// Troco is an int, not a bool.
/// </summary>
public sealed record PaymentMethodConfig(
    string Key,
    string Label,
    string Color,
    int Position,
    long Identifier,
    List<decimal> Identifiers,
    int Troco);

/// <summary>Mesa com a conta viva do desktop (open carry o Table inteiro; sales a venda por mesa).</summary>
public sealed record TableLive(
    string Empresa,
    TableAccount[] Open,
    Sale[] Sales);

/// <summary>
/// Total is nullable and Waiters may be null. When null, both are omitted from the JSON rather than
/// sent as zero or an empty list.
/// </summary>
public sealed record TableAccount(
    string Id,
    string Name,
    long Status,
    List<SaleItem> Products,
    string Openned,
    long Active,
    long Paused,
    long? Total,
    string? Waiter,
    List<TableWaiter>? Waiters,
    long Quantity,
    string? Number,
    string CustomText,
    string? OperatorLogin);

/// <summary>Identidade do garçom/cozinha — cadastro é do desktop.</summary>
public sealed record TableWaiter(
    long Number,
    string Code,
    string Name,
    [property: JsonIgnore] string Password,
    double Commission,
    string Cozinha,
    long RightsMask,
    long? Status);

/// <summary>
/// Waiter is the numeric code. Name is only for display.
/// </summary>
public sealed record SaleWaiter(
    int Waiter,
    string Name);

/// <summary>Comanda é compartilhada: o mesmo cadastro de garçons (robô+chefe+cozinha).</summary>
public sealed record TableStation(
    long Number,
    string Cozinha,
    string Waiters,
    long RightsMask,
    double Commission,
    long? Status,
    int Count);

/// <summary>Pedido marcado na comanda pro KDS. "avulsa" (sem mesa): Station = impressora GUI
/// escolhida no app do caixa — o PC (Checker/Windows->KDS) só imprime com esse campo;
/// Amount/Invoice/TableName são do TableKdsSend do desktop.</summary>
public sealed record TableTicket(
    string TableId,
    string? Number,
    string TableName,
    string WaiterPassword,
    List<SaleItem> Products,
    string Operated,
    double Amount,
    int Invoice,
    int Station);

/// <summary>Lança mesa. Station é o n.º da estação/impressora de cozinha do cadastro do
/// desktop (ver /tables/stations) — vai pro campo Station do koaprintwindows do open.</summary>
public sealed record TableOpenInput(
    string? Number,
    string Name,
    string WaiterPassword,
    List<SaleItem> Products,
    int Station,
    bool Extra = false,
    string CustomText = "",
    string? OperatorLogin = null);

/// <summary>Junta a mesa de origem na mesa-destino. Remove indica se mesa foi removida, se não vai
/// pra Aberto só com mesa de cobrar (desktop: a que sobrou sempre na Aberto; antes era a do
/// primeiro pedido, com bug — procurava pela origem depois de remover ela).</summary>
public sealed record TableLinkInput(
    string TableId,
    string SourceId,
    bool Remove);

/// <summary>
/// A null Number is omitted in writes. On reads, a missing property and an explicit null bind the
/// same way.
/// </summary>
public sealed record TableLinkNumberInput(
    string TableId,
    string? Number);

/// <summary>
/// Launcher and Waiter are separate fields. CustomText defaults to an empty string and
/// OperatorLogin defaults to null when the client leaves them out.
/// </summary>
public sealed record TableLaunchInput(
    string TableId,
    int Waiter,
    string Launcher,
    List<SaleItem> Products,
    int Station,
    string CustomText = "",
    string? OperatorLogin = null);

/// <summary>Cancela um item da mesa. Kinds: ausente = [CANCELADO];
/// "pos" = [CANCELADO+P]; "rel" = [CANCELADO+R].</summary>
public sealed record TableCancelItemInput(
    string TableId,
    int Index,
    string Password,
    string Kind);

/// <summary>Solicita mesclar a mesa Src na mesa Table.</summary>
public sealed record TableMergeInput(
    string TableId,
    string SourceId);

/// <summary>
/// SourceIds are merged into TableId. An empty list carries no source table.
/// </summary>
public sealed record TableMergeManyInput(
    string TableId,
    List<string> SourceIds);

/// <summary>
/// Indexes are positions in the source table's item list, so they are only meaningful against the
/// list as it was when the client read it.
/// </summary>
public sealed record TableMoveItemsInput(
    string SourceTableId,
    string TargetTableId,
    List<int> Indexes);

/// <summary>Pagamento da mesa com o formato de split do Sale.Payments (meios reais do
/// cadastro): checker dispara o desktop (CP.Sender v=table&amp;i=pay → sala Send.Pay); koa
/// fecha direto (ChefeOrder status 3 + mesa do salão off). Os dois CASH meios cujo noshort
/// = "bargain"/"special" — noshort não vai por subtotal (Payments pareados por ordem).</summary>
public sealed record TablePayInput(
    string TableId,
    string OwnerPassword,
    string Customer,
    long ClientId,
    int Waiter,
    string WaiterPassword,
    string PaymentsJson);

/// <summary>
/// Fiscal is returned as an int next to Ok and Error.
/// </summary>
public sealed record TablePayResult(
    bool Ok,
    string Error,
    int Fiscal);

/// <summary>
/// TimeStamp is a long sent by the client alongside the new password.
/// </summary>
public sealed record TableClaimInput(
    string TableId,
    string NewPassword,
    long TimeStamp,
    string? OperatorLogin = null);

/// <summary>
/// Cents is one amount in whole cents, applied to the items at the given indexes.
/// </summary>
public sealed record TableItemsServiceInput(
    string TableId,
    List<int> Indexes,
    long Cents);

/// <summary>
/// When Percent is true, Cents is read as a percentage rather than money. Password may be null.
/// </summary>
public sealed record TableItemDiscountInput(
    string TableId,
    string? Password,
    List<int> Indexes,
    long Cents,
    bool Percent);

/// <summary>
/// Only the table id is needed. The merge state is held on the server.
/// </summary>
public sealed record TableUnmergeInput(
    string TableId);

/// <summary>Ficha da comanda para garçom/consumidor: quem abriu e quem atende.</summary>
public sealed record TableWaiterResolved(
    string AttendantPassword,
    int OpenedNumber,
    string Opened,
    int AttendanceNumber,
    string Attendance);

/// <summary>Promoções de venda ao vivo pro PDV: as ativas agora e as que começam em instantes (aviso).</summary>
public sealed record LivePromotions(
    string[] Active,
    string[][] Starting,
    string[] ActiveFigures,
    string[] ActiveParties,
    string[] StartingParties);

/// <summary>Página de promoções (aba Promoções do painel remoto) — cursor opaco do <c>Sale.List</c>.</summary>
public sealed record PromotionPage(
    List<Promotion> Promotions,
    string Cursor,
    bool HasMore);

/// <summary>Uma promoção nos escopos por código. Figures/Parties = id → rótulo resolvido;
/// TargetFigure/TargetParty ligam o ID de alvo ("PA &amp;:[lncod]"/"CL &amp;:cli_codigo") à chave.</summary>
public sealed record Promotion(
    string Id,
    int Code,
    string Description,
    long Date,
    long End,
    int Status,
    double MinQt,
    long MinValueCents,
    double MaxQt,
    string DayOfWeek,
    int StartHour,
    int EndHour,
    int UnitPrice,
    double Quantity,
    long NewValueCents,
    Dictionary<string, SortedDictionary<string, string>>? Figures = null,
    Dictionary<string, SortedDictionary<string, string>>? Parties = null,
    string? TargetFigure = null,
    string? TargetParty = null);

/// <summary>Criar/editar promoção no painel remoto (escopos do desktop: por produto/grupo/
/// empresa). <c>Mode</c> = <c>byProd</c> usa <c>ClientHashes</c> (scope list → SelectLists.conf),
/// <c>byGroup</c> e <c>byCompany</c> zeram clientes pela mesma regra do desktop.</summary>
public sealed record PromotionInput(
    string Id,
    int Code,
    string Description,
    long Date,
    long End,
    string? Mode,
    List<string>? ProductIds,
    List<string>? GroupIds,
    List<string>? ClientHashes,
    double MinQt = 0,
    long MinValueCents = 0,
    double MaxQt = 0,
    int DayOfWeek = 0,
    int StartHour = 0,
    int EndHour = 0,
    int UnitPrice = 0,
    double Quantity = 0,
    long NewValueCents = 0,
    string? TargetFigure = null,
    string? TargetParty = null);

/// <summary>Programa uma promoção futura no ZERO (Status=1 AgendAndActivated) no modo nativo do
/// ZERO (SalePromotionNative.Build / Promo+Scope+On) — <c>ScopeType</c> continua escolhendo o
/// escopo, <c>ClientHashes</c> a lista com janela (04/out) — e, quando 1, registra a cópia em
/// <c>CP.Schedule.conf</c> pra o desktop replanejar após o INSTALL.bat.</summary>
public sealed record PromotionUpdate(
    string Id,
    int Status,
    bool Remove,
    bool Reschedule,
    List<string>? GroupIds = null,
    string? ScopeType = null,
    List<string>? ClientHashes = null);

/// <summary>Monta a conta balcão de pizza/combo: lê os tamanhos/sabores/borda de T&lt;tamanho&gt; e Q&lt;sabor&gt;
/// como o desktop (Pizzas.conf). BillOut=1 recalcula as open virtuais do combo (atendimento im
/// plementado) pelo preço da fatia de cada pizza individual.</summary>
public sealed record PizzaQuoteRequest(
    List<PizzaInput> Items);

/// <summary>Combo recalculado pelo preço dos tamanhos individuais (GrouponeTypesPrice no desktop);
/// o app re-lê o ticket após um quote BillOut=1.</summary>
public sealed record AcaiQuoteRequest(
    List<AcaiInput>? Acais);

/// <summary>
/// The list may be null. Unlike PizzaQuoteRequest, the client can omit it entirely.
/// </summary>
public sealed record SorveteQuoteRequest(
    List<SorveteItem>? Sorvetes);

/// <summary>
/// This is nullable in the same way as the other quote requests.
/// </summary>
public sealed record BurgerQuoteRequest(
    List<BurgerInput>? Burgers);

/// <summary>
/// TotalCents is an int in cents, while BasePrice is a double. Converting one into the other needs
/// explicit rounding.
/// </summary>
public sealed record PizzaQuote(
    List<PizzaInput> Items,
    int TotalCents,
    double BasePrice);

/// <summary>Combo: soma das pizzas individuais, trocada pelo preço do combo — só quando o
/// tamanho/fatias coincidem com um combo cadastrado (Open == PizzaA + PizzaB do desktop).</summary>
public sealed record PizzaComboQuote(
    int Pagopiz,
    long PagopizCost,
    int BillOut = 0);
#pragma warning restore IDE1006
// Web defaults give camelCase names and case-insensitive reads. WhenWritingNull drops every null
// property from the output, so optional fields such as Error, Kds or FiscalXml are absent rather
// than null, and clients must treat a missing key as null. Each type sent or read at the top level
// needs its own JsonSerializable entry here, or this context has no metadata for it. Nested
// records and lists are generated through the types that reference them.
[JsonSourceGenerationOptions(System.Text.Json.JsonSerializerDefaults.Web, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
[JsonSerializable(typeof(PairRequest))]
[JsonSerializable(typeof(PairResult))]
[JsonSerializable(typeof(OperatorLoginInput))]
[JsonSerializable(typeof(OperatorLoginResult))]
[JsonSerializable(typeof(ApiErrorBody))]
[JsonSerializable(typeof(MeInfo))]
[JsonSerializable(typeof(MeCompany))]
[JsonSerializable(typeof(ProductSyncPage))]
[JsonSerializable(typeof(ScaleCompanySettings))]
[JsonSerializable(typeof(SaleSettings))]
[JsonSerializable(typeof(ThumbsRequest))]
[JsonSerializable(typeof(ThumbsResponse))]
[JsonSerializable(typeof(SaleInput))]
[JsonSerializable(typeof(Sale))]
[JsonSerializable(typeof(SalePage))]
[JsonSerializable(typeof(SaleCancelInput))]
[JsonSerializable(typeof(SaleCancelResult))]
[JsonSerializable(typeof(NfceEmitInput))]
[JsonSerializable(typeof(EmptyInput))]
[JsonSerializable(typeof(NfceSummary))]
[JsonSerializable(typeof(Danfe))]
[JsonSerializable(typeof(CustomerPickerPage))]
[JsonSerializable(typeof(CustomerCredit))]
[JsonSerializable(typeof(CashOverview))]
[JsonSerializable(typeof(CashSession))]
[JsonSerializable(typeof(CashSessionPage))]
[JsonSerializable(typeof(CashOpenInput))]
[JsonSerializable(typeof(CashMovementInput))]
[JsonSerializable(typeof(CashCloseInput))]
[JsonSerializable(typeof(ReleaseInfo))]
[JsonSerializable(typeof(DashboardData))]
[JsonSerializable(typeof(PartyPage))]
[JsonSerializable(typeof(Party))]
[JsonSerializable(typeof(PartyInput))]
[JsonSerializable(typeof(CnpjImportResult))]
[JsonSerializable(typeof(CnpjImportInput))]
[JsonSerializable(typeof(CepInfo))]
[JsonSerializable(typeof(CreditLimitInput))]
[JsonSerializable(typeof(OkResult))]
[JsonSerializable(typeof(TableSettings))]
[JsonSerializable(typeof(StockPage))]
[JsonSerializable(typeof(StockRow))]
[JsonSerializable(typeof(StockMovementPage))]
[JsonSerializable(typeof(StockMovementInput))]
[JsonSerializable(typeof(StockMovementResult))]
[JsonSerializable(typeof(StockMinInput))]
[JsonSerializable(typeof(PurchasePage))]
[JsonSerializable(typeof(Purchase))]
[JsonSerializable(typeof(PurchaseInput))]
[JsonSerializable(typeof(FinanceEntryPage))]
[JsonSerializable(typeof(FinanceEntry))]
[JsonSerializable(typeof(FinanceEntryInput))]
[JsonSerializable(typeof(SettlementInput))]
[JsonSerializable(typeof(EntryCancelInput))]
[JsonSerializable(typeof(SalesReport))]
[JsonSerializable(typeof(List<ProductCategorySync>))]
[JsonSerializable(typeof(List<PaymentMethodConfig>))]
[JsonSerializable(typeof(TableLive))]
[JsonSerializable(typeof(TableAccount))]
[JsonSerializable(typeof(List<TableWaiter>))]
[JsonSerializable(typeof(List<SaleWaiter>))]
[JsonSerializable(typeof(List<TableStation>))]
[JsonSerializable(typeof(List<TableTicket>))]
[JsonSerializable(typeof(TableOpenInput))]
[JsonSerializable(typeof(TableLinkInput))]
[JsonSerializable(typeof(TableLinkNumberInput))]
[JsonSerializable(typeof(TableLaunchInput))]
[JsonSerializable(typeof(TableCancelItemInput))]
[JsonSerializable(typeof(TableMergeInput))]
[JsonSerializable(typeof(TableMoveItemsInput))]
[JsonSerializable(typeof(TableMergeManyInput))]
[JsonSerializable(typeof(TableCancelInput))]
[JsonSerializable(typeof(TablePatchInput))]
[JsonSerializable(typeof(TablePayInput))]
[JsonSerializable(typeof(TablePayResult))]
[JsonSerializable(typeof(TableClaimInput))]
[JsonSerializable(typeof(TableItemsServiceInput))]
[JsonSerializable(typeof(TableItemDiscountInput))]
[JsonSerializable(typeof(TableUnmergeInput))]
[JsonSerializable(typeof(TableWaiterResolved))]
[JsonSerializable(typeof(LivePromotions))]
[JsonSerializable(typeof(PromotionPage))]
[JsonSerializable(typeof(Promotion))]
[JsonSerializable(typeof(PromotionInput))]
[JsonSerializable(typeof(PromotionUpdate))]
[JsonSerializable(typeof(ComandeiraConfig))]
[JsonSerializable(typeof(ComandeiraTicketInput))]
[JsonSerializable(typeof(ComandeiraTicketResult))]
[JsonSerializable(typeof(ComandeiraTicket))]
[JsonSerializable(typeof(PizzaCatalog))]
[JsonSerializable(typeof(ObservationCatalog))]
[JsonSerializable(typeof(ObservationSync))]
[JsonSerializable(typeof(PizzaInput))]
[JsonSerializable(typeof(PizzaComboInput))]
[JsonSerializable(typeof(PizzaQuoteRequest))]
[JsonSerializable(typeof(AcaiQuoteRequest))]
[JsonSerializable(typeof(SorveteQuoteRequest))]
[JsonSerializable(typeof(BurgerQuoteRequest))]
[JsonSerializable(typeof(PizzaQuote))]
[JsonSerializable(typeof(PizzaComboQuote))]
[JsonSerializable(typeof(System.Text.Json.JsonElement))]
public sealed partial class BelbezaJson : JsonSerializerContext;
