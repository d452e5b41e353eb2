/*
 * Declares the request and response records for the station's HTTP API: device pairing, operator
 * login, product and thumbnail sync, sales and NFC-e, customers, cash sessions, parties, stock,
 * purchases and finance entries. `BelbezaJson` is the source-generated System.Text.Json context
 * that serializes them. It uses the Web defaults, so names are camelCase and property names match
 * case-insensitively on read. Null properties are left out of written JSON. Most records are
 * positional and immutable, and paged responses share the `Total`/`Page`/`Limit` shape.
 */
namespace Belbeza.Core.Api;

using System.Text.Json;
using System.Text.Json.Serialization;

// ── Pair ──

public record PairRequest(string PairingCode, string? DeviceName,
    string? DeviceModel, string? OsVersion, string? AppVersion);

// ── Android app: release info (version/policy, no auth) ──

/// <summary>Versão/política do app Android exposta pela estação. Sem login.</summary>
public record ReleaseInfo(string Version, string MinVersion, string SizeLabel);

/// <summary>
/// Returned after a successful pairing. `AccessToken` is the credential the device keeps.
/// `PaymentOnly` and `UiOnlyAndroid` are plain flags that the caller decides how to act on.
/// </summary>
public record PairResult(string Uuid, string Name, string AccessToken,
    bool PaymentOnly, bool UiOnlyAndroid, string? OwnerPhone, string? ScaleName,
    string? CompanyName, string Role);

// ── Conta ──

public record OperatorLoginInput(string Email, string Password, string? DeviceName);
/// <summary>
/// With the Web policy, `Token` and `Email` bind from the camelCase keys `token` and `email`.
/// </summary>
public record OperatorLoginResult(string Token, string Email);
/// <summary>
/// Carries the `error` text of a failed response, so callers can read it when a call does not
/// return the expected record.
/// </summary>
public record ApiErrorBody(string Error);

/// <summary>
/// Describes the signed-in device or operator. `Companies` may be empty, and
/// `OwnerEmail`/`OwnerPhone` may be null, which `OwnerLabel` allows for.
/// </summary>
public record MeInfo(string Uuid, string Name, string? ScaleName, bool PaymentOnly,
    bool UiOnlyAndroid, MeCompany[] Companies, string? OwnerEmail, string? OwnerPhone,
    string Role, bool OwnerAccount)
{
    /// <summary>
    /// Operators with an email see that email. Otherwise the phone is masked, keeping only the last
    /// four characters behind a "+". For example, "5511987654321" has 13 characters, so it becomes
    /// "+" plus 9 bullets plus "4321". "123" gets zero bullets (Math.Max clamps -1 to 0) and shows
    /// "+123". A null or empty phone gives "(dono da conta)".
    /// </summary>
    public string OwnerLabel =>
        Role == "operator" && !string.IsNullOrEmpty(OwnerEmail) ? OwnerEmail
        : string.IsNullOrEmpty(OwnerPhone) ? "(dono da conta)"
        : "+" + new string('•', Math.Max(OwnerPhone.Length - 4, 0))
              + OwnerPhone[^Math.Min(4, OwnerPhone.Length)..];
}

/// <summary>
/// One company the account can act for: `Id` plus the display `TradeName`.
/// </summary>
public record MeCompany(string Id, string TradeName);
/// <summary>
/// Only `ScaleCode` and `Currency` are non-nullable; `Scale` may be absent.
/// </summary>
public record ScaleCompanySettings(string? Scale, string ScaleCode, string Currency);

/// <summary>Opções de venda do checkout da estação (decidem o que o Android mostra).</summary>
public record SaleSettings(bool FeeSplitEnabled, bool AttachCustomer);

/// <summary>
/// Both the `Products` array and its elements are nullable, so a null entry inside the list
/// deserializes instead of failing. `ServerNow` stays a raw string with no date parsing.
/// </summary>
public record ProductSyncPage(WeighableThumb?[]? Products, string ServerNow,
    ProductCategorySync[]? Categories);

/// <summary>Miniatura de foto para o lazy loading na balança (skill thumb-cache-pattern).</summary>
public record ThumbsRequest(string[]? Ids);
/// <summary>
/// Maps id to image data. The Web defaults set no dictionary key policy, so ids keep their exact
/// casing in both directions.
/// </summary>
public record ThumbsResponse(Dictionary<string, string>? Images);

// ── Vendas ──

public record SaleInput(SaleItem[] Items, SalePayment[]? Payments = null,
    decimal DiscountPercent = 0, decimal DiscountValue = 0, string? DeviceSaleId = null);

/// <summary>
/// Every field except the money totals is nullable, so partial sale payloads from the server still
/// bind. `CreatedAt` is kept as an unparsed string.
/// </summary>
public record Sale(string? Id, string? Number, decimal Subtotal, decimal DiscountValue,
    decimal DiscountPercent, decimal Total, SaleItem[]? Items, SalePayment[]? Payments,
    string? CreatedAt);

/// <summary>
/// Page envelope. `Total` counts all matching sales, while `Sales` holds at most `Limit` of them
/// for `Page`.
/// </summary>
public record SalePage(Sale[]? Sales, int Total, int Page, int Limit);

/// <summary>
/// A cancellation must carry a reason string.
/// </summary>
public record SaleCancelInput(string Reason);
/// <summary>
/// Reports the sale's uuid and its resulting status after cancel.
/// </summary>
public record SaleCancelResult(string Uuid, string Status);

/// <summary>Body vazio para endpoints POST sem parâmetros.</summary>
public record EmptyInput;

/// <summary>Resumo de uma NFC-e da venda (só os campos que o Avanço 3 exibe).</summary>
public record NfceSummary(string Status, string? ChaveAcesso, int Numero,
    string? CStat, string? XMotivo, decimal Valor);

/// <summary>Payload de emissão (corpo POST vazio quando há CpfCnpj do POS no sync).</summary>
public record NfceEmitInput(string CpfCnpj);

/// <summary>DANFE do cupom fiscal como texto simples (char-path, RawPrinter).</summary>
public record Danfe(string Text);

// ── Clientes/Caixa ──

public record CustomerPickerPage(CustomerPickerItem[]? Items, int Total);

/// <summary>
/// Balances are decimals here, unlike the cents-based `long` fields of cash sessions and finance
/// entries.
/// </summary>
public record CustomerCredit(string CustomerUuid, string? Name, decimal CreditBalance,
    decimal CreditLimit, decimal Balance, decimal Available);

/// <summary>
/// The `property:` target puts the converter on the generated `Sessions` property. That converter,
/// not the default handling, reads and writes the nested session page.
/// </summary>
public record CashOverview(CashSession? Current,
    [property: System.Text.Json.Serialization.JsonConverter(typeof(NullableCashSessionPageConverter))] CashSessionPage? Sessions);

/// <summary>Sessão de caixa. Lista de entradas/saídas decodificadas no DataGrid (Avanço 5).</summary>
public record CashSession(string Id, string? Name, string Status, long AmountOpenCents,
    long? AmountCloseCents, string? OpenedAt, string? ClosedAt,
    CashOperation[]? Operations);

/// <summary>
/// Same paging shape as `SalePage`, for past cash sessions.
/// </summary>
public record CashSessionPage(CashSession[]? Sessions, int Total, int Page, int Limit);

/// <summary>
/// Opening amount is a decimal currency value, while `CashSession` reports amounts as `long` cents,
/// so conversion happens elsewhere.
/// </summary>
public record CashOpenInput(decimal AmountOpen, string? Name);
/// <summary>
/// `Type` is a free string, and no movement kinds are enforced at this level.
/// </summary>
public record CashMovementInput(string Type, decimal Amount, string? Description);
/// <summary>
/// Closing amount, in the same decimal unit as `CashOpenInput`.
/// </summary>
public record CashCloseInput(decimal AmountClose);
/// <summary>
/// All three parts are nullable, so the dashboard can bind when any section is missing.
/// </summary>
public record DashboardData(DashboardMetrics? Metrics, OccupancyMap? Map, CashboxOpenInfo? Cashbox);
public record PartyPage(Party[]? Parties, int Total, int Page, int Limit);
/// <summary>
/// `CreditLimit` and `CreditBalance` are decimals, and `Blocked` marks the party as blocked.
/// </summary>
public record Party(string Id, string Name, string? Document, string? Email, string? Phone,
    string Type, decimal CreditLimit, decimal CreditBalance, bool Blocked);
/// <summary>
/// Optional fields default to null and are therefore omitted from the body by `WhenWritingNull`.
/// `CreditLimit` defaults to 0 and is still sent.
/// </summary>
public record PartyInput(string Name, string? Document = null, string? Email = null,
    string? Phone = null, string? Address = null, decimal CreditLimit = 0);
/// <summary>
/// Only `Name` is required; every address field can be null when the lookup lacks it.
/// </summary>
public record CnpjImportResult(string Name, string? TradeName, string? Document,
    string? Email, string? Phone, string? Street, string? StreetNumber, string? Complement,
    string? Neighborhood, string? City, string? State, string? Zipcode);
/// <summary>
/// `Update` defaults to false and `Type` to null, which omits it from the request.
/// </summary>
public record CnpjImportInput(string Cnpj, string? Type = null, bool Update = false);
/// <summary>
/// Address parts from a postal-code lookup, each possibly null.
/// </summary>
public record CepInfo(string? Street, string? Neighborhood, string? City, string? State);
/// <summary>
/// Body for setting a party's credit limit.
/// </summary>
public record CreditLimitInput(decimal CreditLimit);
/// <summary>
/// Generic acknowledgement whose `ok` flag the caller checks.
/// </summary>
public record OkResult(bool Ok);
/// <summary>
/// Configured number of tables.
/// </summary>
public record TableSettings(int TablesQuantity);
public record StockPage(StockRow[]? Products, int Total, int Page, int Limit);
/// <summary>
/// Non-positional so that missing `Id` and `Type` deserialize as "" rather than null. `StockQty`
/// and `MinimumStock` stay null when the product tracks no stock.
/// </summary>
public record StockRow { public string Id { get; init; } = ""; public string? Name { get; init; } public string Type { get; init; } = ""; public decimal UnitValue { get; init; } public decimal? StockQty { get; init; } public decimal? MinimumStock { get; init; } public bool Active { get; init; } }
/// <summary>
/// `Product` is the row being inspected, and `Movements` is one page of its history.
/// </summary>
public record StockMovementPage(StockRow? Product, StockMovementRow[]? Movements, int Total, int Page, int Limit);
/// <summary>
/// `Qty` is a decimal, so fractional quantities pass through.
/// </summary>
public record StockMovementInput(decimal Qty, string Type, string? Description);
/// <summary>
/// Nullable stock quantity returned after a movement.
/// </summary>
public record StockMovementResult(decimal? StockQty);
/// <summary>
/// Null `MinimumStock` is omitted from the body by the null-ignore setting.
/// </summary>
public record StockMinInput(decimal? MinimumStock);
/// <summary>
/// The Web naming policy binds `Compras` to the key `compras`.
/// </summary>
public record PurchasePage(Purchase[]? Compras, int Total, int Page, int Limit);
/// <summary>
/// Same init-property pattern as `StockRow`: `Id` and `Status` default to "", and `Items` is null
/// in list responses that omit them.
/// </summary>
public record Purchase { public string Id { get; init; } = ""; public string? Number { get; init; } public string? Supplier { get; init; } public string? SupplierUuid { get; init; } public string Status { get; init; } = ""; public string? Notes { get; init; } public decimal TotalCost { get; init; } public int ItemsCount { get; init; } public string? CreatedAt { get; init; } public PurchaseItem[]? Items { get; init; } }
/// <summary>
/// New purchase with supplier name and its items.
/// </summary>
public record PurchaseInput(string Supplier, PurchaseItem[] Items);
/// <summary>
/// `Counts` carries label/count pairs alongside the page of rows.
/// </summary>
public record FinanceEntryPage(FinanceEntryRow[]? FinanceEntries, LabelCount[]? Counts,
    int Total, int Page, int Limit);

/// <summary>Lançamento financeiro. <c>BalanceCents</c> nunca negativo; limites e liquidação
/// usam o mesmo ciclo do POS (settlement.BuildPlan) no servidor.</summary>
public record FinanceEntryRow(string Id, string Kind, string Status, string Origin,
    string Description, string? PartyName, long AmountCents, long PaidCents,
    long FeeCents, string DueDate, string? PaidAt, bool Overdue, long BalanceCents)
{
    /// <summary>
    /// Declaring the property explicitly replaces the synthesized `init` accessor. The value is
    /// fixed from the constructor argument and cannot be changed by a `with` expression.
    /// </summary>
    public long BalanceCents { get; } = BalanceCents;
}

/// <summary>
/// Optional `DueDate` and `PartyUuid` default to null and are dropped from the JSON when unset.
/// </summary>
public record FinanceEntryInput(string Kind, string? Description, decimal Amount,
    string? DueDate = null, string? PartyUuid = null);

/// <summary>Body de POST .../settle. Amount = quanto o usuário pagou (padrão: saldo);
/// IgnoreLimit true quando o catch-up do POS decidir pagar mesmo acima do limite de crédito.</summary>
public record SettlementInput(decimal? Amount, string? Note, bool Offline, bool IgnoreLimit);

/// <summary>
/// `Reason` is optional here, unlike `SaleCancelInput`.
/// </summary>
public record EntryCancelInput(string? Reason);
// Only listed types, and types reachable through their properties, get generated metadata, so a
// new record must be added here before it can be serialized through `BelbezaJson`.
// `WhenWritingNull` drops null properties from request bodies. `JsonElement` is registered so raw
// JSON can be read without a fixed type.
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
public sealed partial class BelbezaJson : JsonSerializerContext
{
}
