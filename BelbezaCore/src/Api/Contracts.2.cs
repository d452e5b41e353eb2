namespace Belbeza.Core.Api;

// --- O serviço deste PC (porta 5870; discovery SSDP BelbezaCore.Loja.<CNPJ>) ---
public record PairRequest(string Code, string DeviceId, string DeviceName, int Port);
public record PairResult(string Token, string CompanyName, string OperatorName);

// Login do operador de caixa no app (PIN de 4 dígitos) — REST+JSON no :5870,
// sem segredo, mesmo padrão do /pair. Sucesso devolve o nome e só um FLAG de
// permissão de caixa (o catálogo das 15 ações fica no backoffice).
public record OperatorLoginInput(string Pin, string? DeviceId, string? DeviceName);
public record OperatorLoginResult(string OperatorName, bool CashPendingDecision);
public record ApiErrorBody(string Message);

// Contratos da API do app Android: espelham o desktop 1:1 (Operation=RequireSupervisor
// = "pede OTP do supervisor"; chave `filePath` via overload estático → resolve no tablet).
public record MeCompany(string Name, string? PriceTableName, bool RequireSupervisorOnCreditSale);
public record MeInfo(string Operator, string Methods, MeCompany Company);

/// <summary>
/// ServerTime travels as a string; clients can send it back as the cursor for the next sync.
/// </summary>
public record ProductSyncPage(List<Product> Items, string ServerTime);

// Settings de venda que o app precisa para pesar/vender o produto a granel como o desktop:
// step do peso (passo de preço, PDV step 0) e casa decimal da QTD do item (casades.cold_count).
public record ScaleCompanySettings(string WeightPriceStep, int ColdCount);
public record SaleSettings(ScaleCompanySettings? Scale);

/// <summary>
/// This carries the ids the client asks about; ThumbsResponse returns only those still missing.
/// </summary>
public record ThumbsRequest(List<string> Ids);
public record ThumbsResponse(List<string> Missing);

/// <summary>
/// ChangeCents is a double while the payment amounts are long cents, so callers should send
/// whole-cent values to keep the totals comparable.
/// </summary>
public record SaleInput(List<SaleItemInput> Items, double ChangeCents, List<SalePaymentInput> Payments,
    string? DeviceId = null, string? DeviceName = null, string? DocumentMethod = null,
    string? TableId = null, bool CloseTable = false, string? LocalId = null,
    bool AuthNfceOffline = false, long? CustomerId = null, string? ComandeiraId = null, int? Printa = null);
/// <summary>
/// AmountCents and ReceivedCents are nullable, which lets a payment leave out either figure.
/// DueDate travels as a string and is not parsed here.
/// </summary>
public record SalePaymentInput(string Method, long? AmountCents, long? ReceivedCents, string? DueDate,
    string? PaymentMethodId = null);

public record Sale(long Sessao, string Data, string Caixa, double SubCents, double? TotalOtCents, double? TotalOfCents,
    double TotalGeralCents, string Operador, string Cliente, double ChangeCents, string? OriginalId = null,
    string PaymentMethod = "", string PaymentBreakdown = "",
    // Cartão da venda (sessao → cash_sessions.card_mode; ", ".join das maquinetas) +
    // ref do recibo fiscal + chave da NFC-e — paridade COM desktop com mesma ref.
    string? Modalidade = null, string? Maquineta = null, string? NfceRef = null, string? AccessKey = null,
    // NFC-e ENFILEIRADA (offline): true = entrou na fila auth_nfce_queue, ainda SEM
    // protocolo/DANFE (o drain da seção 9 emite depois) → o app mostra "NFC-e pendente".
    bool NfceEnfileirado = false);

/// <summary>
/// Total is a long because it counts all matching rows, while Page and PageSize describe only the
/// slice returned.
/// </summary>
public record SalePage(List<Sale> Items, long Total, int Page, int PageSize);

public record SaleCancelInput(string IntegrationKey, string? Supervisor, string? Password, string? Reason);
/// <summary>
/// OppStock is a decimal, so a fractional stock reversal for bulk items survives the round trip.
/// </summary>
public record SaleCancelResult(bool Alreadycancelled, decimal OppStock, string Nfceaction);

public record NfceEmitInput(long SessionOriginal);
public record EmptyInput();

// NFC-e de uma venda — espelho do `ptNFCeEmission%ROWTYPE`.
public record NfceSummary(long Sessao, string Chaveacesso, string Xml_emissao, string Xml, string Reciboetapa,
    string Napt, string Cufs, string Numeronfce, string Serie, long Numero, string Ambiente,
    string? Motivo, decimal? Valortotal, decimal? Valordescontos, decimal? Valortotalitens, string? Motivodesconto,
    decimal? Valorvendido, decimal? Valortroco, string? Tipopagamento);

// Cupom fiscal renderizado (texto) — PDV BELBEZA: espelho do DanfeService.Render.
public record Danfe(string Tipo, string ChaveAcesso, long Numero, string Serie,
    string Ambiente, string Autorizacao, string Texto);

// Fiado do cliente normalizado (client_credit + cliente) que o desktop precisa para
// validar o limite de fiado na VENDA: limite informado p/ o cálculo local, principal
// em centavos e a flag do cadastro para gravar a senha supervisora na venda.
public record CustomerCredit(string Cliente, long PrincipalCents, long CreditLimitCents, bool RequireSupervisorOnCreditSale);

// Picker de clientes para o desktop (busca coerente + fiado). "" → aplica o corte padrão.
public record CustomerPickerPage(List<CustomerCredit> Items);

// Resumo do caixa aberto (UTC em ISO; desktop converte para o fuso da loja) — espelho do PDV.
public record CashOverview(string CashCode, string Data, double OpeningCents, double SalesCents,
    double TotalGeralCents, double ExpectedDrawerCents, int CupomCount, int NfeMobileCount,
    string Shift = "Diurno");

// Catálogo de caixas do COMPANY_NAME (multi-PDV): lista de sessões pro picker do app e
// a abertura REMOTA (POST /sessions/open) — o app é controle remoto da sessão aberta.
public record CashSession(string Codigo, long CashNumber, string Status, string Data, string OpenedAt,
    string? ClosedAt, double OpeningCents, double ExpectedDrawerCents, string Operador, decimal? MonitorMachine,
    bool Aberto, DateTime OpenedAtUtc, string? TerminalId = null, bool MineOrFree = false, bool Locked = false,
    string? LockedBy = null, string Shift = "Diurno");
public record CashSessionPage(List<CashSession> Items);
/// <summary>
/// OpeningCents is nullable, which lets an opening leave the amount out. Shift, terminal and
/// supervisor fields default to null.
/// </summary>
public record CashOpenInput(string Operator, string Password, decimal? OpeningCents, string? Shift = null,
    string? TerminalId = null, string? SupervisorOperator = null, string? SupervisorPassword = null);

// Movimentação de caixa (suprimento/sangria) do app — paridade com o desktop: mesmo
// código/estrutura de lançamento, mesmo maxWithdraw (gatilho do supervisor),
// docsNational em dinheiro e `cashmovimentation`. Valor em REAIS.
public record CashMovementInput(string Kind, decimal Amount, string Operator, string Password, string Reason = "",
    string Docnational = "", decimal? OverrideMax = null, string? SupervisorOperator = null, string? SupervisorPassword = null);

// Contexto do fechamento cego no app: o operador da sessão + a contagem redigida sem
// total pré-preenchido; o total esperado (o dinheiro que deve ficar) fica em UTC ISO.
public record CashCloseInput(string Operator, string Password, string Persons, decimal CountedCash,
    string Docnational, decimal CountedCard);

// Release MSIX do app — espelho do PtAppRelease + a tabela DDL app-release-delivery.
// `pending=false` (sem row ativo / CDN off) → o cliente nem instala worker.
public record ReleaseInfo(bool Pending, string Version = "", string Url = "", string Sha256 = "",
    long? Size = null, string? Notes = null, bool Force = false);

// Dashboard do desktop (espelho do endpoint do PDV): summary na sessão selecionada
// (Inicial padrão = aberto; senão fecha>=abertura+menor sessão após o fim → fecha já
// fechado); topTen/sold30d com a janela intrínseca dos primeiros 30 dias.
// LowStock é sempre null no Admin (não usa estoque mínimo).
public record DashboardData(object Summary, List<dynamic> TopTen, List<dynamic> Sold30d, object? LowStock);

// Clientes (PartyController) — espelho dos endpoints do desktop: GET paginado sem taxa
// (total+page+pageSize), GET /{id}, POST /check-cnpj, POST/PUT com validação server-side
// (CNPJ 14 / CPF 11), DELETE /clear-cache, e POST /customer-credits/{id}/limit.
public record PartyPage(List<Party> Items, long Total, int Page, int PageSize);

/// <summary>
/// Cpf is a bool flag for the kind of document, not the document itself, which is held in
/// Documento.
/// </summary>
public record Party(long Id, string Number, string Reduzido, string Nome, string Responsavel, string Email, string Comentario,
    string Documento, string Inscricao, string IndicadorInscricao, string CodigoIbge,
    string RazaoSocial, string NomeFantasia, string Telefone, string? Celular,
    string Endereco, string Bairro, string Cidade, string UF, string Cep,
    bool Cpf, bool ContribuinteIcms, bool Isuf, bool Im, string CodigoMunicipioIbge,
    string PrincipalCategoria, bool Blocked,
    string BlockedReason, bool CreditSaleSupervisorCheckActive, string? LastPurchase);
/// <summary>
/// PartyInput takes CreditSaleSupervisorCheckActive as a nullable string, whereas Party exposes it
/// as a bool.
/// </summary>
public record PartyInput(bool Cpf, bool ContribuinteIcms, bool Isuf, bool Im, string ActionType,
    string Comentario, string? Address, string? CodigoMunicipioIbge, string? CreditSaleSupervisorCheckActive,
    string? Documento, string? Email, string? IndicadorInscricao, string? Inscricao, string? Nome,
    string? Reduzido, string? Telefone, string? Bairro, string? Cep, string? Cidade, string? Numero, string? Uf);
/// <summary>
/// Contribuinte and Isuf are strings here, while Party holds them as bools, so a conversion is
/// needed between the two.
/// </summary>
public record CnpjImportResult(bool Imported, string Network, string Nome, string Razaosocial, string? Nomefantasia,
    string Documento, string? Telefone, string Cep, string Endereco, string? Numero, string Bairro, string Cidade,
    string Uf, string? Codigoibge, string? Inscricao, string? Indicadorinscricao, string Contribuinte, string Isuf);
public record CnpjImportInput(string Document);
// Consulta de CEP (base ÚNICA logradouros.dat/municipios.csv embarcada na API): o app
// carrega sequencial o arquivo do estado e monta o trie LOCAL — a busca por prefixo devolve
// o nome oficial + município/UF (sem digitação). Espelho byte-a-byte do
// trieInit/trieSearch do app do backoffice.
public record CepInfo(string State, string FileName, string FileContent);
/// <summary>
/// CreditLimitValue is a double in reais, not long cents like PrincipalCents and CreditLimitCents
/// in CustomerCredit. Operator and Password default to empty strings rather than null.
/// </summary>
public record CreditLimitInput(double CreditLimitValue, string Operator = "", string Password = "");
public record OkResult(bool Ok);

// Stock / movement (InventoryService + InventoryController) — espelho do desktop:
// [Stock] (vw_stock_products_orders_list sem mínimo), [StockInputOutputIn] (OPP_VENDB=E/S)
// e o saldo via products → vw_sales_by_date_group(DateTime('Now', 'localtime')).
public record StockPage(List<StockRow> Items, long Total, int Page, int PageSize);
// PriceTableId = preço de custo da tabela FIXA "Estoque" (config independente por
// empresa, resolvido server-side — o app mostra o campo "Preço" abaixo de MIN/MAX).
public record StockRow(string Code, string Number, string Description, string SubCategory, decimal Qty, string Metric,
    decimal Min, decimal Max, string Contents, string StockGroupId, decimal PriceCents, string PriceTableId);

/// <summary>
/// Items is a List of dynamic. Unlike FinanceEntryPage and SalesReport, it is not converted into a
/// dedicated record here.
/// </summary>
public record StockMovementPage(List<dynamic> Items, long Total, int Page, int PageSize);
/// <summary>
/// EntryQty and DepartureQty are both nullable; a movement normally fills only the side that
/// matches Type.
/// </summary>
public record StockMovementInput(string ProductCode, string StockId, string Type, decimal? EntryQty, decimal? DepartureQty,
    string? Operator, string? Password, string Person, string Invoice, decimal PriceCents, bool PriceChange,
    string? OpCode = null);
/// <summary>
/// Oppstock and FinalQty are decimals so that weighed items keep their fractional quantity.
/// </summary>
public record StockMovementResult(bool Ok, string ProductCode, decimal Oppstock, decimal FinalQty, string ProductName);
public record StockMinInput(decimal Value);

// Compras (PurchaseService + PurchaseController, tipo COMPRA) — espelho 1:1 do desktop.
public record PurchasePage(List<Purchase> Items, long Total, int Page, int PageSize);
/// <summary>
/// Amounts are stored as cents in doubles and shown in reais. For example SubCents 1999 gives
/// Subtotal 19.99m, and TotalOfCents 250000 gives Total 2500m.
/// </summary>
public record Purchase(long Reference, string Date, string StockName, double TotalGoods,
    double SubCents, double TotalOtCents, double TotalOfCents)
{
    // UI de compra do app desktop (divergência aceita): monetários em reais.
    public decimal Subtotal => (decimal)SubCents / 100m;
    /// <summary>
    /// Discount and freight are always zero in the desktop view, whatever the stored purchase
    /// holds.
    /// </summary>
    public decimal Discount => 0m;
    public decimal Freight => 0m;
    /// <summary>
    /// Others comes from TotalOtCents and Total from TotalOfCents, so renaming either source field
    /// silently changes what the desktop shows.
    /// </summary>
    public decimal Others => (decimal)TotalOtCents / 100m;
    public decimal Total => (decimal)TotalOfCents / 100m;
}
// Entrada do app desktop (divergência aceita): número de nota (invoiceNumber),
// parcelas como dias de vencimento (installmentDays[]) e panelBg — a API converte em
// DueDate/InstallmentDate=date('now','localtime')+N (EXATAMENTE como ela já calcula).
public record PurchaseInput(string Date, string? Person = null, string? PrincipalCategory = null, string? Description = null,
    string? StockName = null, string? ExpirationDate = null, string? Exchange = null, decimal? Exchangerate = null,
    string? InvoiceKey = null, string? Nfe = null, decimal? TotalGoods = null, decimal? Discount = null,
    decimal? Freight = null, decimal? Tax = null, decimal? OtherValues = null, decimal? ProductValue = null,
    decimal? ShipValue = null, decimal? OtValue = null, string DueDate = "",
    int Installment = 1, string Operator = "",
    string InvoiceNumber = "", int[]? InstallmentDays = null, bool? PanelBg = null);

// Financeiro vw_entry_calendar (EntryListController) + EntryAddEditController — espelho 1:1.
public record FinanceEntryPage(List<FinanceEntry> Items, long Total, int Page, int PageSize)
{
    // dynamic na List não serializa via source-gen → tipo dedicado (contrato do app não muda).
    public static FinanceEntryPage From(IEnumerable<dynamic> items, long total, int page, int pageSize) => new(
        items.Select(i => new FinanceEntry(
            (long)i.Reference, (string)(i.Date ?? ""), (string)(i.DueDate ?? ""), (string)(i.Invoice ?? ""),
            (string)(i.Name ?? ""), i.Reduzido, (string)(i.MachineName ?? ""), (string)(i.CategoryName ?? ""),
            (string)(i.ExternalCode ?? ""), (string)(i.PaymentMethod ?? ""),
            (double?)i.Entry, (double?)i.Output, (double?)i.Edisc, (string)(i.FormatedEntryDisabled ?? ""),
            (double?)i.Valuedebcred, (double?)i.Payduebalance, (double?)i.Balanceentry, (string)(i.Confirmeddate ?? ""),
            Json(i.Items), Json(i.Adt),
            (int)(long)i.Sale, (double?)i.Cfunds, (double?)i.Cpercentmachineame, (double?)i.Cpercentmachine, (double?)i.Cpercentstore,
            (int?)(long?)i.Statusnfe, (string)(i.Boleto ?? ""), (string)(i.Nfce ?? ""), (string)(i.AccessKey ?? "")
        )).ToList(),
        total, page, pageSize);
    /// <summary>
    /// Null becomes "[]" so ItemsJson and AdtJson always carry a JSON array and never JSON null; a
    /// non-null value is serialized through the ListObject type info of BelbezaJson, so it has to
    /// fit that type.
    /// </summary>
    static string Json(object? v) => v is null ? "[]" : System.Text.Json.JsonSerializer.Serialize(v, BelbezaJson.Default.ListObject);
}
// RECUPERAÇÃO (MobileEntryController): janela, fuso America/Sao_Paulo, recorte.
public record FinanceEntry(long Reference, string Date, string DueDate, string Invoice, string Name, string Reduzido,
    string? MachineName, string CategoryName, string ExternalCode, string PaymentMethod,
    double? Entry, double? Output, double? Edisc, string? Edisconto, double? ValueDebcred, double? PayDueBalance,
    double? BalanceEntry, string? ConfirmedDate, string ItemsJson, string AdtJson, int Sale, double? Cfunds,
    double? Cpercentmachineame, double? Cpercentmachine, double? Cpercentstore, int? Statusnfe,
    string Boleto, string Nfce, string AccessKey,
    double? Cdiscount = null, double? Pdiscount = null, double? Tdiscount = null, bool? Manually = null,
    string MachineCategory = "");
/// <summary>
/// Debit is an int flag rather than a bool. The nullable card percentages, Mentry, Tupkey and
/// CashSessionOriginal default to null, and the serializer then leaves them out.
/// </summary>
public record FinanceEntryInput(long Reference, string Confirmeddate, string Date, string? DueDate, int Debit,
    string Paymentmethod, double Entry, double Output, double Edisconto, double Payduebalance, double Balanceentry,
    double? Cpercentmachine = null, double? Cpercentmachineame = null, double? Cpercentstore = null, double? Cfunds = null,
    int? Mentry = null, string? Tupkey = null, long? CashSessionOriginal = null, string Confirmedtext = "");
/// <summary>
/// MachineValue and MachineAmeValue are parallel arrays. The record does not tie their length to
/// References, so any pairing by index is left to the consumer.
/// </summary>
public record SettlementInput(long[] References, double[] MachineValue, double[] MachineAmeValue, double StoreValue, double Payduebalance);
/// <summary>
/// SupervisorPassword defaults to an empty string while SupervisorOperator defaults to null, so a
/// missing password cannot be told apart from an empty one.
/// </summary>
public record EntryCancelInput(string Cancelreason, string Operator, string Password,
    string? SupervisorOperator = null, string SupervisorPassword = "");
public record SalesReport(string Since, string Until, decimal GrossCents, int Transactions, decimal AverageTicketCents,
    List<dynamic> PaymentMethods, List<dynamic> Machines, List<dynamic> CardFlags)
{
    // dynamic na List não serializa (mesmo padrão do FinanceEntryPage) → tipo dedicado.
    public static SalesReport From(string since, string until, dynamic r) => new(
        since, until, Dec(r.Grosscents), Int(r.Transactions), Dec(r.Averagecents),
        ((IEnumerable<dynamic>)r.Paymentmethods).ToList(),
        ((IEnumerable<dynamic>)r.Machines).ToList(),
        ((IEnumerable<dynamic>)r.Cardflags).ToList());
    /// <summary>
    /// Null means no rows and becomes 0m. A non-null value has to be a boxed decimal, since
    /// unboxing a double or long straight to decimal throws InvalidCastException.
    /// </summary>
    static decimal Dec(object? o) => o is null ? 0m : (decimal)o;
    /// <summary>
    /// Dynamic rows hold integers as long, so the value is unboxed as long first and then narrowed
    /// to int; a direct (int) cast of a boxed long would throw. Null counts as zero transactions.
    /// </summary>
    static int Int(object? o) => o is null ? 0 : (int)(long)o;
}

// ── Promoções (PromotionController + PromotionService, rota admin /promotion/*) ──
// random/Recurrence/{days,dates} socam ABAS sem campo (legado) → trafegam como JsonElement.
public record Promotion(long Reference, string PromotionName, string ProductId, string DateStart, string DateEnd,
    string? TimeStart, string? TimeEnd, decimal Discount, decimal PriceAfter, string? Random,
    string? DefaultTableProductName, string? CustomMessage, System.Text.Json.JsonElement Recurrence,
    string? RecurrenceRule, bool? Disabled);
/// <summary>
/// Same paging shape as the other *Page records: one slice of items, a long total and the page
/// coordinates.
/// </summary>
public record PromotionPage(List<Promotion> Items, long Total, int Page, int PageSize);
public record PromotionInput(string PromotionName, string ProductId, string DateStart, string DateEnd,
    string? TimeStart, string? TimeEnd, decimal Discount, string? Random, System.Text.Json.JsonElement Recurrence,
    string? RecurrenceRule, string? ActionType, string? CustomMessage, long? PromotionReference);
/// <summary>
/// Every field is nullable so that a PATCH-style update changes only the fields that are sent.
/// </summary>
public record PromotionUpdate(string? PromotionName, decimal? Discount, string? DateStart, string? DateEnd,
    string? TimeStart, string? TimeEnd, decimal? PriceAfter, string? CustomMessage, string? RecurrenceRule);

// ── Comandeira (Cantina & Pizzaria — Pilar 2/3/4) — espelho do desktop ──
public record ComandeiraConfig(List<PizzaCatalog.Estacao> Estacoes);
public record ComandeiraTicketInput(string PrintKind, string SaleRef, string Printer,
    System.Text.Json.JsonElement Json, string FormatVersion);
/// <summary>
/// Reference identifies the stored ticket and Status is its current state as text.
/// </summary>
public record ComandeiraTicketResult(long Reference, string Status);
// Lembrete do agendamento no tablet (libera o pedido QUENTE no começo da janela) e o
// catálogo de observações pré-definidas — detalhados no apps/cantina/ARQUITETURA.md.
public record ComandeiraTicket(long Reference, string SaleRef, string PrintKind, string DeviceName, string Status,
    string? ScheduledFor, string? ConfirmedAt, bool Urgent, bool Late, System.Text.Json.JsonElement Json);
/// <summary>
/// Estacao is nested, so it is referenced as PizzaCatalog.Estacao, as ComandeiraConfig does.
/// </summary>
public record PizzaCatalog(System.Collections.Generic.List<PizzaCatalog.Estacao> Estacoes) {
    public record Estacao(string Nome, System.Collections.Generic.List<string> Estoques);
}
public record ObservationCatalog(List<string> Observations);
// Catálogo INTEIRO de observações (merged+ativo) com `updatedAt` por entrada — trafega
// só quando o catálogo muda (?since=). Mesma regra do blob do backoffice, m.ts.
public record ObservationSync(List<System.Text.Json.JsonElement> Observations, long ServerNow);
/// <summary>
/// HalfHalf together with the FlavorNames array describes a split pizza; FlavorNames is not
/// nullable.
/// </summary>
public record PizzaInput(string? SaleRef, string Size, string CrustChoice,
    string[] FlavorNames, string? Edge, string Drink, bool HalfHalf, string? Station, string? Observation);
// Monte-Seu-Combo: MESMO motor de preço/cupom da pizza (só validação por slot de seção).
public record PizzaComboInput(string? SaleRef, string Size, string[] FlavorNames,
    string[] BurgerNames, string? Station, string? Observation);
// DTOs de cota do custo derivado (recheio-cota / Monte-Seu-Combo) — espelho do
// Backoffice (SpendingPlanController). Preço MASTER, sem degustação.
public record PizzaQuoteRequest(string Size, string CrustChoice, string[] FlavorNames, string? Edge);
public record BurgerQuoteRequest(string[] BurgerNames);
/// <summary>
/// Configured false means no cost setup exists, and then Cost and NetCost are not meaningful. Both
/// are ints.
/// </summary>
public record PizzaQuote(bool Configured, int Cost, int NetCost);
public record PizzaComboQuote(bool Configured, int Cost, int NetCost,
    System.Collections.Generic.List<string> Classes);
