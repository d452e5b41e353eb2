using Belbeza.Core.Domain;

namespace Belbeza.Core.Api;

/// <summary>Emparelhamento com a nuvem via Hub de Balcão	(Fluxo B).</summary>
public sealed record PairRequest(string HubUrl, string PairToken, string PairAppUrl);

/// <summary>Resultado do emparelhamento: o operador é levado à nuvem (step-up SSO)
/// para confirmar, e a sessão aparece no detalhe do PDV com o código de check.</summary>
public sealed record PairResult(string CheckCode, string CloudDeviceId);

/// <summary>Resposta de erro padronizada: um código estável para a UI traduzir em
/// português e uma mensagem crua de exibição.</summary>
public sealed record ApiErrorBody(string Code, string Error);

/// <summary>Operador autenticado na sessão.</summary>
public sealed record MeInfo(string Name, string CompanyId);

/// <summary>Empresa do cache local (nome e logo para a tela de venda).</summary>
public sealed record MeCompany(string Name, string? Logo);

public sealed record OperatorLoginInput(string Name, string Pin);

public sealed record OperatorLoginResult(string Name, bool IsMaster);

/// <summary>
/// CatalogVersion and RemovedSaleIds mark this as a delta page: removed products come back as ids
/// only, not as full rows.
/// </summary>
public sealed record ProductSyncPage(
    IReadOnlyList<ProductSync> Products,
    long CatalogVersion,
    IReadOnlyList<long> RemovedSaleIds);

public sealed record ScaleCompanySettings(bool UseBarcodeAsCode);

/// <summary>
/// NumberMode and ReceiptMode are free strings, so unknown values reach the client unchanged.
/// </summary>
public sealed record SaleSettings(
    string NumberMode,
    bool DailyReset,
    int StartNumber,
    string ReceiptMode,
    bool ProduceNfcePreviewOnLimbo,
    bool RejectProductWhenCfopMissing,
    bool RejectPaymentWhenTipMissing);

/// <summary>
/// CashSessionId is the only optional link to the cash session; Items and Payments are required
/// lists even when empty.
/// </summary>
public sealed record SaleInput(
    // Guid do caixa aberto; opcional em modo "Nenhum" (sem caixa).
    string? CashSessionId,
    // Texto opcional da observação geral da venda.
    string? Notes,
    // Documento opcional do cliente/destinatário (40).
    string? CustomerDocument,
    // Expedição. O formato de captura e a validação são do PDV (caminho de honra).
    ShippingInput? Shipping,
    // Guid da fatura; preenche dtVenc da parcela na NFC-e (CNF-40.1).
    string? InvoiceId,
    // Vendedor da venda (nome segue o cadastro da entidade comercial).
    string SellerName,
    // Comanda ao balcão (sem mesa); ao fechar, vira CONCLUIDA (sem mesa antiga).
    bool IsComanda,
    SaleDiscountInput? Discount,
    IReadOnlyList<SaleItemInput> Items,
    IReadOnlyList<SalePaymentInput> Payments);

/// <summary>
/// CreatedAt is a string, while CashSession uses long timestamps; the two formats are not
/// interchangeable.
/// </summary>
public sealed record Sale(
    string Id,
    string Mesa,
    string Status,
    decimal TotalSnapshot,
    string CreatedAt);

/// <summary>Paginação por cursor opaco no servidor (CreatedAt + Id).</summary>
public sealed record SalePage(IReadOnlyList<Sale> Items, string? NextCursor, bool HasMore);

public sealed record SaleCancelInput(string Mesa, string Reason);

/// <summary>
/// MesaAntiga is a long, while Mesa in SaleCancelInput is a string.
/// </summary>
public sealed record SaleCancelResult(bool Parcial, long MesaAntiga);

public sealed record NfceEmitInput(string SaleId);

/// <summary>Corpo vazio de POST que só bate em uma rota do Core.</summary>
public sealed record EmptyInput;

/// <summary>NFC-e da mesa com o resumo do RuleSet ao lado: o PDV nunca
/// interpreta CST/CFOP, só exibe ruleSetSummary/ruleSetWarnings (6.a). Estado
/// DRAFT (sem chave) tem XmlNfce/XmlCanceladaOriginal nulos.</summary>
public sealed record NfceSummary(
    string Id,
    string StagingTableId,
    string? MesaRuleSetId,
    string LimitOperacao,
    string LimitConsumidor,
    string Status,
    string? Chave,
    int Numero,
    string CreatedAt,
    string RuleSetSummary,
    IReadOnlyList<string> RuleSetWarnings,
    string? EmissionFxKey,
    string? XmlNfce,
    string? XmlCanceladaOriginal,
    string? Observacoes = null);

/// <summary>DANFE derivado do XML no Core (fonte única da verdade fiscal);
/// o cliente recebe só o HTML pronto pra imprimir via WebView2.CoreWebView2.PrintAsync.</summary>
public sealed record Danfe(string Html);

/// <summary>
/// Same cursor scheme as the other pages: HasMore false with a null NextCursor ends the listing,
/// and the null cursor is then omitted on the wire.
/// </summary>
public sealed record CustomerPickerPage(
    IReadOnlyList<PartyListRow> Items, string? NextCursor, bool HasMore);

/// <summary>
/// CustomerName and UpdatedAt are nullable, so a credit can be returned for a document with no
/// known customer name.
/// </summary>
public sealed record CustomerCredit(
    decimal CreditLimit, decimal AvailableLocal, string? CustomerName, string? UpdatedAt);

/// <summary>
/// Session is null when Open is false and is then omitted from the response.
/// </summary>
public sealed record CashOverview(bool Open, CashSession? Session);

/// <summary>
/// OpenedAt and ClosedAt are longs, not strings as on sales. ClosedAt and CashCountTaken stay null
/// while the session is open and are then left out of the JSON.
/// </summary>
public sealed record CashSession(
    string Id,
    string DeviceId,
    string OperatorName,
    long OpenedAt,
    long? ClosedAt,
    decimal TrocoBaseSnapshot,
    decimal CashSalesTotal,
    decimal WithdrawalsTotal,
    decimal? CashCountTaken,
    decimal Divergence);

public sealed record CashSessionPage(IReadOnlyList<CashSession> Items);

public sealed record CashOpenInput(string OperatorName, decimal TrocoBase);

public sealed record CashMovementInput(string OperatorName, decimal Amount);

public sealed record CashCloseInput(string OperatorName, decimal CashCountTaken);

/// <summary>
/// Stale is always present; the release fields may all be missing.
/// </summary>
public sealed record ReleaseInfo(string? Version, string? DownloadUrl, string? Channel, bool Stale);

public sealed record DashboardData(bool CashOpen, decimal CashSalesTotal, int SalesCount);

public sealed record PartyPage(IReadOnlyList<PartyListRow> Items, string? NextCursor, bool HasMore);

/// <summary>
/// UseExpedition defaults to true and the Exped* fields to null, so when these properties are
/// absent from the JSON the constructor defaults apply: expedition on, no expedition address.
/// </summary>
public sealed record Party(
    string Id,
    string Kind,
    string Name,
    string Doc,
    decimal CreditLimit,
    decimal LocalFeePct,
    string? FantasyName,
    string? Ie,
    string? Phone,
    string? Email,
    string? InscricaoMunicipal,
    string? CnaeFiscal,
    string? NaturezaJuridica,
    string? PorteEmpresa,
    string? SimplesStatus,
    string? AtividadePrincipal,
    string? AtividadesSecundarias,
    string? Uf,
    string? Cidade,
    string? Bairro,
    string? Cep,
    string? Logradouro,
    string? Numero,
    string? Complemento,
    string? ContaContabil,
    string? DadosBancarios,
    string? InformacoesAdicionais,
    bool UseExpedition = true,
    string? ExpedCidade = null,
    string? ExpedEstado = null,
    string? ExpedEndereco = null,
    string? ExpedTelefone = null,
    string? ExpedObservacoes = null);

/// <summary>
/// Field for field the same as Party minus Id, including the defaulted expedition fields; a field
/// added to one should be added to the other and to CnpjImportResult where it applies.
/// </summary>
public sealed record PartyInput(
    string Kind,
    string Name,
    string Doc,
    decimal CreditLimit,
    decimal LocalFeePct,
    string? FantasyName,
    string? Ie,
    string? Phone,
    string? Email,
    string? InscricaoMunicipal,
    string? CnaeFiscal,
    string? NaturezaJuridica,
    string? PorteEmpresa,
    string? SimplesStatus,
    string? AtividadePrincipal,
    string? AtividadesSecundarias,
    string? Uf,
    string? Cidade,
    string? Bairro,
    string? Cep,
    string? Logradouro,
    string? Numero,
    string? Complemento,
    string? ContaContabil,
    string? DadosBancarios,
    string? InformacoesAdicionais,
    bool UseExpedition = true,
    string? ExpedCidade = null,
    string? ExpedEstado = null,
    string? ExpedEndereco = null,
    string? ExpedTelefone = null,
    string? ExpedObservacoes = null);

public sealed record CnpjImportResult(
    string? Name,
    string? FantasyName,
    string? Phone,
    string? Email,
    string? Ie,
    string? InscricaoMunicipal,
    string? CnaeFiscal,
    string? NaturezaJuridica,
    string? PorteEmpresa,
    string? SimplesStatus,
    string? AtividadePrincipal,
    string? AtividadesSecundarias,
    string? Uf,
    string? Cidade,
    string? Bairro,
    string? Cep,
    string? Logradouro,
    string? Numero,
    string? Complemento);

/// <summary>Captura do CNPJ pela Nuvem (upload do .pfx + senha + data). Só o
/// Operador-Master emite.</summary>
public sealed record CnpjImportInput(
    string? PfxBase64,
    string? PfxPassword,
    bool ForceRealSefaz,
    string? DadosCertificado);

public sealed record CepInfo(string? Uf, string? Cidade, string? Bairro, string? Logradouro);

public sealed record CreditLimitInput(decimal CreditLimit);

public sealed record OkResult(bool Ok);

/// <summary>
/// CashMode and TableLimitMode are strings checked by the server, not enums.
/// </summary>
public sealed record TableSettings(
    string CashMode,
    bool AllowNoneCashMode,
    string TableLimitMode,
    int MaxTableAmount,
    bool AllowPartialPayment,
    bool RequireWaiter);

public sealed record StockPage(IReadOnlyList<StockRow> Items, string? NextCursor, bool HasMore);

public sealed record StockMovementPage(
    IReadOnlyList<StockMovement> Items, string? NextCursor, bool HasMore);

/// <summary>Entrada manual, ajuste absoluto ou perda manual (UI → Core).</summary>
public sealed record StockMovementInput(
    string CatalogProductId,
    string Kind,
    decimal Qty,
    decimal? UnitCost);

/// <summary>
/// Reports the real stock before and after the movement, so the UI can show the change without
/// reloading the row.
/// </summary>
public sealed record StockMovementResult(decimal RealBefore, decimal RealAfter);

/// <summary>
/// TrackStock and StockMin are nullable, so a request can touch only one of them.
/// </summary>
public sealed record StockMinInput(
    string CatalogProductId,
    string? TrackStock,
    decimal? StockMin);

public sealed record PurchasePage(IReadOnlyList<Purchase> Items, string? NextCursor, bool HasMore);

public sealed record FinanceEntryPage(
    IReadOnlyList<FinanceEntry> Items, string? NextCursor, bool HasMore);

public sealed record SettlementInput(decimal Amount);

public sealed record EntryCancelInput(string Reason);

/// <summary>
/// From and To are echoed as strings so the client can label the report with the range actually
/// used.
/// </summary>
public sealed record SalesReport(
    string From,
    string To,
    IReadOnlyList<SalesByDay> ByDay,
    IReadOnlyList<SalesByMethod> ByMethod,
    IReadOnlyList<SalesByProduct> ByProduct,
    IReadOnlyList<SalesByMesa> ByMesa);

/// <summary>
/// IsComanda defaults to false, so a payload without it reads as a table. Stations and other null
/// fields are dropped on write.
/// </summary>
public sealed record TableLive(
    string Id,
    string Number,
    string Status,
    int OrderCount,
    decimal UnsettledTotal,
    string? OpenedAt,
    string LastActivityAt,
    string? Waiter,
    int PeopleCount,
    string? Notes,
    IReadOnlyList<TableStation>? Stations,
    bool IsComanda = false);

public sealed record TableAccount(
    string OrderId, decimal Total, string Status, IReadOnlyList<TableTicket> Tickets);

/// <summary>
/// WaiterId and PhysicalNumber are optional and dropped from the JSON when null.
/// </summary>
public sealed record TableOpenInput(
    string Number,
    // "Número" (sem lugar) ou "Lugar" (mesmo gesto do PDV desktop).
    string Kind,
    string? WaiterId,
    // Número da comanda física (≥ 0), validado localmente antes de enviar.
    string? PhysicalNumber);

public sealed record TableLinkInput(string TargetNumber);

public sealed record TableLinkNumberInput(string Number, string? PhysicalNumber);

public sealed record TableLaunchInput(IReadOnlyList<SaleItemInput> Items);

/// <summary>
/// Qty is decimal, so a partial quantity of a line can be cancelled.
/// </summary>
public sealed record TableCancelItemInput(
    string ItemId, decimal Qty, string Reason, string? OperatorName);

public sealed record TableMergeInput(string SourceOrderId, string? WaiterId);

public sealed record TableMoveItemsInput(IReadOnlyList<string> ItemIds, string? WaiterId);

public sealed record TableMergeManyInput(IReadOnlyList<string> SourceOrderIds);

public sealed record TableCancelInput(string Reason);

/// <summary>
/// Both fields are nullable, so each can be patched on its own.
/// </summary>
public sealed record TablePatchInput(int? PeopleCount, string? Notes);

public sealed record TablePayInput(
    IReadOnlyList<SalePaymentInput> Payments,
    // Única cobrança tolerada fora da grade.
    decimal? TipAmount,
    bool IsSurplusTip = false);

/// <summary>Resultado da baixa: Total da conta e Troco (pagamento a maior),
/// para a UI dizer "Pago!" e "Dê o troco de R$ x".</summary>
public sealed record TablePayResult(decimal Total, decimal Change);

public sealed record TableClaimInput(string? WaiterId);

public sealed record TableItemsServiceInput(
    IReadOnlyList<string> ItemIds, int ServiceNumber, string? StationId, string? WaiterId);

/// <summary>
/// UnitNet is the new net unit price, not a discount amount or percentage.
/// </summary>
public sealed record TableItemDiscountInput(decimal UnitNet, string Reason);

public sealed record TableUnmergeInput(IReadOnlyList<string> ItemIds);

public sealed record TableWaiterResolved(string? WaiterId);

public sealed record LivePromotions(IReadOnlyList<Promotion> Promotions);

public sealed record PromotionPage(
    IReadOnlyList<Promotion> Items, string? NextCursor, bool HasMore);

/// <summary>Corpo de criação de promoção.</summary>
public sealed record PromotionInput(
    string Name,
    string? AppliesTo,
    string? AppliesToId,
    string? Days,
    string? TimeStart,
    string? TimeEnd,
    decimal? DiscountPct,
    decimal? NewPrice);

/// <summary>Edição parcial: null = não mexer; "clear" = apagar; valor = trocar.</summary>
public sealed record PromotionUpdate(
    string? Name,
    string? AppliesTo,
    string? AppliesToId,
    string? Days,
    string? TimeStart,
    string? TimeEnd,
    decimal? DiscountPct,
    decimal? NewPrice);

/// <summary>
/// The trailing parameters have defaults, so a stored or sent config without them gets logo
/// printing on, open cash required, no reset on cash close and no numbering mode.
/// </summary>
public sealed record ComandeiraConfig(
    bool DailyReset,
    IReadOnlyList<ComandeiraItem>? Items,
    bool CanEditItems,
    int? NextNumber,
    bool PrintLogo = true,
    bool RequireOpenCash = true,
    bool ResetOnCashClose = false,
    string? Numbering = null);

/// <summary>
/// ComandeiraNumber is optional and omitted when null.
/// </summary>
public sealed record ComandeiraTicketInput(
    IReadOnlyList<SaleItemInput> Items,
    int? ComandeiraNumber,
    string? SellerName,
    string? Notes);

/// <summary>
/// SaleId is a Guid here but a string in ComandeiraTicket and Sale; both travel as JSON strings, so
/// clients see the same shape.
/// </summary>
public sealed record ComandeiraTicketResult(Guid SaleId);

public sealed record ComandeiraTicket(
    string SaleId, int? ComandeiraNumber, string? SellerName, decimal TotalSnapshot, string CreatedAt);

/// <summary>
/// Sizes, families and combos come in one payload, so a quote can be built from a single catalog
/// read.
/// </summary>
public sealed record PizzaCatalog(
    IReadOnlyList<PizzaSizeSync> Sizes,
    IReadOnlyList<PizzaFamilySync> Families,
    IReadOnlyList<PizzaComboSync> Combos);

/// <summary>Delta do catálogo de observações (Contrato 1 Passo 5).
/// CatalogVersion é o high-water mark global (somente empresas participantes);
/// clientes usam If-None-Match para 304.</summary>
public sealed record ObservationCatalog(
    IReadOnlyList<ObservationSync> Observations,
    long CatalogVersion,
    IReadOnlyList<long> RemovedIds);

/// <summary>Regra defensiva de observações em pizza (Passo 6).
/// Quando Enabled, cada elemento selecionado deve declarar BaseName e BaseSizeId
/// iguais aos do primeiro; o Core recalcula as observações derivadas pelo catálogo
/// comum e rejeita qualquer divergência.</summary>
public sealed record PizzaInput(
    IReadOnlyList<Guid> FamilyIds,
    Guid SizeId,
    IReadOnlyList<Guid>? ObservationIds = null,
    // Sabor escolhido no lançamento quando ≥1 família tem Categoria="marca";
    // null em pizzas sem categoria ou no meio/meio (caminho de honra —
    // pizzas sem categoria seguem só por SizeId/FamilyIds, sem brand).
    Guid? BrandId = null,
    bool ValidateObservationBase = false);

/// <summary>
/// Each pizza in a combo carries its own size; Qty applies to the whole combo.
/// </summary>
public sealed record PizzaComboInput(
    Guid ComboId, Guid PizzaOneSizeId, Guid PizzaTwoSizeId, int Qty);

public sealed record PizzaQuoteRequest(IReadOnlyList<Guid> FamilyIds, Guid SizeId);

/// <summary>Quote de açaí (Passo 7B): preço exato por peso em gramas é
/// tabela importada, consultada pelo Core; camada e obrigatoriedade por categoria.</summary>
public sealed record AcaiQuoteRequest(Guid ProductId, int Grams);

/// <summary>Quote de sorvete 1/2/3 bolas (Passo 7B): maior bola × 1.20 se houver
/// premium; sanduíche/copo e baunilha fixos.</summary>
public sealed record SorveteQuoteRequest(IReadOnlyList<Guid> FlavorIds);

/// <summary>Quote de hambúrguer (Passo 7B): duplo = 2x carne; milho embutido embute.</summary>
public sealed record BurgerQuoteRequest(IReadOnlyList<Guid> SelectedProductIds);

/// <summary>
/// Obs defaults to null, and the serializer context omits nulls, so a quote without observations
/// carries no "obs" field at all; readers must treat a missing field as "no observations".
/// </summary>
public sealed record PizzaQuote(
    decimal? Price,
    IReadOnlyList<string> Obs = null);

/// <summary>
/// Price is nullable and is then left out of the JSON.
/// </summary>
public sealed record PizzaComboQuote(decimal? Price);

/// <summary>
/// Enabled and Deleted are separate flags, and Version is a long.
/// </summary>
public sealed record PromotionRow(
    string Id, string CompanyId, string Name, string AppliesTo, string AppliesToId,
    string Days, string TimeStart, string TimeEnd, decimal? DiscountPct, decimal? NewPrice,
    bool Enabled, bool Deleted, long Version);
