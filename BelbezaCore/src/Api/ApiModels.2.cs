using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// DTOs de request/response da API REST /api/v1 — espelham os usados pelo
/// Core.Pdv (PairRequest etc.). Source-generated JSON (NativeAOT-safe),
/// nomes iguais ao JSON do client/Swagger. ET-17 (deixa de deserializar
/// JsonElement cru e inspecionar chaves à mão).
/// </summary>
public sealed record PairRequest(
    string? CompanyId = null, string? ApiToken = null, string? PairingCode = null,
    string? PdvName = null, int LocalAccessPort = 0, string? ManualGatewayHost = null);

/// <summary>
/// Every parameter has a default, so a body that omits any key still binds. Ok then stays false,
/// which makes a truncated or empty reply read as a failure and never as a success.
/// </summary>
public sealed record PairResult(
    bool Ok = false, string? Message = null, bool DiscoveredMatchesHub = false,
    string? Lan = null, List<SaleWaiter>? Waiters = null, string? Error = null);

/// <summary>
/// Both fields default to null, so an empty body deserializes instead of failing. Any check for
/// blank credentials has to happen in the handler.
/// </summary>
public sealed record OperatorLoginInput(string? Username = null, string? Password = null);
/// <summary>
/// Access is nullable. Per the MeInfo summary, callers that get no access map fall back to full
/// access, so an absent map must not be read as "no modules".
/// </summary>
public sealed record OperatorLoginResult(
    bool Ok = false, MeUser? User = null, MeCompany? Company = null,
    IReadOnlyDictionary<string, ModuleAccess>? Access = null, string? Error = null);

/// <summary>
/// This is the generic error envelope. Because nulls are omitted on write, an ApiErrorBody with a
/// null Error serializes as an empty object.
/// </summary>
public sealed record ApiErrorBody(string? Error = null);

/// <summary>
/// Resposta de GET /me — espelho do client MeInfo: usuário, empresa, capacidade
/// efetiva por módulo (access) e policies. Populado por ApiClient (GET /me, AT-016).
/// Access/Policies são opcionais: ausentes caem para padrão ao montar o Session
/// (acesso total / sem policies) no chamador.
/// </summary>
public sealed record MeInfo(MeUser User, MeCompany? Company,
    IReadOnlyDictionary<string, ModuleAccess>? Access,
    IReadOnlyDictionary<string, int>? Policies,
    IReadOnlyList<string>? Modules = null,
    long? AccessVersion = null,
    MeDevice? Device = null);
/// <summary>Empresa (tenant). CnpjActive = CNPJ do tenant ativo; null = não
/// consegue consultar → operador bloqueado (AT-020).</summary>
public sealed record MeCompany(string Id, string Name, bool HubOptIn, string? CnpjActive = null);
/// <summary>
/// Email and Name may be null, and only Id is required. Display code must tolerate a user with
/// neither.
/// </summary>
public sealed record MeUser(string Id, string? Email, string? Name);
/// <summary>Capacidade por módulo: Level 0 sem acesso, 1 leitura, 2 operar (T-034).</summary>
public sealed record ModuleAccess(int Level);
/// <summary>
/// This is listed only through MeInfo.Device. It is generated because it is reachable from MeInfo,
/// not because it has its own attribute.
/// </summary>
public sealed record MeDevice(string Id, string Name);

/// <summary>Página de sync do catálogo (AT-007): Since true = só mudanças desde o cursor.</summary>
public sealed record ProductSyncPage(
    IReadOnlyList<Product>? Products, long NextCursor, bool Since, string? Error);

/// <summary>Patch de /company/settings — NÃO serializar o objeto inteiro.</summary>
public sealed record ScaleCompanySettings(
    bool BalanceStatusEnabled, int? Plu, decimal FallbackUnitPrice, string Mode);

/// <summary>GET /company/sale-settings: cobrança + impressão (entrega 8).</summary>
public sealed record SaleSettings(BillingPolicy? Billing, PrintingPolicy? Printing);

/// <summary>Miniaturas em lote — GET (?urls=1&amp;url=..) ou POST JSON (milhentas,
/// mesmo limit do hub — AT-004).</summary>
public sealed record ThumbsRequest(List<string>? Urls);
/// <summary>Cache serve primeiro; MIGRAÇÃO: a API entrega o Raster antigo
/// (M=80px) sem caudal quando o blob .small ainda não foi convertido — cai no
/// loader legado via hint (ET-inst-092, 18/04). Miss completo: ausente.</summary>
public sealed record ThumbsResponse(List<ThumbResult>? Thumbs, bool Close = false, bool Migration = false);

/// <summary>POST /sales — payload do GerarVendaPayload (espelhado em SaleMapper,
/// que é o único no-source: Role->role, List&lt;>->Arr, construtor gera id/data).
/// Role = papel do vínculo (1=admin/2=caixa). CustomerDocument = CPF/CNPJ (só
/// dígitos) do cliente de origem digitada no PDV (ou código da etiqueta) — o
/// Cloud resolve/CADASTRA por CNPJ (regra única do v8, ver ResolveCustomerForSaleAsync).</summary>
public sealed record SaleInput(
    string CompanyId, decimal Total, decimal? Paid, int Method, string AccessKey,
    string StationId, string EstabId, string EstabName, string ProjectId, string Currency = "BRL",
    decimal? Change = null, string? Role = null, string? CustomerId = null,
    string? AccountCode = null, string? SaleAccountId = null, string? StationMac = null,
    long? UserId = null, string? StationLabel = null, string? Quality = "OFFLINE",
    decimal ServiceCharge = 0, decimal DiscountTotal = 0,
    int Receipt = 0, int Proficy = 0,
    string? CustomerDocument = null,
    IReadOnlyList<SalePayment>? Payments = null);

/// <summary>
/// Sales is nullable, so a missing key yields null rather than an empty list. Consumers should
/// treat both the same way.
/// </summary>
public sealed record SalePage(IReadOnlyList<Sale>? Sales);
/// <summary>
/// Error travels beside the page. A non-null Error with a null Customers is the failure shape, and
/// it is not thrown.
/// </summary>
public sealed record CustomerPickerPage(IReadOnlyList<PartyRow>? Customers, string? Error);

/// <summary>POST /sales/{id}/cancel — mesmo payload do
/// Core.Pdv SaleIdPayload; opcionais omitidos (null = sem filtro).</summary>
public sealed record SaleCancelInput(
    string CompanyId, string AccessKey, string StationId, string ProjectId,
    string? Consumer = null, string? CustomerId = null);
/// <summary>
/// Ok and Error have no defaults here, unlike PairResult. A missing "ok" key still binds to false,
/// because System.Text.Json fills absent constructor parameters with the type default.
/// </summary>
public sealed record SaleCancelResult(bool Ok, string? Error);

/// <summary>DTO de POST /sales/{id}/nfce (espelho de NfceEmitPayload no Core.Pdv).</summary>
public sealed record NfceEmitInput(string RequestId, string? ConsumerDocument);

/// <summary>Resposta do nfce/emitir (NfceSummary do PDV; null aqui).</summary>
public sealed record NfceSummary();

/// <summary>DANFE/PDF (nfce/pdf); null aqui.</summary>
public sealed record Danfe();

/// <summary>Leitura/fase do caixa — espelha ScaleCashOverview do cliente.</summary>
public sealed record CashOverview(CashSession? CurrentSession, IReadOnlyList<CashSession>? History);
/// <summary>
/// Money fields are decimal to avoid binary rounding on cash totals. ClosedAt and ClosingCount are
/// nullable because a session that is still open has neither.
/// </summary>
public sealed record CashSession(
    string Id, string CompanyId, string EstabId, string StationId, long OperatorUserId,
    string? OperatorName, DateTime OpenedAt, DateTime? ClosedAt,
    decimal OpeningFloat, decimal ExpectedText, decimal? ClosingCount, string Status,
    string? Notes, int ReceiptCount, int ProficyCount, int ConsumerTagCount);
/// <summary>Histórico paginado (vendas anteriores consultáveis).</summary>
public sealed record CashSessionPage(IReadOnlyList<CashSession>? Sessions, int PageSize);

/// <summary>
/// OpeningFloat is decimal and unconstrained here. Zero or negative values are not rejected by the
/// shape itself.
/// </summary>
public sealed record CashOpenInput(decimal OpeningFloat, string StationId, string? Notes);
/// <summary>
/// Amount carries no sign convention in the type. Whether it adds or withdraws is decided by the
/// endpoint that receives it.
/// </summary>
public sealed record CashMovementInput(decimal Amount, string Reason);
/// <summary>Fecha (close) ou consulta o relatório X (preview).</summary>
public sealed record CashCloseInput(decimal ClosingCount, string? Notes, bool Preview);

/// <summary>GET /company/release — update do PDV (AT-009; Tauri updater
/// compat). Version semver; Pub $.signature; URL/Body/Date do manifest Tauri;
/// null2 = sem release (204). Optional (FORÇAR falha de mapeamento).</summary>
public sealed record ReleaseInfo(string Version, string? Pub, string? Url,
    string? Body, DateTime? Date, string? Error);

/// <summary>Dashboard do dia (GET /company/dashboard?days=N).</summary>
public sealed record DashboardData(
    PartyCount? Parties, ProductCount? Products, CostCompliance? CostCompliance,
    StockSummary? Stock, CashToday? CashToday);

/// <summary>Fornecedores/clientes — filtro serverside:
/// kind=supplier|customer|employee (default)|pos (T-002).
/// GetParties (AT-007): todos os campos populados, incluem movimentais
/// (cpf/cnpj/cep/address/.../balance/isCustomer). balance = saldo
/// LÍQUIDO cliente (vendas não canceladas − sales.settled_amount; bonificação/
/// prêmio não entra — ClubeRadar SubtrairVoucher; paginado — JOIN agregado
/// por página). Search: fulltext BOOLEAN na PK code + LIKE upper name|fants.</summary>
public sealed record PartyPage(IReadOnlyList<Party>? Parties, int Total, int Page, int PageSize);

/// <summary>Lançamento pago/recebido no caixa (nota T-002: MESMA transação
/// v8).</summary>
public sealed record FinanceEntryInput(
    int Type, decimal Amount, string? Description, string? Client, DateTime DueDate,
    string AccessKey, string StationId, string StationMac, decimal Paid,
    string? PaidAccountId = null, string? Category = null, string CompanyId = null!,
    string ProjectId = null!);

/// <summary>Quitação de saldo de cliente (paga exatamente a dívida líquida).</summary>
public sealed record SettlementInput(
    string AccessKey, string StationId, string StationMac, string? PaidAccountId, string CompanyId);

/// <summary>GET /company/finance?days=N&amp;days2=M — relatório de vendas.</summary>
public sealed record SalesReport(
    LastDaysSales? LastDaysSales, LastMonthsSales? LastMonthsSales,
    AverageMonthsSales? AverageMonthsSales, ScreeningTotals? ScreeningTotals);
/// <summary>GET /party/{code}/credit — saldo/limite (admin define fora de banda).</summary>
public sealed record CustomerCredit(decimal Balance, decimal CreditLimit);

/// <summary>
/// This is the lightweight row for pickers and lists. Unlike Party, it has no CpfCnpj, address or
/// Balance, so code that needs the customer balance must fetch Party instead.
/// </summary>
public sealed record PartyRow(
    string Code, string? CodeExt, string Name, string? Type, string? Category,
    string? Phone, string? Email, string? FantasyName, string? Uf, string? Ie, string? Im,
    List<PaymentMethodConfig>? PaymentMethods, bool Blocked, DateTime CreationDate);

/// <summary>
/// This is the full record behind PartyPage. Balance is the net figure described on PartyPage, and
/// IsCustomer separates customers from other kinds returned by the same endpoint.
/// </summary>
public sealed record Party(
    string Code, string? CodeExt, string Name, string? CpfCnpj, string? Type, string? Category,
    string? Email, string? Phone, string? FantasyName, string? Uf, string? Cep,
    string? Address, string? Number, string? District, string? City, string? Ie, string? Im,
    List<PaymentMethodConfig>? PaymentMethods, bool Blocked, decimal Balance,
    DateTime CreationDate, bool IsCustomer);

/// <summary>Upsert por Code ou CPF/CNPJ (PartyMapper + PartyDomain.NextCode, sem espelho).</summary>
public sealed record PartyInput(
    string? Code = null, string? CodeExt = null, string? Type = null, string? Name = null,
    string? FantasyName = null, string? CompanyName = null, string? CpfCnpj = null,
    string? Id = null, string? Ie = null, string? Im = null, string? Uf = null,
    string? Logradouro = null, string? Number = null, string? District = null,
    string? City = null, string? Cep = null, string? Phone = null, string? Email = null,
    string? Category = null, bool? Blocked = null, long? UserId = null,
    List<PaymentMethodConfig>? PaymentMethods = null);
/// <summary>
/// Party is null whenever Ok is false. Callers must check Ok before reading it.
/// </summary>
public sealed record CnpjImportResult(bool Ok, string? Error, Party? Party);
/// <summary>action "lookup" (só dados + Created calc) | "create" (upsert de verdade).</summary>
public sealed record CnpjImportInput(string? Cnpj = null, string? Action = null);
/// <summary>
/// Found false means the remaining fields are unusable, and they are then typically null.
/// </summary>
public sealed record CepInfo(bool Found, string? Logradouro, string? Bairro, string? City, string? Uf);
/// <summary>
/// CreditLimit is nullable so the same body can send "no limit" as a null value. Because of
/// WhenWritingNull, that null is omitted when this type is written.
/// </summary>
public sealed record CreditLimitInput(decimal? CreditLimit);
/// <summary>
/// This is a shared acknowledgement shape. Error is only meaningful when Ok is false.
/// </summary>
public sealed record OkResult(bool Ok, string? Error);

/// <summary>Preferências de mesa GET/PUT /company/tables/settings.</summary>
public sealed record TableSettings(string OpenAction, int TableCount);

/// <summary>
/// Products is a List, not a read-only list, so a consumer may mutate the deserialized page in
/// place.
/// </summary>
public sealed record StockPage(List<StockRow>? Products);
/// <summary>
/// Quantities are decimal because fractional units, such as weighed goods, are possible.
/// MaturityDate is a DateOnly, which is serialized as a date without a time part.
/// </summary>
public sealed record StockRow(
    string ProductId, string? ProductName, string? Brand, string? Category, decimal Value,
    decimal QuantityAvailable, decimal QuantityReserved, decimal OnOrder, decimal Defect,
    decimal Min, decimal Max, string? Unit, decimal CostUnit, DateOnly? MaturityDate,
    string? Mode, int PreSale);

/// <summary>
/// Movements is declared non-nullable, but the serializer does not enforce this. A body without the
/// key still produces null here, so readers should guard against it.
/// </summary>
public sealed record StockMovementPage(
    IReadOnlyList<PdvStockMovement> Movements, int Total, int Page, int PageSize);

/// <summary>
/// Type and ProductId are required strings. Value is optional, so it can be left for the receiver
/// to derive from Quantity and CostUnit.
/// </summary>
public sealed record StockMovementInput(
    string Type, string? EntryType, string ProductId, decimal Quantity, decimal CostUnit,
    decimal? Value, string? Description, DateTime CreationDate, string? Country,
    string? OriginNote, string? AccessKey, string StationMac, string StationId);

/// <summary>
/// CostMoveId is nullable because a stock move may be written without a matching cost move. All the
/// other ids are always returned.
/// </summary>
public sealed record StockMovementResult(
    int DocumentSeq, string StockMoveId, string? CostMoveId, string ProductId,
    string OrderId, string DocumentId, decimal Quantity, decimal CostUnit, decimal Value);

/// <summary>
/// This carries only the new minimum. The product is identified by the route, not the body.
/// </summary>
public sealed record StockMinInput(decimal Min);

/// <summary>Documento de compra (espelho dos records do Core.Pdv — GET + POST
/// /company/purchases). T-002 ponto 5.</summary>
public sealed record PurchasePage(IReadOnlyList<Purchase>? Purchases, int Total, int Page, int PageSize);
/// <summary>
/// Date is a string here, while PurchaseInput uses DateTime. Parsing it is left to the consumer.
/// Items is a count that can be read even when Entries is not sent.
/// </summary>
public sealed record Purchase(string Id, long Ref2, string? EntryType, long UserId,
    string? Operator, string? Date, string EstabId, string? EstabName, string CompanyId,
    string? ProviderId, string? Provider, string? Description, decimal Taxes, decimal Discounts,
    decimal FreightValue, decimal FeeValue, decimal CostTotal, int Items,
    List<PurchaseEntry>? Entries);
/// <summary>
/// Products is a single string rather than a list. The item payload arrives pre-encoded and is
/// decoded by the handler.
/// </summary>
public sealed record PurchaseInput(string CompanyId, string? EntryType, string? ProviderId,
    decimal Taxes, decimal FreightValue, decimal FeeValue, decimal Discounts, string? Description,
    DateTime CreationDate, long UserId, string EstabId, string? EstabName, string StationId,
    string? StationMac, string? AccessKey, string ProjectId, string? Products);

/// <summary>
/// Total is the full match count and Page/PageSize give the window. For example, with Total 45 and
/// PageSize 20 there are 3 pages.
/// </summary>
public sealed record FinanceEntryPage(IReadOnlyList<FinanceEntry>? Entries, int Total, int Page, int PageSize);
/// <summary>
/// SaleId is last and has a default, so bodies without it still bind. Amount minus Settled gives
/// what is still open; for example, 100 with 40 settled leaves 60.
/// </summary>
public sealed record FinanceEntry(
    string Id, string CompanyId, string EstabId, int Type, decimal Amount, decimal Settled,
    string? Description, string? Client, DateTime EmissionDate, DateTime? DueDate, string? Category,
    DateTime CreationDate, string AccessKey, string StationId, string StationMac, bool Canceled,
    DateTime? CanceledDate, decimal AmountDetraction, decimal AmountDivergence, string? RepeatedId,
    long UserId, string ProjectId, string? Operator, DateTime LastUpdate, long SyncCounter, bool Backup,
    string? SaleId = null);

/// <summary>Cancela baixa/lançamento (substitui o token do cliente por sessão).</summary>
public sealed record EntryCancelInput(
    string CompanyId, string EntryId, string AccessKey, string StationId, string StationMac,
    string ProjectId, string? CancelReason = null);

public sealed record StockSummary(int LowStock, int Zero, int Negative);

/// <summary>Mesas de mesa POST /company/tables/*.</summary>
public sealed record TableLive(string Id, string Number, decimal Balance, string Status, int ItemCount);

/// <summary>Comanda ativa da mesa + USUÁRIO que a abriu ("quem abriu a mesa" no
/// painel Recentes — card mostra o garçom origem). WaiterName null = comanda
/// aberta antes do campo existir (filtro exclui null-ids já).</summary>
public sealed record TableAccount(string SaleAccountId, long? WaiterId, string? WaiterName);
/// <summary>
/// Id is a string here, while TableAccount.WaiterId is a long. Converting between the two is the
/// caller's job.
/// </summary>
public sealed record TableWaiter(string Id, string Name);

/// <summary>Composições (T-112/113): mapeamento de produtos por terminal e
/// políticas de demanda. Cada item usa o id explícito da origem.</summary>
public sealed record CompositionCatalog(List<CompositionProductMap>? Maps, List<CompositionGroupRule>? Rules);
/// <summary>
/// Next is the cursor for the following pull. More means another page is pending, so callers should
/// loop while More is true. Full signals that the reply replaces local state instead of patching
/// it.
/// </summary>
public sealed record CompositionPullResult(List<CompositionMapPatch>? Maps, List<CompositionRulePatch>? Rules,
    long Next, bool Full, bool More);
public sealed record CompositionPush(List<CompositionMapPatch>? Maps, List<CompositionRulePatch>? Rules);

/// <summary>Comandeira: impressão agrupada por estação. Combos saem como
/// PAI -> fatias, sem valores e com estação "Combos" quando necessário;
/// demandas por grupo seguem GroupRules.</summary>
public sealed record ComandeiraConfig(bool Enabled, string? PrinterMac, string? PrinterName, string? Mode);
/// <summary>
/// Kitchen selects the kitchen ticket instead of the regular one, using the same sale and station.
/// </summary>
public sealed record ComandeiraTicketInput(string SaleId, string CompanyId, string AccessKey,
    string ProjectId, string StationId, long UserId, bool Kitchen);
/// <summary>
/// Groups are split into Verified, Internal and External lists. Any of them may be null when that
/// category has nothing to print.
/// </summary>
public sealed record ComandeiraTicketResult(bool Ok, string? Mode, string? PrinterMac,
    string? PrinterName, List<TicketGroup>? Verified, List<TicketGroup>? Internal,
    List<TicketGroup>? External, string? Error);
/// <summary>
/// Groups may be null, which means the ticket has nothing to print.
/// </summary>
public sealed record ComandeiraTicket(string Name, List<TicketGroup>? Groups);
/// <summary>Comandeira por SERIAL/LITERAL (T-111) — TODOS os caminhos de impressão caem aqui: listagens por grupo com rules
/// resolvidas + itens LITERAIS (data + ObservationsText, NUNCA catálogos).
/// Observações: GET /company/observations (sync) cataloga slugs classificados
/// (sauces/specs) — o wire traz o LITERAL + If para o checkbox local.</summary>
public sealed record PizzaCatalog(List<string>? Sauces, List<string>? SpecialOptions);
public sealed record ObservationCatalog(List<ObservationSync>? Items);
/// <summary>
/// TmStp is nullable, so items without a timestamp can still be synced.
/// </summary>
public sealed record ObservationSync(string Id, string Slug, string Name, string PtBr, long? TmStp);
/// <summary>
/// The defaults apply whenever the key is absent from the body. A client that omits Role, Currency
/// or GroupName gets these values silently.
/// </summary>
public sealed record PizzaInput(string Name, string Measure, string GroupId, string Role = "UNITY",
    decimal Value = 0, string MunicipalCode = "3106200", string Currency = "BRL",
    string GroupName = "Pizza Salgada", string? ProductId = null, string? ParentId = null);
/// <summary>
/// Slices reuses PizzaInput, so each slice also gets the PizzaInput defaults for any key it omits.
/// </summary>
public sealed record PizzaComboInput(string Name, decimal Price, IReadOnlyList<PizzaInput> Slices);
/// <summary>
/// Flavors is a decimal so fractional splits can be expressed. Null leaves the count to the server.
/// </summary>
public sealed record PizzaQuoteRequest(string Product, string? Effect = null, decimal? Flavors = null);
public sealed record AcaiQuoteRequest(string Brand, string Name, string Size, decimal Quantity);
/// <summary>
/// Flavors here is a list of decimal values rather than a single count.
/// </summary>
public sealed record SorveteQuoteRequest(string Brand, string Name, string Size, decimal Quantity,
    IReadOnlyList<decimal>? Flavors);
public sealed record BurgerQuoteRequest(string Product, decimal Quantity);
/// <summary>
/// Consume and Take are separate prices for eating in and taking away. PriceType may be null.
/// </summary>
public sealed record PizzaQuote(decimal Consume, decimal Take, decimal Weight, string? PriceType);
/// <summary>
/// Slices gives the per-slice quotes that make up the combo figures.
/// </summary>
public sealed record PizzaComboQuote(decimal Consume, decimal Take, decimal Weight,
    IReadOnlyList<PizzaQuote> Slices);

/// <summary>
/// CustomerBalance defaults to null, so opening a table without a customer balance is the normal
/// case.
/// </summary>
public sealed record TableOpenInput(string EstabId, string Number, string StationId, string ProjectId,
    long OwnerId, string? OwnerName, decimal? CustomerBalance = null);
/// <summary>
/// This is the minimal link body. TableLinkNumberInput is the richer variant, carrying waiter and
/// balance.
/// </summary>
public sealed record TableLinkInput(string Number, string StationId);

/// <summary>Vincula número de comanda a uma mesa (mesta cria se não existir),
/// opcionalmente colocando perna numa estação (Zap Deck).
/// LEGADO syrezaPDV: WaiterId opcional ausente = BODY ANTERIOR (
/// tag — sem quebra). Versão nova envia waiterName.</summary>
public sealed record TableLinkNumberInput(string Number, string StationId, SaleWaiter? WaiterInfo = null, decimal? CustomerBalance = null);

/// <summary>Lança um item AINDA NÃO PAGO na perna de uma estação (pedido da praia).
/// Waiter = garçom que lançou; escrito na perna e na cópia do item (ItemData).</summary>
public sealed record TableLaunchInput(
    string LegId, string ItemId, string Flavor, string Unity, decimal Quantity2, decimal Value2,
    string? Group, string StationId, string StationMac, SaleWaiter? Waiter, string? Note);

/// <summary>Cancel um item de um pedido pendente. Admin deleta fisicamente;
/// garçom só desativa, e a estação de origem aparece como órfã no Edit (T-054).</summary>
public sealed record TableCancelItemInput(string LegId, int ItemIndex);

/// <summary>Merge: LegId (origem) some, itens migram pra DstLegId (T-054).</summary>
public sealed record TableMergeInput(string DstLegId, string LegId);
/// <summary>
/// ItemIndices are positions in the source leg's item list. They are only valid against the list as
/// it was when read, because any earlier removal shifts later positions.
/// </summary>
public sealed record TableMoveItemsInput(string DstLegId, string LegId, List<int> ItemIndices);
/// <summary>
/// This merges several legs into one. DstLegId should not also appear in LegIds.
/// </summary>
public sealed record TableMergeManyInput(string DstLegId, List<string> LegIds);
/// <summary>
/// Reason is optional, and a null Reason is omitted from serialized output.
/// </summary>
public sealed record TableCancelInput(string? Reason);
/// <summary>Registro como visto pro HEADER LIVE (Number/Balance/Status só se
/// presente — compat). Number VAZIO = op de perna (zerar/remover comandas
/// órfãs): resolve o aggregate pela perna, sem mexer no header.
/// Status -> 'empty' zera o ACUMULADO da mesa (T-054): pagamentos PARCIAIS
/// já feitos no caixa permanecem no fechamento definitivo da venda.</summary>
public sealed record TablePatchInput(
    string? Number = null, decimal? Balance = null, string? Status = null, string? LegId = null);

/// <summary>Pagamento PARCIAL do aggregate — /company/tables/{id}/pay.
/// Lança um mov.cashflow = total * (value / mesaTotal). id null (com doc) =
/// só registra; id = ESTOURA idempotente na REAL (confirma, soma saldo, Paid,
/// venda/NFC-e/etiquetas + DeliveryTag) com ct único; null = só acumula.
/// SaleDocument = id da venda JÁ EMITIDA no SQLite (a quitação da última
/// parcial imprime/emite COM aquele id —sem gerar outro; T-057).
/// Settle (quitação no fim da comanda) = último valor + estoura em um enfileiramento.</summary>
public sealed record TablePayInput(
    string AccessKey, string StationId, string StationMac, int Method, decimal Value,
    string? Id, string? SaleDocument, long? UserId, long Ct);

/// <summary>
/// Ct is nullable in the result, while TablePayInput.Ct is a non-null long. A missing Ct should not
/// be taken as success when Ok is false.
/// </summary>
public sealed record TablePayResult(bool Ok, string? Error, decimal? Ct);

/// <summary>Reivindica uma perna PENDENTE. LEGADO syrezaPDV: WaiterId ausente =
/// BODY ANTERIOR.</summary>
public sealed record TableClaimInput(string LegId, string StationId, string StationMac, SaleWaiter? WaiterInfo = null);

/// <summary>Pizza PDV: Items serializado vira ItemData (Observations chega vazio).
/// Balance own: online cobra Value2 total; neutro mantém o saldo atual.</summary>
public sealed record TableItemsServiceInput(
    string LegId, string StationId, string StationMac, IReadOnlyList<TableTicket> Items);

/// <summary>
/// ItemIndex is a position in the leg's item list, with the same shifting rule as
/// TableMoveItemsInput.
/// </summary>
public sealed record TableItemDiscountInput(
    string LegId, int ItemIndex, decimal Discount, string StationMac);

/// <summary>
/// Only the leg is named. The aggregate it leaves is resolved by the receiver.
/// </summary>
public sealed record TableUnmergeInput(string LegId, string StationId, string StationMac);

/// <summary>
/// Source records where the waiter identity came from, as a plain string.
/// </summary>
public sealed record TableWaiterResolved(string Id, string Name, string Source);
/// <summary>
/// Subtotal, Balance and BalanceTotal are separate figures. Change is an int?, not decimal.
/// CustomerId and CustomerName default to null, so older bodies still bind.
/// </summary>
public sealed record TableStation(
    string Id, string Status, long? WaiterId, string? WaiterName, DateTime? LaunchedAt, DateTime? ClosedAt,
    List<TableTicket>? Items, decimal Subtotal, decimal Balance, decimal BalanceTotal, string? StationNote,
    string? ReceiptSlip, string? ProficySlip, int? Change, string? CustomerId = null, string? CustomerName = null);
/// <summary>
/// Key and Stamp are nullable, while ItemId and Unity are required. WaiterId is a string here,
/// unlike TableStation.WaiterId, which is a long.
/// </summary>
public sealed record TableTicket(
    string? Key, string ItemId, string? Stamp, string? Flavor, string Unity, decimal Quantity2, decimal Value2,
    string? StationNote, string? InputType, decimal Discount, string? WaiterId, string? WaiterName,
    string? Group, string? AccountCode, string? ParentCode, string? CustomerId, string? CustomerName);

/// <summary>GET /company/promotions/live — conjunto PEQUENO e quente (±2 dias,
/// todos os estados) para o resolver de promo offline do PDV.</summary>
public sealed record LivePromotions(IReadOnlyList<Promotion>? Promotions, DateTime At, DateTime ServerNow,
    int TtlSeconds, int WarmupSeconds);

/// <summary>Oferta de preço por período. Sync por ConfigVersion; update incremental
/// por ColumnUpdateCounter. ProductIds só no input do POST/PUT.</summary>
public sealed record PromotionPage(IReadOnlyList<Promotion>? Promotions);
/// <summary>
/// CreationDate and LastUpdate are longs, not DateTimes, unlike DateBegin and DateEnd.
/// ColumnUpdateCounter is the incremental-sync marker named in the summary above.
/// </summary>
public sealed record Promotion(
    int Number, string Code, decimal Price, DateTime? DateBegin, DateTime? DateEnd,
    bool Permanent, bool GiftCard, long CreationDate, long LastUpdate, long ColumnUpdateCounter);
/// <summary>
/// ProductIds is only sent when creating. A null or empty list creates a promotion that is not
/// attached to any product.
/// </summary>
public sealed record PromotionInput(
    IReadOnlyList<string>? ProductIds, decimal Price,
    DateTime? DateBegin, DateTime? DateEnd, bool Permanent, bool GiftCard);
/// <summary>
/// This shape carries no ProductIds, so a PUT with it cannot change which products the promotion
/// covers.
/// </summary>
public sealed record PromotionUpdate(
    decimal Price, DateTime? DateBegin, DateTime? DateEnd, bool Permanent, bool GiftCard);

// JsonSerializerDefaults.Web makes JSON names camelCase and matching case-insensitive when
// reading, so these PascalCase members appear on the wire as camelCase keys. WhenWritingNull drops
// null members from output, so optional fields are absent rather than null in responses. Any type
// sent or received through this context must be listed below or be reachable from a listed type.
// Otherwise serialization fails at run time, because no reflection fallback is configured here.
[JsonSourceGenerationOptions(JsonSerializerDefaults.Web, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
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
[JsonSerializable(typeof(JsonElement))]
public sealed partial class BelbezaJson : JsonSerializerContext;
