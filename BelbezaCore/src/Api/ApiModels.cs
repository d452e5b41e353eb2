using System.Text.Json;

namespace Belbeza.Core.Api;

// ── Contratos do Belbeza Control −Id (espelho dos records e interfaces do Belbeza.Ui.Api) ──

public record PairRequest(string Code);

/// <summary>
/// IdToken and RefreshToken are nullable, so a pairing can return a name and URL without tokens;
/// callers must check before using them.
/// </summary>
public record PairResult(string Name, string Url, string? IdToken, string? RefreshToken);

/// <summary>
/// EmpresaId and Totp are optional; under the context's WhenWritingNull rule they are left out of
/// the JSON body when null rather than sent as null.
/// </summary>
public record OperatorLoginInput(string Email, string Password, int? EmpresaId, string? Totp);
/// <summary>
/// Every field is nullable because the same shape carries both a finished login (tokens) and a
/// pending step (Method, Hint, Destination).
/// </summary>
public record OperatorLoginResult(string? IdToken, string? RefreshToken, string? Method,
    string? Hint, string? Destination)
{
    /// <summary>
    /// Only the method "email" counts as needing a code, compared ignoring case; a null Method, or
    /// any other value, yields false.
    /// </summary>
    public bool NeedsCode => string.Equals(Method, "email", StringComparison.OrdinalIgnoreCase);
}

/// <summary>
/// Both fields are nullable so that an error body carrying only one of them, or neither, still
/// deserializes.
/// </summary>
public record ApiErrorBody(string? Error, string? Code);

/// <summary>
/// TenantName and TenantUrl are non-nullable while Empresas may be null; code reading Empresas must
/// handle null as well as an empty array.
/// </summary>
public record MeInfo(int Id, string Email, string? Nome, string? Perfil,
    string TenantName, string TenantUrl, MeCompany[]? Empresas)
{
    /// <summary>
    /// Exact, case-sensitive match: "Owner" or "ADMIN" yields false, and so does a null Perfil.
    /// </summary>
    public bool IsOwnerOrAdmin => Perfil is "owner" or "admin";
}

public record MeCompany(int Id, string RazaoSocial, string? NomeFantasia, string? TipoLoja,
    bool Matriz, DateTimeOffset? LastSyncDownAt);

/// <summary>
/// Paging is cursor based: keep requesting with NextCursor while HasMore is true. Every array here
/// is nullable, so a page may leave out categories, payment methods or settings.
/// </summary>
public record ProductSyncPage(IReadOnlyList<Product> Items, DateTimeOffset? ServerTime,
    ProductCategorySync[]? Categories, PaymentMethodConfig[]? PaymentMethods,
    long? NextCursor, bool HasMore, string? Metodo, string? Destino, int Quantidade,
    ScaleCompanySettings? ScaleSettings, SaleSettings? Sales, TableSettings? Tables);

/// <summary>Config da balança que a empresa definiu no Controle Web (empresa_configs).</summary>
public record ScaleCompanySettings(string? Tipo, string Modo, string? WeightPrefix, int WeightBarcodeDigits,
    int WeightDecimals, int ShowMinDigits, bool ProductPriceFallback);

/// <summary>Configurações de venda do Belbeza Control Web (GET /api/empresa/settings → sales).
/// Conformidade fiscal e regras do caixa que o Settings_Sale do controle-web persiste em
/// empresa_configs. <see cref="Url"/> (default) e <see cref="State"/> (default) decidem NFC-e × SAT
/// — null (servidor antigo) ⇒ sem conformidade fiscal.</summary>
public record SaleSettings(string? Url, string? State, string? Mask, string? StableType, string? Status,
    string? Key, int KeyCode, string? Activation, string? Cnpj, string? Uf, int? Environment,
    string? SignatureAlgorithm, bool Webhook, string? CancelCause, string? FederalSource,
    string? StateSource, string? MunicipalSource, int TaxRecalcDays, bool ReadTaxOnSale, bool PriceWithTax,
    int DigitalCertReserveDays, int ForceCloseShiftAfterHours, bool EntrySettlementRequired, bool IsBalanced);

/// <summary>Configurações de mesas & comandas do Belbeza Control Web (GET /api/empresa/settings →
/// tables). Toggles que o Settings.Tables do controle-web persiste em empresa_configs; sao servidos
/// no <c>/sync/down</c> pra o caixa refletir na hora (webhook <c>tables_settings_applied</c>).</summary>
public record TableSettings(bool Active, bool QuantityExtra, bool EnforceMax, bool AttUnpaid,
    bool ForceCloseAtt, int DefaultPersons, int ExpirationHours, int MaxItemQty, int MaxItemValue,
    bool AllowRequestToMakeAauPayment);

/// <summary>
/// Jpeg is a string, so the image bytes travel as text in the JSON body rather than as raw binary.
/// </summary>
public record ThumbsRequest(int ProductId, string Jpeg);

public record ThumbsResponse(int Ok);

/// <summary>
/// Sale, items and payments travel as three separate members; the nested Items and Payments on Sale
/// are nullable and are not this input's item list.
/// </summary>
public record SaleInput(Sale Sale, IReadOnlyList<SaleItem> Items, IReadOnlyList<SalePayment> Payments);

/// <summary>Venda remota — espelha Belbeza.Ui.Api.Sale (a venda vista pelo operador).</summary>
public record Sale(int Id, string? UuidSale, DateTimeOffset AttAt, DateTimeOffset? ClosedAt,
    int? ClientId, string? ClientName, string Status, int? CashId, int? MatrixId, bool Archived,
    decimal Discount, decimal Addition, string? FiscalStatus, string? ErrorSefaz,
    SaleItem[]? Items, SalePayment[]? Payments);

/// <summary>Página do histórico de NFC-e (featurette 12.4.0) — GET /api/sales.</summary>
public record SalePage(Sale[] Rows, int Total, int Page, int PageSize);

/// <summary>Cancelamento de NFC-e — espelha Belbeza.Ui.Api.SaleCancelRequest (ADR 101.4/109.5).</summary>
public record SaleCancelInput(int HubId, string? DhRecbto, string? NProt, string Justificativa, string X_Usuario);

/// <summary>Resultado do cancelamento — espelha Belbeza.Ui.Api.SaleCancelResult.</summary>
public record SaleCancelResult(string Cstat, string Status, string Mensagem, string Xml);

/// <summary>Emissão de NFC-e — espelha Belbeza.Ui.Api.NfceEmitRequest (ADR 98): a matriz monta,
/// assina (A1/SAT conforme o Hub) e transmite; o caixa SÓ recebe o resultado + DANFE + XML.</summary>
public record NfceEmitInput(int HubId, string Cnpj, IReadOnlyList<NfceEmitItem> Items,
    IReadOnlyList<SalePayment>? Pagamentos, string? Cpf = null,
    string? ClienteId = null, string? ClienteNome = null, string? ClienteEndereco = null);

/// <summary>NFC-e emitida — espelha Belbeza.Ui.Api.NfceSummary (GET /api/sales/{hubSaleId} → nfce).</summary>
public record NfceSummary(int Id, string State, int LojaId, string Chave, int Serie, int Numero,
    int ModFiscal, int Cstat, string? Motivo, bool Sync, int ContingenciaOffline, int Tries,
    decimal Total, string? JpegdanfeHash, string? FileDanfe, string? FileXmlEnvio);

/// <summary>DANFE do escritório — GET /api/escritorio/danfe/{hubSaleId} e /danfe/chave/{chave}
/// (cópia sem IM/IE do cliente; entra no Template de impressão como NFCEDANFEEMPRESA).</summary>
public record Danfe(string Jpeg);

/// <summary>Página de clientes do Escritório (clientes pfemp) — GET /api/tabela/clientes.</summary>
public record CustomerPickerPage(Party[] Rows, int Total, int Page, int PageSize);

/// <summary>Conta-corrente (fiado) de um cliente — GET /api/customers/{id}/credit.</summary>
public record CustomerCredit(decimal Balance, decimal Limite);

/// <summary>Visão do caixa no Escritório — GET /api/caixa-remoto/overview.</summary>
public record CashOverview(CashSession[]? Sessions, CashSessionPage Historico);

/// <summary>Sessão de caixa (turno ⇄ caixa físico). Status: open | closed | forced_closed.</summary>
public record CashSession(int Id, int MatrixId, int UserId, string UserName, string Status,
    DateTimeOffset InicioAt, DateTimeOffset? FimAt, decimal Amount, decimal? Suggested, decimal? Difference,
    decimal Quantity, int TotalSales, decimal TotalAmount, decimal TotalDiscount, decimal TotalAddition,
    string? Note, bool Signature);

/// <summary>Página do histórico de sessões — GET /api/cash/sessions.</summary>
public record CashSessionPage(CashSession[] Rows, int Total, int Page, int PageSize);

/// <summary>
/// Opening, movement and closing share one shape but stay separate types, so each endpoint keeps
/// its own contract in the serialization context.
/// </summary>
public record CashOpenInput(decimal Amount, string? Note);
public record CashMovementInput(decimal Amount, string? Note);
public record CashCloseInput(decimal Amount, string? Note);

/// <summary>Release mais novo publicado pra um canal — GET /api/release/check (módulo API2).</summary>
public record ReleaseInfo(int? Version, string? ReleaseName, string? Appversion, string? FileAppUpdate,
    string? FileAppHash, string? BelbezaSetupName, string? BelbezaVerName, string? MobileAppUpdate,
    string? MobileAppHash, string? MobileAppVer, string? MobileSetup);

// ── Módulo Belbeza Control −Id (dashboard + cadastros) ──

/// <summary>Painel — GET /api/dashboard?days=N (KPIs + séries + donut + top produtos).</summary>
public record DashboardData(decimal AmountSold, decimal ChangeToday, decimal AmountYesterday,
    int TotalSales, int ChangeSalesToday, int SalesYesterday, string? TopPaymentLabel, int TopPaymentCount,
    int GoalReached, int APrazoOpen, string[]? PaymentLabels, int[]? PaymentCounts, decimal[]? PaymentAmounts,
    string[]? PayLabels, double[]? PaySeries, double[]? FibSup, double[]? FibInf, string[]? LineLabels,
    double[]? LineYesterday, double[]? LineToday, string[]? StackLabels, double[]? StackCash,
    double[]? StackDebit, double[]? StackCredit, double[]? StackPix, double[]? StackAPrazo,
    double[]? StackOther, double[]? StackTransfer, string[]? CancelN, double[]? CancelDates,
    DashTopProduct[]? TopProducts);

/// <summary>Página de clientes/fornecedores — GET /api/empresa/parties.</summary>
public record PartyPage(Party[] Rows, int Total, int Page, int PageSize);

/// <summary>Cliente/fornecedor — criação 201, edição 204.</summary>
public record Party(int Id, int MatrixId, string Nome, string TipoPessoa, string Billing, string RegimeIcms,
    string Cnpj, string Inscricao, string Telefone, string Email, int CepId, string Address, string Complemento,
    string Municipio, string Codigo, string Uf, string Codigopais, string Pais, int Isuser, decimal Credito,
    decimal CreditoDisponivel, string StatusCadastral, string FonteCadastral, DateTimeOffset? DataConsultaCnpj);

/// <summary>Dados do CNPJ normalizados — GET /api/parties/cnpj-lookup.</summary>
public record CnpjImportResult(int Id, string Nome, string Cnpj, string TipoPessoa, string StatusCadastral,
    string RegimeIcms, DateTimeOffset? DataConsultaCnpj, bool Conflito, string? CnpjOrigem, int Status,
    int PartyId);

/// <summary>Resultado do CEP — GET /api/util/cep/{cep}. Bairro diverge do controle-web (NULL ⇒ vazio).</summary>
public record CepInfo(int Status, int CepId, string? Cep, string? Address, string? ComplementCep, string? Cod,
    string? Municipio, string? Uf, string? Bairro, string Mensagem);

/// <summary>
/// Unlike Party, this input has no Id or MatrixId; those are assigned by the server.
/// </summary>
public record PartyInput(string Nome, string TipoPessoa, string Billing, string Cnpj, string Inscricao,
    string Telefone, string Email, int CepId, string Address, string Complemento, string Municipio, string Codigo,
    string Uf, string Codigopais, string Pais, int Isuser, decimal Credito);

/// <summary>
/// TipoPessoa is the only nullable field here, so it is omitted from the request when not given.
/// </summary>
public record CnpjImportInput(string Cnpj, string Codigopais, string Pais, string? TipoPessoa);

/// <summary>Atualizar o limite de crédito (Crédito Direto) — PUT /api/customers/{id}/credit-limit.</summary>
public record CreditLimitInput(decimal Limite);

/// <summary>Resultado genérico GET/PUT { Ok } (206/304 também retornam Ok=false sem erro de cliente).</summary>
public record OkResult(bool Ok);

/// <summary>Estoque — GET /api/stock.</summary>
public record StockPage(StockRow[] Rows, int Total, int Page, int PageSize);

/// <summary>
/// QtyBoxes and Total are int while Units and Minimum are decimal, so unit counts may be fractional
/// but box counts may not.
/// </summary>
public record StockRow(int Id, int MatrixId, int ProductId, int QtyBoxes, decimal Units, decimal Minimum,
    int Total, string ProductName, int Category, DateTimeOffset? LastMovementAt, string LastMovementType);

/// <summary>Movimentos — GET /api/stock/movements; stockId=0 = todos da loja.</summary>
public record StockMovementPage(ListedMovement[] Rows, int Total, int Page, int PageSize);

/// <summary>
/// Quantity and QtyBoxes are int, while Value and Units are decimal.
/// </summary>
public record StockMovementInput(int StockId, int Quantity, int QtyBoxes, decimal Value, decimal Units, string Note);

/// <summary>Resultado do ajuste manual — POST/DELETE /api/stock/movements.</summary>
public record StockMovementResult(decimal CustoMedio, MovimentacaoEstoqueEntity[]? Movements);

/// <summary>
/// Minimum is decimal, matching StockRow.Minimum.
/// </summary>
public record StockMinInput(decimal Minimum);

/// <summary>Compras — GET /api/purchases.</summary>
public record PurchasePage(Purchase[] Rows, int Total, int Page, int PageSize);

/// <summary>
/// ClientId and ClientName are required here, while Code and NfeNumber may be null.
/// </summary>
public record Purchase(int Id, string? Code, int ClientId, string ClientName, DateTimeOffset AttAt,
    string? NfeNumber, string Status, decimal Total);

/// <summary>
/// Itens is a non-nullable array; send an empty array, not null, when a purchase has no items.
/// </summary>
public record PurchaseInput(int ClientId, DateTimeOffset AttAt, string? NfeNumber, PurchaseItem[] Itens);

/// <summary>Financeiro — GET /api/finance/entries.</summary>
public record FinanceEntryPage(IReadOnlyList<FinanceEntryRow> Rows, string? Next, FinanceSummary? Summary);

/// <summary>
/// Dates arrive as long numbers in fields suffixed Ms, and amounts arrive already formatted as
/// strings, so these rows are for display and not for arithmetic.
/// </summary>
public record FinanceEntryRow(string Uuid, string Type, string Party, string DescricaoOrigem, string Docs,
    string Status, long EmitidoMs, long VenceMs, long PagoMs, string AmountFormatted, string SaldoFormatted,
    bool Vencido);

/// <summary>
/// Pagamento is null while the entry is still unpaid; Saldo and Pagos are kept as separate fields.
/// </summary>
public record FinanceEntry(int Id, int PfempId, string Descricao, DateTimeOffset Emitido, DateTimeOffset Vence,
    DateTimeOffset? Pagamento, decimal Amount, decimal Saldo, decimal Pagos, string? Docs, string? Bordero,
    string? NatCode, int MatrixId, int? ClienteId);

/// <summary>
/// ClientId and NatCode are the only optional fields; Docs and Bordero must be sent even when
/// empty.
/// </summary>
public record FinanceEntryInput(int? ClientId, string Descricao, DateTimeOffset Emitido, DateTimeOffset Vence,
    decimal Amount, string Docs, string Bordero, string Tipo, string? NatCode);

/// <summary>
/// Valor and Fecha are nullable, so under WhenWritingNull they are omitted when not provided.
/// </summary>
public record SettlementInput(decimal? Valor, DateTimeOffset? Fecha, bool UsarCredito);

/// <summary>
/// A null Reason is left out of the request body.
/// </summary>
public record EntryCancelInput(string? Reason);

/// <summary>Relatório Java — GET /api/relatorios/vendas → SalesReport.</summary>
public record SalesReport(decimal Total, int TotalNota, string TotalNotaLbl, string MalaDireta, int Atendimentos,
    string ValorMedio, ComparisonVsPrev ComparisonVsPrev);
