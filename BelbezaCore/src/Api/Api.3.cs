using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

// ===== Pareamento ==========================================================

public sealed class PairRequest
{
    public string? Username { get; set; }
    public string? Password { get; set; }
    public string? CompanyFilter { get; set; }
    public string? BaseUrl { get; set; }
}

public sealed class PairResult
{
    /// <summary>Estados: selected | auth-error | communication-error.</summary>
    public string? Status { get; set; }
    public string? Message { get; set; }
    public string? CompanyId { get; set; }
    public string? CompanyName { get; set; }
}

// ===== Login do operador (sincroniza permissoes do PDV) ======================

public sealed class OperatorLoginInput
{
    public string? Username { get; set; }
    public string? Password { get; set; }
}

/// <summary>POST /operator/login. permissions/permissionLevel/canCancelPastSale
/// refletem as mesmas regras do modulo web (isAdmin, acesso a modulo,
/// nivel de usuario e cancelamento de venda passada).</summary>
public sealed class OperatorLoginResult
{
    public string? UserId { get; set; }
    public string? FullName { get; set; }
    public bool IsAdmin { get; set; }
    public int? PermissionLevel { get; set; }
    public bool CanCancelPastSale { get; set; }
    public string[]? Permissions { get; set; }
}

// ===== Erros ===============================================================

public sealed class ApiErrorBody
{
    public string? Error { get; set; }
}

// ===== Catalogo ============================================================

public sealed class ProductSyncPage
{
    public List<ProductSync>? Products { get; set; }
    public List<ProductCategorySync>? Categories { get; set; }
    public List<PaymentMethodConfig>? PaymentMethods { get; set; }
    public ScaleCompanySettings? Scale { get; set; }
    public SaleSettings? Sale { get; set; }
    public ComandeiraConfig? Comandeira { get; set; }
    public List<TableStation>? TableStations { get; set; }
    public PizzaCatalog? Pizza { get; set; }
    public ObservationCatalog? Observations { get; set; }
    /// <summary>
    /// Total is the server-side count and can be larger than the lists on this page. Keep paging
    /// until the rows received reach Total.
    /// </summary>
    public int Total { get; set; }
}

/// <summary>Grupo de cadastro do produto (Product.category do servidor).
/// Alimenta o pre-agrupamento por setor no KDS e relatorios sem depender de
/// prefixos em italico (que o bilhete de cozinha/barra interpreta).</summary>
public sealed class ProductCategorySync
{
    public string Id { get; set; } = "";
    public string? Name { get; set; }
}

/// <summary>GET /payment-methods/config — formas de pagamento cadastradas no
/// servidor (com acrescimo, parcelamento e conta/maquininha vinculada), para o
/// PDV em modo nuvem oferecer a mesma lista do caixa local.</summary>
public sealed class PaymentMethodConfig
{
    public string Id { get; set; } = "";
    /// <summary>
    /// Sorting uses SortOrder; Name can be null.
    /// </summary>
    public string? Name { get; set; }
    public int SortOrder { get; set; }
    public bool AllowsChange { get; set; }
    /// <summary>
    /// IsActive and CardSurchargeFullFees default to true. A response that omits either key reads
    /// as true, not false.
    /// </summary>
    public bool IsActive { get; set; } = true;
    public decimal FeePercent { get; set; }
    public int MaxInstallments { get; set; }
    public bool CardSurchargeFullFees { get; set; } = true;
    public string? LinkedBankAccountId { get; set; }
}

/// <summary>Configuracoes de balanca do tenant vindas no sync de catalogo.</summary>
public sealed class ScaleCompanySettings
{
    public bool ScaleEnabled { get; set; }
    public int? EanPriceDigits { get; set; }
    public string? EanPriceMode { get; set; }
    public int? EanValueDivisor { get; set; }
}

/// <summary>Flags do tenant que o PDV aplica local (paridade cloud ↔ local).
/// <c>PriceHolidayDecreases</c> é exclusiva do cloud: o PDV local instalado
/// conserva o padrão definitivo (feriado encarece).</summary>
public sealed class SaleSettings
{
    public bool PriceHolidayDecreases { get; set; }
}

/// <summary>Miniaturas de produto sob demanda (GET /products/thumbs).
/// Uma chamada por lote evita o burst de centenas de GETs no primeiro sync.</summary>
public sealed class ThumbsRequest
{
    public List<string>? Ids { get; set; }
}

public sealed class ThumbsResponse
{
    /// <summary>productId → data URL webp (<c>data:image/webp;base64,…</c>).</summary>
    public Dictionary<string, string>? Thumbs { get; set; }
}

// ===== Vendas (espelha V1.SaleInput do caixa local) =========================

// Kind/SizeName/Flavors/Extras/Ingredients do sabor: o servidor recalcula o preco.
// IsAcai/IsSorvete/IsBurger: marcadores locais, nao vao no JSON.
// PriceRule/ListPriceCents/ComboId/ComboName/ComboGroup/ComboSlot/Note/Line:
// passagem opaca (eco). ListPriceCents vai null: o server sempre recalcula.
public sealed class SalePizza
{
    /// <summary>
    /// Kind is declared non-nullable with no initializer, so callers must set it in the object
    /// initializer. A SalePizza built without it serializes Kind as null, and WhenWritingNull then
    /// drops the key.
    /// </summary>
    public string Kind { get; init; }
    public string? SizeId { get; init; }
    public string? SizeName { get; init; }
    public IReadOnlyList<PizzaQuoteFlavor>? Flavors { get; init; }
    public PizzaQuoteOption? Crust { get; init; }
    public PizzaQuoteOption? Dough { get; init; }
    public IReadOnlyList<PizzaQuoteExtra>? Extras { get; init; }
    public IReadOnlyList<PizzaQuoteIngredient>? Removals { get; init; }
    public string? PriceRule { get; init; }
    /// <summary>
    /// Unlike SaleInput.ListPriceCents, this one is left null so the server prices the pizza from
    /// Kind, size, flavors and extras.
    /// </summary>
    public long? ListPriceCents { get; init; }
    public string? ComboId { get; init; }
    public string? ComboName { get; init; }
    public int? ComboGroup { get; init; }
    public int? ComboSlot { get; init; }
    public string? Note { get; init; }
    public string? Line { get; init; }
    /// <summary>
    /// The JsonIgnore markers below stay client-side: they never serialize and are never read back
    /// from a response, so a deserialized SalePizza always has them false.
    /// </summary>
    [JsonIgnore]
    public bool IsAcai { get; set; }
    [JsonIgnore]
    public bool IsSorvete { get; set; }
    [JsonIgnore]
    public bool IsBurger { get; set; }
}

/// <summary>itemHoliday vai so na promoção opt-in de feriado; o servidor ignora
/// quando a flag do tenant está desligada (padrão).</summary>
public sealed class SaleInput
{
    public string? ProductId { get; set; }
    public decimal Quantity { get; set; }
    public long? ListPriceCents { get; set; }
    public long? PromoPriceCents { get; set; }
    public string? PriceRule { get; set; }
    /// <summary>
    /// Null omits the key, and per the class summary the server ignores it while the tenant flag is
    /// off. Send it only for the holiday promotion.
    /// </summary>
    public bool? ItemHoliday { get; set; }
    public SalePizza? Pizza { get; set; }
}

public sealed class Sale
{
    public string? Id { get; set; }
    public string? CompanyId { get; set; }
    public string? SaleNumber { get; set; }
    /// <summary>
    /// Sale totals are whole cents in long, while SaleLine and SalePayment amounts are decimal.
    /// Convert between the two explicitly; for example 1250 cents is 12.50.
    /// </summary>
    public long TotalValue { get; set; }
    public long DiscountValue { get; set; }
    public string? PaymentMethod { get; set; }
    public string? PaymentStatus { get; set; }
    public double QuantityItens { get; set; }
    public DateTime CreatedAt { get; set; }
    public string? Tag { get; set; }
    public string? CustomerId { get; set; }
    public string? CustomerName { get; set; }
    public string? Scope { get; set; }
    public string? Observation { get; set; }
    public bool Holiday { get; set; }
    public int? TableNumber { get; set; }
    public string? CreatedByUserId { get; set; }
    public string? CreatedByName { get; set; }
    public string? CancelReason { get; set; }
    public SaleLine[]? Lines { get; set; }
    public SalePayment[]? Payments { get; set; }
    /// <summary>Diff defasado de impressora: o POST /sales so enfileira o pedido pra
    /// cozinha/barra. Vem preenchido em GET /sales/{id} (ultimos ~20 pedidos), pra
    /// o PDV seed _enqueuedOrderIds e reimprimir so o adicionado num aparelho
    /// mobile que nunca hidratou esta venda (tablet com cache local vazio).</summary>
    public int OrderSeq { get; set; }
    public string? KitchenName { get; set; }
    public string? BarName { get; set; }
}

public sealed class SalePayment
{
    public string? Id { get; set; }
    public string? SaleId { get; set; }
    public string? PaymentMethod { get; set; }
    public decimal Amount { get; set; }
    public int? InstallmentCount { get; set; }
    public string? UserId { get; set; }
    public string? Nsu { get; set; }
    public string? AuthorizationCode { get; set; }
    public string? CardBrand { get; set; }
    public string? CardType { get; set; }
    public int? BankFlagId { get; set; }
    public string? BankFlagName { get; set; }
}

public sealed class SalePage
{
    public List<Sale>? Sales { get; set; }
    /// <summary>
    /// Same paging rule as ProductSyncPage.Total.
    /// </summary>
    public int Total { get; set; }
}

public sealed class NfceSummary
{
    public string? Chave { get; set; }
    public long? Cupom { get; set; }
    public string? Estado { get; set; }
    public string? Status { get; set; }
    public string? CreatedAt { get; set; }
    public string? Protocolo { get; set; }
}

/// <summary>Resposta de GET /sales/{id}/danfe (HTML 80mm pronto).</summary>
public sealed class Danfe
{
    public string? Html { get; set; }
    public string? Version { get; set; }
}

/// <summary>
/// POST /sales/{id}/cancel é a rota administrativa (maestro + fiscal NFC-e):
/// o tablet do garçom foi removido, mas o comando continua na API para futuras
/// interfaces administrativas. O PDV mobile usa Api.CancelSaleMobile() →
/// POST /sales/{id}/cancel-mobile.
/// </summary>
public sealed class SaleCancelInput
{
    public string? Reason { get; set; }
}

/// <summary>
/// Resultado do cancelamento remoto. estornoFinanceiro indica se a NFC-e de
/// estorno foi enfileirada (sem isso a venda ia virar cancelada com o documento
/// fiscal ainda valido na SEFAZ). nfceEstorno reusa o DocFiscalResult do PDV
/// desktop (shape identico: chave/cupom/status).
/// </summary>
public sealed class SaleCancelResult
{
    public bool Ok { get; set; }
    public string? AlreadyCancelled { get; set; }
    public bool EstornoFinanceiro { get; set; }
    public bool EstornoProblem { get; set; }
    public string? EstornoFeedback { get; set; }
    /// <summary>
    /// NfceEstorno is object, so with source generation it deserializes as a JsonElement
    /// (registered below). It has to be read by property name, not cast to a typed result.
    /// </summary>
    public object? NfceEstorno { get; set; }
    public Sale? Sale { get; set; }
}

public sealed class NfceEmitInput
{
    public string? CustomerId { get; set; }
}

/// <summary>
/// Corpo opcional de POST .../sales/{id}/nfce/emit. DiscountCents aplica um
/// desconto manual (R$, cap = DISCOUNT_CAP_PERCENT do catalogo) rateado
/// proporcionalmente entre os itens da NFC-e na emissao.
/// </summary>
public sealed class EmptyInput
{
    public string? CustomerId { get; set; }
    public long? DiscountCents { get; set; }
}

// ===== Clientes ============================================================

public sealed class CustomerPickerPage
{
    public List<CustomerPicker>? Customers { get; set; }
    /// <summary>
    /// When true, the search hit the server's result cap, and Customers may be incomplete even when
    /// Total is larger.
    /// </summary>
    public bool SearchCapped { get; set; }
    public int Total { get; set; }
}

public sealed class CustomerCredit
{
    public decimal CreditBalance { get; set; }
    public decimal CreditLimit { get; set; }
}

// ===== Caixa ===============================================================

public sealed class CashOverview
{
    public CashSession? CurrentSession { get; set; }
    public List<CashMovementAccount>? Accounts { get; set; }
}

public sealed class CashSession
{
    public string? Id { get; set; }
    public string? ReferenceDateISO { get; set; }
    public DateTime OpenedAt { get; set; }
    public DateTime? ClosedAt { get; set; }
    public string? OpenedByUserId { get; set; }
    public string? OpenedByName { get; set; }
    public string? ClosedByUserId { get; set; }
    public string? Status { get; set; }
    public bool IdleAutoClosedFlag { get; set; }
    public string? OpenNotes { get; set; }
    public string? CloseNotes { get; set; }
    public CashMovement[]? Movements { get; set; }
}

public sealed class CashSessionPage
{
    public List<CashSession>? Sessions { get; set; }
    public int Total { get; set; }
}

// ===== Abertura e requisicoes do operador (Phase B) ========================

public sealed class CashOpenInput
{
    public string? ReferenceDateISO { get; set; }
    public string? OpenNotes { get; set; }
}

/// <summary>Corpo de supply / withdrawal / adjust.</summary>
public sealed class CashMovementInput
{
    public string? AccountId { get; set; }
    public decimal? Amount { get; set; }
    public decimal? NewBalance { get; set; }
    public string? Description { get; set; }
}

public sealed class CashCloseInput
{
    public string? CloseNotes { get; set; }
}

public sealed class ReleaseInfo
{
    public string? Version { get; set; }
    public string? Notes { get; set; }
    public bool Mandatory { get; set; }
}

/// <summary>OPERADOR/caixa::dashboard — AppDashboardData, shape canonico do
/// app (nao achatar campos na raiz).</summary>
public sealed class DashboardData
{
    public DashboardReceivable? Receivable { get; set; }
    public DashboardCash? Cash { get; set; }
    public DashboardTop? Top { get; set; }
}

// ===== Saidas do caixa mobile: mercado + vales de funcionario ==============
// No PDV os vales sao saidas de caixa (SUPPLIER purchase / EMPLOYEE withdrawal,
// "VALE"). No mobile o lancamento e simplificado: so valor + descricao/motivo,
// direto na conta do caixa (CSH) pela sessao aberta — por isso sao expenses na
// API, AppendIdempotentError+OutboxQueue offline.

public sealed class PartyPage
{
    public List<Party>? Rows { get; set; }
    public int Count { get; set; }
}

/// <summary>Fornecedor do mercado / funcionario do vale. Em
/// <c>GET /suppliers?embed=openBalance</c> traz <c>OpenBalance</c>, mapa chave
/// (<c>"e:"+PartyEntryType</c> para vales, <c>"s:"</c> para compras ao
/// fornecedor de mercado local) → saldo total aberto. Cadastro legado sem
/// classificacao fica fora dos vales; mercado-fornecedor vai so em <c>"s:"</c>.</summary>
public sealed class Party
{
    public string? Id { get; set; }
    public string? Name { get; set; }
    public string? TradeName { get; set; }
    public string? Cnpj { get; set; }
    public string? Cpf { get; set; }
    public string? Phone { get; set; }
    public string? Fone { get; set; }
    public bool Active { get; set; }
    public bool CustomerFlag { get; set; }
    public string? Email { get; set; }
    public decimal CreditLimit { get; set; }
    public decimal CreditBalance { get; set; }
    public bool AllowOpenAccount { get; set; }
    public string? AddressLine { get; set; }
    public string? AddressNumber { get; set; }
    public string? AddressComplement { get; set; }
    /// <summary>Bairro do cadastro (GET /suppliers?search=) — o mercado usa o
    /// valor salvo no servidor como padrao da nota de compra.</summary>
    public string? AddressDistrict { get; set; }
    /// <summary>
    /// The full type name is spelled out here while other members use the imported Dictionary. Both
    /// refer to the same generic type.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, decimal>? OpenBalance { get; set; }

    /// <summary>Atalhos para <see cref="OpenBalance"/> das chaves v2
    /// (<c>e:CREDIT</c> vale, <c>s:MARKET</c> compra ao fornecedor de mercado).
    /// Sem a chave (lancto de 1 valor, backend antigo) devolve 0. O PDV
    /// mobile agrupa vale por <c>e:</c> e compra por <c>s:</c>.</summary>
    public decimal EmployeeBalance => OpenBalanceFor("e:CREDIT");
    public decimal SupplierBalance => OpenBalanceFor("s:MARKET");

    /// <summary>Saldo em aberto da chave classificada; 0 para a chave crua.</summary>
    public decimal OpenBalanceFor(string kind) =>
        OpenBalance is not null && OpenBalance.TryGetValue(kind, out var v) ? v : 0m;
}

public sealed class PartyInput
{
    public string? Name { get; set; }
    public string? TradeName { get; set; }
    public string? Cnpj { get; set; }
    public string? Cpf { get; set; }
    public string? Phone { get; set; }
    public string? Fone { get; set; }
    public bool? Active { get; set; }
    public string? Email { get; set; }
    public decimal? CreditLimit { get; set; }
    public bool? AllowOpenAccount { get; set; }
    public string? AddressLine { get; set; }
    public string? AddressNumber { get; set; }
    public string? AddressComplement { get; set; }
    /// <summary>Bairro da nota de compra no mercado (aberta-cnpj preenche pela BrasilAPI).</summary>
    public string? AddressDistrict { get; set; }
}

/// <summary>Nota NF-e lida da chave de acesso pelo servidor — POST
/// /purchases/import.
/// <list type="bullet">
/// <item><c>Status</c> = "imported": <c>Imported</c> veio preenchido (a nota
/// ja vem como compra pronta da v2; o operador so confere e salva).
/// Vencimentos > hoje viram parcelas abertas.</item>
/// <item><c>Status</c> = "already_imported": <c>Existing</c> aponta a compra
/// que ja existe com essa chave — o PDV abre ela para conferencia em vez de
/// lancar segunda.</item>
/// <item><c>Status</c> = "needs_registration": faltou CPF/CNPJ do fornecedor
/// na nota; o PDV pega o documento do mercado (KindHint/Document nao vem).
/// (Resposta antiga, <c>status</c> "draft" + Draft, vira duplicata — o
/// servidor novo ja mata a nota no momento do import.)</item></list></summary>
public sealed class CnpjImportResult
{
    public string? Status { get; set; }
    public CnpjImportParty? Party { get; set; }
    public string? PartyKindHint { get; set; }
    public string? Document { get; set; }
    public CnpjImportPurchaseDraft? Draft { get; set; }
    public CnpjImportPartyInput? PartyInput { get; set; }
    public Purchase? Imported { get; set; }
    public PurchaseExisting? Existing { get; set; }
}

/// <summary>Endereco por CEP (AwesomeAPI). Numero/complemento o PDV pergunta —
/// o CEP nao traz. Falha silenciosa no cliente (digitar a mao).</summary>
public sealed class CepInfo
{
    public string? StreetAddress { get; set; }
    public string? District { get; set; }
    public string? City { get; set; }
    public string? UfCode { get; set; }
}

/// <summary>PATCH /customers|suppliers/{id}/credit-limit.</summary>
public sealed class CreditLimitInput
{
    public decimal CreditLimit { get; set; }
}

/// <summary>Resposta do PATCH credit-limit.</summary>
public sealed class OkResult
{
    public bool Ok { get; set; }
}

// ===== Mesas / balcao ========================================================
// GET/POST/PATCH /api/v2/mobile/tables[/{id}[/action]]; action = open |
// pizza-control | link | tag | launch | cancel-item | transfer | merge |
// merge-many | cancel | emit-bill | pay | unlink | claim | forfeit. Paridade
// web↔mobile, menos o NFC-e do cupom na mesa (MesaMobileController).

public sealed class TableSettings
{
    public int MaxTables { get; set; }
    public string? CashMode { get; set; }
    public int? CashAccountCash { get; set; }
    public int? CashAccountCard { get; set; }
    public bool PizzaTableControl { get; set; }
    public string? PizzaFlavorAlert { get; set; }
    public string? LastUpdate { get; set; }
    // serviceClosed no fechamento da conta (aplica % servidor). Default true.
    public bool DefaultCloseService { get; set; } = true;
    public string? ServiceLine { get; set; }
    public string? Layout { get; set; }
    public int? LayoutColumns { get; set; }
    // Buzina central que toca no PDV quando entra venda de mesa/balcão.
    public bool WaiterOrderAlert { get; set; } = true;
    // Tablet-garçom (NFC): exigir o crachá antes da mesa, bypass por mesa,
    // PinRequired = a venda rápida pedir o PIN do operador — paridade web↔mobile.
    public bool WaiterModeRequired { get; set; }
    public bool PinRequired { get; set; }
}

public sealed class StockPage
{
    public List<StockRow>? Rows { get; set; }
    public int Count { get; set; }
    public int LowCount { get; set; }
}

public sealed class StockRow
{
    public string? ProductId { get; set; }
    public string? Name { get; set; }
    public double Stock { get; set; }
    public double? StockMin { get; set; }
    public double MeasureStep { get; set; }
    public string? Kind { get; set; }
    public string? Type { get; set; }
    public string? BarString { get; set; }
    public string? Category { get; set; }
    public double PurchaseValue { get; set; }
    public double ControlStock { get; set; }
}

public sealed class StockMovementPage
{
    public List<StockMovement>? Rows { get; set; }
    public int Count { get; set; }
}

public sealed class StockMovementInput
{
    public int? ProductId { get; set; }
    public double? Quantity { get; set; }
    public string? Type { get; set; }
    public string? OriginType { get; set; }
    public string? OriginId { get; set; }
    public double? UnitaryValue { get; set; }
    public string? Note { get; set; }
}

public sealed class StockMovementResult
{
    public int? ProductId { get; set; }
    public double Stock { get; set; }
}

public sealed class StockMinInput
{
    /// <summary>
    /// Non-nullable, so a value of 0 is always sent and clears the minimum.
    /// </summary>
    public double StockMin { get; set; }
}

public sealed class PurchasePage
{
    public List<Purchase>? Rows { get; set; }
    public int Count { get; set; }
}

/// <summary>Nota de compra (viva) — tambem o corpo POST/PUT de
/// /api/v2/mobile/purchases. SupplierId: party do mercado (GET /purchases
/// embute Supplier — TradeName/Name, CPF/CNPJ). IsDraft: rascunho revisavel
/// (default do mercado), nao lanca estoque/credito; publicar = PUT
/// isDraft:false. IsFinalConsumer = consumidor final (sem fornecedor
/// cadastrado; servidor espelha docNumber em invoiceNumber). Delta de
/// estoque por produto na resposta (quanto mexeu + estoque atual).</summary>
public sealed class Purchase
{
    public string? Id { get; set; }
    public string? SupplierId { get; set; }
    public string? DocNumber { get; set; }
    public decimal TotalValue { get; set; }
    public string? Nfe { get; set; }
    public bool IsDraft { get; set; }
    public bool IsFinalConsumer { get; set; }
    public DateTime? CreatedAt { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public Party? Supplier { get; set; }
    public List<PurchaseItem>? Items { get; set; }
    public List<StockDelta>? StockDeltas { get; set; }
}
/// <summary>Corpo de cadastro da nota. Creditos de estoque (origin IDs
/// gerados pelo servidor, para o counter-movimento no cancelamento):
/// CPL|purchaseId|iNNN = valor integral (sequencia); CNC|purchaseId|iNNN =
/// custo excedente, so se a compra ja nasceu consolidada.</summary>
public sealed class PurchaseInput
{
    public string? DocNumber { get; set; }
    public string? Nfe { get; set; }
    /// <summary>
    /// These flags are bool? so that leaving them null omits them from a PUT. Sending false for
    /// IsDraft is what publishes the purchase, so only set it when a publish is intended.
    /// </summary>
    public bool? IsDraft { get; set; }
    public bool? IsFinalConsumer { get; set; }
    /// <summary>Corpo do cadastro (POST/PUT purchases): Id do fornecedor.</summary>
    public string? SupplierId { get; set; }
    public List<PurchaseItem>? Items { get; set; }
    /// <summary>true = so calcula os deltas de estoque (nada e gravado).</summary>
    public bool DryRun { get; set; }
}

public sealed class FinanceEntryPage
{
    public List<FinanceEntry>? Rows { get; set; }
    public int Count { get; set; }
}

public sealed class FinanceEntry
{
    public string? Id { get; set; }
    public string? CustomerId { get; set; }
    public string? Type { get; set; }
    public decimal Value { get; set; }
    public decimal PaidValue { get; set; }
    public string? Status { get; set; }
    public string? SaleId { get; set; }
    public string? Description { get; set; }
    public string? Reference { get; set; }
    public int InstallmentNumber { get; set; }
    public int InstallmentTotal { get; set; }
    public double TimesLate { get; set; }
    public string? CreatedByUserId { get; set; }
    public decimal Fine { get; set; }
    public decimal Interest { get; set; }
    public decimal RefundValue { get; set; }
    public long? BankAccountId { get; set; }
    public string? AssociatedEntryId { get; set; }
    public string? AssociatedType { get; set; }
    public string? AssociatedSaleId { get; set; }
    public decimal AssociatedRemaining { get; set; }
    public string? Cnab { get; set; }
    public string? AssociatedDescription { get; set; }
    public string? AssociatedReference { get; set; }
    public decimal AssociatedValue { get; set; }
    public string? ProcessedAt { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime UpdatedAt { get; set; }
    public DateTime? OverrideByUserAt { get; set; }
    public Dictionary<string, string?>? Tags { get; set; }
    public string? OriginId { get; set; }
    public string? Kind { get; set; }
    public string? DetailKind { get; set; }
    public long? BillId { get; set; }
    public long? RecurrenceId { get; set; }
    public long? InstallmentSeriesId { get; set; }
    public long? SupplierId { get; set; }
    public long? EmployeeId { get; set; }
    public decimal OriginalValue { get; set; }
    public decimal CorrectionTotal { get; set; }
    public string? PaymentMethod { get; set; }
    public string? CashSessionId { get; set; }
}

public sealed class FinanceEntryInput
{
    public string? Type { get; set; }
    public decimal? Value { get; set; }
    public string? Description { get; set; }
    public string? Reference { get; set; }
    public string? CustomerId { get; set; }
    public string? BankAccountId { get; set; }
    public int? Installments { get; set; }
    public DateTime? First { get; set; }
    public string? Kind { get; set; }
}

public sealed class SettlementInput
{
    public decimal? Value { get; set; }
    public string? PaymentMethod { get; set; }
    public string? BankAccountId { get; set; }
    public bool? Cash { get; set; }
    public bool? Autopay { get; set; }
    public string? Description { get; set; }
    public string? Reference { get; set; }
    public string? CashSessionId { get; set; }
    public string? CashDestinationAccountId { get; set; }
}

public sealed class EntryCancelInput
{
    public string? Reason { get; set; }
    /// <summary>
    /// RevertCash is always sent, false by default.
    /// </summary>
    public bool RevertCash { get; set; }
}

public sealed class SalesReport
{
    public List<ReportSummary>? Summary { get; set; }
    public List<ReportRow>? Rows { get; set; }
    public List<ReportRow>? Payments { get; set; }
    public List<ReportCatAggRow>? Cats { get; set; }
    public List<ReportRow>? OpCategories { get; set; }
}

public sealed class TableLive
{
    public int TableNumber { get; set; }
    public string? DisplayName { get; set; }
    public int ItemCount { get; set; }
    public double TotalAmount { get; set; }
    public bool Aggregate { get; set; }
    public int? LinkedTable { get; set; }
    public string? LinkedNumber { get; set; }
    public string? KitchenName { get; set; }
    public long? OpenedAt { get; set; }
    public long? CustomerId { get; set; }
    public string? CustomerName { get; set; }
    public string[]? StationsWith { get; set; }
    public TableAccount? TableAccount { get; set; }
    public List<TableWaiter>? Waiters { get; set; }
    public bool IsPizza { get; set; }
    public List<SaleWaiter>? SaleWaiters { get; set; }
    public List<TableStation>? Stations { get; set; }
    public List<TableTicket>? Tickets { get; set; }
}

public sealed class TableAccount
{
    public string? Id { get; set; }
    public int TableNumber { get; set; }
    public string? Token { get; set; }
    public int CashSessionId { get; set; }
    public bool Closed { get; set; }
    public bool ServiceClosed { get; set; }
    public bool OnCredit { get; set; }
    public double Total { get; set; }
    public string? FinancialNote { get; set; }
}

public sealed class TableOpenInput
{
    public List<ItemInput>? Items { get; set; }
}

public sealed class TableLinkInput
{
    public int? TableNumber { get; set; }
    public string? PizzaToken { get; set; }
}

public sealed class TableLinkNumberInput
{
    public int? LinkedTable { get; set; }
}

// Corpo do launch (lançar pedido): items + stations (MESAMOB_LAUNCH_PAYLOAD).
public sealed class TableLaunchInput
{
    public List<ItemInput>? Items { get; set; }
    /// <summary>
    /// token NFC do crachá do garçom (ou null). Com o token ATIVO, antes do
    /// pedido ir pra mesa o servidor bate uma venda própria daquele garçom
    /// (itens exclusivos dele + os da comanda) — a da mesa fica intacta; número
    /// e id seguem a mesma sequência compartilhada.
    /// </summary>
    public string? WaiterToken { get; set; }
}

public sealed class TableCancelItemInput
{
    public string? MesaItemId { get; set; }
    public int? Quantity { get; set; }
}

public sealed class TableMergeInput
{
    public int? Table { get; set; }
}

public sealed class TableMoveItemsInput
{
    public List<TableItemRef>? Items { get; set; }
    /// <summary>
    /// token NFC do crachá (ou null). EXIGIDO quando a mesa-origem tem venda de
    /// OUTRO garçom (servidor responde 403 + needsToken — na titularidade Nível 3
    /// deixa de ser kiosk-only): move os itens DELE (seletivo), só com a senha.
    /// </summary>
    public string? Token { get; set; }
}

/// <summary>
/// sourceTables do merge-many: cada origem é o número da mesa ou o id da venda
/// do balcão ("row:{id}") — mesmo shape do TableRef do sale service.
/// </summary>
public sealed class TableMergeManyInput
{
    /// <summary>
    /// Each entry is either a table number as text or "row:{id}" for a counter sale. A bare number
    /// and a row reference must not be mixed up, because the server tells them apart by that
    /// prefix.
    /// </summary>
    public List<string?>? SourceTables { get; set; }
}

public sealed class TableCancelInput
{
    public string? Reason { get; set; }
}

public sealed class TablePatchInput
{
    public string? DisplayName { get; set; }
    public string? KitchenName { get; set; }
}

public sealed class TablePayInput
{
    public List<PaymentSplit>? Payments { get; set; }
    public double? AmountReceived { get; set; }
    /// <summary>
    /// Cpf is long, so leading zeros of the document are lost on the wire. A CPF that starts with 0
    /// must be padded back to 11 digits when shown or compared.
    /// </summary>
    public long? Cpf { get; set; }
    public string? ExternalReference { get; set; }
    public int? CustomerId { get; set; }
    /// <summary>
    /// permanece aberta após o recebimento total. Os pagamentos são liquidados
    /// em tempo real, mas a venda mesa-* fica PAYMENT PENDING até o contrário
    /// tarde ser confirmado. A Conta voltar a habilitar-se como total remaining.
    /// </summary>
    public bool PartialPayment { get; set; }
}

public sealed class TablePayResult
{
    public bool Ok { get; set; }
    public string? Token { get; set; }
    public bool CanRefund { get; set; }
}

/// <summary>
/// Corpo de claim da sala de Mesas pelo tablet do garçom (NFC): tableNumber +
/// sessionId (Fila de janela pareada). Marca/bloqueia a mesa pra essa sessão
/// (outro aparelho vê cadeado até o PIN liberar/a sessão expirar).
/// </summary>
public sealed class TableClaimInput
{
    public int TableNumber { get; set; }
    public string? SessionId { get; set; }
}

/// <summary>
/// Serviços sobre itens (paridade web↔mobile, só pizza). Corpo de
/// <c>items-service</c>: itemIds + nextStep (já resolvido contra o ciclo da
/// pizza). Corpo de <c>item-discount</c>: itemIds + amount (desconto NOVO de
/// uma vez; cumulativo com o já concedido, limitado ao total do item na mesa).
/// </summary>
public sealed class TableItemsServiceInput
{
    public List<string>? ItemIds { get; set; }
    public string? NextStep { get; set; }
}

public sealed class TableItemDiscountInput
{
    public List<string>? ItemIds { get; set; }
    public double? Amount { get; set; }
}

/// <summary>Corpo do unlink de mesa agregada (/link com action=unlink): o
/// destino {type:"table",number} OBRIGATORIO — exigir a chave inteira evita que
/// o cliente antigo (so djangoTableId na raiz) desfaça no escuro com type
/// omitido assumindo "table". Break de agregacao entre mesas agora propaga a
/// linha sombra ("2") pra coluna kitchenName — antes sobrava travado e todo
/// desvinculo posterior ficava cego.</summary>
public sealed class TableUnmergeInput
{
    /// <summary>
    /// The server requires the whole target; leaving Target null omits the key entirely.
    /// </summary>
    public TableUnlinkTarget? Target { get; set; }
}

/// <summary>
/// Crachá NFC do garçom (tarja '&grave;W:…' na linha-0 da mesa). O servidor é a
/// fonte da verdade (active/closed, pinLocked/sessionLocked) e devolve o que
/// editar, o bloco renderizado e o rótulo da venda.
/// </summary>
public sealed class TableWaiterResolved
{
    public bool Valid { get; set; }
    public string? Token { get; set; }
    public int? CompanyId { get; set; }
    public int? UserId { get; set; }
    public string? UserName { get; set; }
    public string? Description { get; set; }
    public bool Active { get; set; }
    public bool Closed { get; set; }
    public string? OpenedAt { get; set; }
    public string? ClosedAt { get; set; }
    public long? ClosedTimestamp { get; set; }
    public string? CreatedAt { get; set; }
    public bool PinLocked { get; set; }
    public bool SessionLocked { get; set; }
    public bool EditPin { get; set; }
    public bool EditSession { get; set; }
    public bool ForceLock { get; set; }
    // Faixa acima de force-lock: barra também troca a mesa NESTA sessão, sem
    // PIN (handshakes da mesma DeviceSession / link de QR) — autenticação
    // opcional do garçom (paridade web↔mobile).
    public bool ForceLockAlways { get; set; }
    public bool RequirePin { get; set; }
    public bool PinSet { get; set; }
    // Argolas de garçom configuradas na mesa (lista só de mesas ativas). Lugar
    // único exigido pelo crachá só quando há ao menos uma configurada.
    public bool TableWaitersConfigured { get; set; }
    public string? Block { get; set; }
    public string? SaleLabel { get; set; }
    public List<TableWaiter>? Waiters { get; set; }
}

public sealed class LivePromotions
{
    public Promotion[]? NxmRules { get; set; }
    public Promotion[]? DiscountRules { get; set; }
}

public sealed class PromotionPage
{
    public List<Promotion>? Rows { get; set; }
    public int Count { get; set; }
}

public sealed class ComandeiraConfig
{
    public string? Printer { get; set; }
    public string? Size { get; set; }
    /// <summary>
    /// Copies reads as 0 when the key is missing; treat 0 with care rather than as "print no
    /// copies" without checking the rest of the config.
    /// </summary>
    public int Copies { get; set; }
}

public sealed class ComandeiraTicketInput
{
    public string? TableNumber { get; set; }
    public string? KitchenName { get; set; }
    public string? SaleId { get; set; }
    public string? Ticket { get; set; }
    public string? OpenedAt { get; set; }
}

/// <summary>
/// Resultado do POST /comandeira/ticket. O Ticket kit (agregado do dia) sai
/// no cloud — se a impressão falhou no tablet, Ok volta false + TicketKitReason
/// e o operador refaz o "imprimir no PDV"; senão Ok true + sinal.
/// </summary>
public sealed class ComandeiraTicketResult
{
    public bool Ok { get; set; }
    public bool NoPrinter { get; set; }
    /// <summary>
    /// Kit is likewise an untyped JsonElement.
    /// </summary>
    public object? Kit { get; set; }
}

public sealed class ComandeiraTicket
{
    public string? SaleId { get; set; }
    public string? TableNumber { get; set; }
    public string? KitchenName { get; set; }
    public DateTime TicketAt { get; set; }
    public bool Served { get; set; }
}

public sealed class PizzaCatalog
{
    public bool Ok { get; set; }
    public double BasePrice { get; set; }
    public long Version { get; set; }
    public long StyleSignature { get; set; }
    public long AppliedAt { get; set; }
    /// <summary>
    /// The catalogue sections are object and arrive as JsonElement. The client reads them itself;
    /// changing any of them to a typed property also needs that type registered in the context.
    /// </summary>
    public object? Sizes { get; set; }
    public object? Flavors { get; set; }
    public object? CrustOptions { get; set; }
    public object? DoughOptions { get; set; }
    public object? EdgeFlavors { get; set; }
    public int ExtrasMaxTotal { get; set; }
    public int ExtrasMaxPerAction { get; set; }
    /// <summary>
    /// The extra limits are plain counts, and 0 is the value when the server omits them.
    /// </summary>
    public int ExtrasTotalSelected { get; set; }
    public object? Ingredients { get; set; }
    public object? PriceRuleRanking { get; set; }
    public object? EdgeStyle { get; set; }
    public object? HalfStyle { get; set; }
    public object? EdgeAllowedKinds { get; set; }
    public object? ExtrasIngredientFilter { get; set; }
    public object? ExtrasCategoryFilter { get; set; }
    public object? AvailableForReseller { get; set; }
    public object? Combos { get; set; }
    public object? AcaiBase { get; set; }
    public object? AcaiComplements { get; set; }
    public object? AcaiOptionFilter { get; set; }
    public object? BurgerBase { get; set; }
    public object? BurgerOptions { get; set; }
    public object? BurgerExtras { get; set; }
    public object? BurgerIngredients { get; set; }
    public object? BurgerOptionFilter { get; set; }
    public object? Sorvetes { get; set; }
    public object? SorveteFlavors { get; set; }
    public object? SorveteComplements { get; set; }
    public object? SorveteIngredients { get; set; }
    public object? SorveteExtrasComplFilter { get; set; }
    public object? SorveteRemovalsFilter { get; set; }
}

/// <summary>Catálogo de observações (GET /observations): ids cravados no Note
/// de produto/grupo de combo, resolvidos localmente em PizzaObservations.Resolve.</summary>
public sealed class ObservationCatalog
{
    public List<ObservationSync>? Categories { get; set; }
    public bool Ok { get; set; }
    public long Version { get; set; }
}

public sealed class ObservationSync
{
    public string? Id { get; set; }
    public string? Name { get; set; }
}

/// <summary>Corpo de POST /pizza/catalog/apply: catálogo a gravar como o da
/// loja (mesma montagem do painel: um por ação); Version 0 = sem controle de
/// concorrência. O preview da mesa de Estúdio usa os endpoints de cotação.</summary>
public sealed class PizzaInput
{
    public PizzaCatalog? Catalog { get; set; }
    /// <summary>
    /// A Version of 0 turns off the concurrency check, so the apply overwrites whatever catalogue
    /// the store holds. Pass the Version last read from PizzaCatalog to have a concurrent edit
    /// detected.
    /// </summary>
    public long Version { get; set; }
}

public sealed class PizzaComboInput
{
    public string? Operation { get; set; }
    public long Version { get; set; }
    public string? Id { get; set; }
    public string? Name { get; set; }
    public List<string>? PizzaSizeIds { get; set; }
    public List<PizzaComboSlotInput>? Slots { get; set; }
    /// <summary>
    /// A double price here, like the other quote prices, can carry binary rounding error. Round to
    /// cents before comparing or summing with the decimal and long amounts used elsewhere.
    /// </summary>
    public double PriceSubIfOne { get; set; }
    public string? Image { get; set; }
    public bool Disabled { get; set; }
}

public sealed class PizzaQuoteRequest
{
    public string? SizeId { get; set; }
    public List<PizzaQuoteFlavorInput>? Flavors { get; set; }
    public PizzaQuoteOption? Crust { get; set; }
    public PizzaQuoteOption? Dough { get; set; }
    public List<PizzaQuoteExtra>? Extras { get; set; }
    public List<string>? Removals { get; set; }
    /// <summary>
    /// Null omits the filter from the quote request.
    /// </summary>
    public int? AvailableFor { get; set; }
}

public sealed class AcaiQuoteRequest
{
    public string? SizeId { get; set; }
    public double? WeightGrams { get; set; }
    public bool ChargeByWeight { get; set; }
    public List<string>? Toppings { get; set; }
    public bool ExtraSauceChocolate { get; set; }
    public bool ExtraSauceStrawberry { get; set; }
    public List<string>? RemovedIngredients { get; set; }
}

public sealed class SorveteQuoteRequest
{
    public string? FlavorId { get; set; }
    public bool Complement { get; set; }
    public List<string>? Toppings { get; set; }
    public List<string>? RemovedIngredients { get; set; }
}

public sealed class BurgerQuoteRequest
{
    public string? OptionId { get; set; }
    // Total (dobro percentual: ovos/bacon/cheddar, cheddar so no topo).
    public int? ExtraCheddar { get; set; }
    public bool Stuffing { get; set; }
    public int? ExtraBacon { get; set; }
    public int? ExtraEggs { get; set; }
    // Meio a meio: SplitCheddarId = id do cheddar em metade (addSplitCheddar).
    public string? SplitCheddarId { get; set; }
    public List<string>? Toppings { get; set; }
    public List<PizzaQuoteOption>? Extras { get; set; }
    public List<string>? RemovedIngredients { get; set; }
}

public sealed class PizzaQuote
{
    public double Price { get; set; }
    public bool Combo { get; set; }
    public bool Decremented { get; set; }
    public string? Ticket { get; set; }
    public PriceBreakdown? Breakdown { get; set; }
}

public sealed class PizzaComboQuote
{
    public double Price { get; set; }
    public bool Decremented { get; set; }
    public string? Ticket { get; set; }
    public object? LinkedRows { get; set; }
}

/// <summary>
/// Source-generated JSON context for AOT-safe serialization.
/// Every type used with Api.Json() MUST have a [JsonSerializable] entry here.
/// </summary>
[JsonSourceGenerationOptions(JsonSerializerDefaults.Web,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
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
