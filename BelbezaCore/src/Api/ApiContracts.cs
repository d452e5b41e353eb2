/*
 * Defines the JSON request and response shapes exchanged with the HTTP API, along with the
 * source-generated serializer context BelbezaJson that holds their metadata. Records marked with
 * JsonPropertyName keep those wire names fixed. The other records take camelCase names from the
 * Web defaults on the context. Money travels as long cent amounts, and list results come back as
 * page records that pair Items with counters. Input records are serialized for sending and result
 * records are read back, and both must be listed on BelbezaJson to work.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// The explicit JsonPropertyName attributes fix the wire names, so renaming a C# member here leaves
/// the JSON field unchanged.
/// </summary>
public sealed record PairRequest(
    [property: JsonPropertyName("pairingCode")] string PairingCode,
    [property: JsonPropertyName("deviceLabel")] string DeviceLabel);

/// <summary>
/// OperatorLoginMode is a plain string, so whatever value the server sends is accepted as is, with
/// no check against a set of known modes.
/// </summary>
public sealed record PairResult(
    [property: JsonPropertyName("token")] string Token,
    [property: JsonPropertyName("cnpj")] string Cnpj,
    [property: JsonPropertyName("machineName")] string MachineName,
    [property: JsonPropertyName("operatorLoginMode")] string OperatorLoginMode);

/// <summary>
/// These records carry no JsonPropertyName attributes, so their wire names come only from the
/// camelCase policy on BelbezaJson; renaming a member renames the field.
/// </summary>
public sealed record OperatorLoginInput(string? Email, string? Password, string? Initials, string? Pin);
/// <summary>
/// The members are non-nullable strings, but System.Text.Json binds a missing JSON field to null
/// for a constructor parameter, so a reply without sessionToken still deserializes.
/// </summary>
public sealed record OperatorLoginResult(string OperatorId, string OperatorName, string OperatorUsername, string Role, string SessionToken);

/// <summary>
/// The Web defaults set no dictionary key policy, so the keys in Details keep exactly the spelling
/// the server sent. Details is null when the body has no per-field breakdown.
/// </summary>
public sealed record ApiErrorBody(
    [property: JsonPropertyName("code")] string Code,
    [property: JsonPropertyName("message")] string Message,
    [property: JsonPropertyName("details")] Dictionary<string, string[]>? Details);

/// <summary>
/// LastSyncCursor and Company are nullable. Because of WhenWritingNull they may be missing from the
/// JSON entirely, and readers must handle both.
/// </summary>
public sealed record MeInfo(
    [property: JsonPropertyName("cnpj")] string Cnpj,
    [property: JsonPropertyName("machineName")] string MachineName,
    [property: JsonPropertyName("lastSyncCursor")] string? LastSyncCursor,
    [property: JsonPropertyName("mode")] string Mode,
    [property: JsonPropertyName("operatorLoginMode")] string OperatorLoginMode,
    [property: JsonPropertyName("permissions")] List<string> Permissions,
    [property: JsonPropertyName("company")] MeCompany? Company);

public sealed record MeCompany(
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("logoUrl")] string? LogoUrl,
    [property: JsonPropertyName("logoUpdatedAt")] string? LogoUpdatedAt);

/// <summary>
/// Paging is cursor based: NextCursor carries the position for the next request. Each settings
/// block and list besides Items is nullable, so a page can arrive with only items. ServerNow stays
/// a string, and any date parsing is left to the caller.
/// </summary>
public sealed record ProductSyncPage(
    [property: JsonPropertyName("items")] List<ProductSync> Items,
    [property: JsonPropertyName("nextCursor")] string? NextCursor,
    [property: JsonPropertyName("serverNow")] string ServerNow,
    [property: JsonPropertyName("scaleSettings")] ScaleCompanySettings? ScaleSettings,
    [property: JsonPropertyName("saleSettings")] SaleSettings? SaleSettings,
    [property: JsonPropertyName("tableSettings")] TableSettings? TableSettings,
    [property: JsonPropertyName("paymentMethods")] List<PaymentMethodConfig>? PaymentMethods,
    [property: JsonPropertyName("categories")] List<ProductCategorySync>? Categories);

/// <summary>
/// A null Version is dropped on write, so the request then contains only productIds.
/// </summary>
public sealed record ThumbsRequest(
    [property: JsonPropertyName("productIds")] IReadOnlyList<string> ProductIds,
    [property: JsonPropertyName("version")] string? Version);

/// <summary>
/// There are no attributes here, so names such as cashSessionId come from camelCase. CashUserId
/// defaults to null, so a caller may leave it out. With WhenWritingNull, a ForceCashDrawer of null
/// is omitted from the JSON rather than sent as false.
/// </summary>
public sealed record SaleInput(
    string TerminalId, string CashSessionId,
    List<SaleItemInput> Items, List<PaymentInput> Payments,
    List<InstallmentInput>? Installments, string? CustomerId, long? DiscountCents, bool FiscalOptIn,
    bool? ForceCashDrawer, bool? LastEntryFixed, string? Channel, string? SaleNumber, string? DeliveryAddress, string? CustomerName, string? CustomerPhone, string? CreditDueAt, long? DeliveryFeeCents, string? DeliveryAreaId, bool? DeliveryCourier, string? CashUserId = null);

public sealed record SaleCancelInput(string? Reason);
/// <summary>
/// RevertedItems is an int count returned next to the updated Sale.
/// </summary>
public sealed record SaleCancelResult(Sale Sale, int RevertedItems);

/// <summary>
/// A null Cpf serializes to {}, because the only member is dropped by WhenWritingNull.
/// </summary>
public sealed record NfceEmitInput(string? Cpf);
/// <summary>
/// Always serializes to {}. It serves as a body for calls that need a JSON object but carry no
/// data.
/// </summary>
public sealed record EmptyInput();

/// <summary>
/// Page and PageSize are nullable, but Total and HasNext are value types, so a reply missing them
/// reads as 0 and false.
/// </summary>
public sealed record CustomerPickerPage(
    List<PartyListItem> Items,
    int? Page,
    int? PageSize,
    int Total,
    bool HasNext);

/// <summary>
/// Amounts are whole cents, so 150.00 is sent as 15000. The Web defaults also let a quoted number
/// such as "15000" be read into a long.
/// </summary>
public sealed record CashOpenInput(long OpeningAmountCents, string? TerminalId, string? CashUserId = null);
/// <summary>
/// Kind is a free string, so its allowed values are enforced only by the receiving side.
/// </summary>
public sealed record CashMovementInput(string Kind, long AmountCents, string Description);
/// <summary>
/// CountedCents is a long cent total. JustificationText may be null, and it is then left out of the
/// JSON.
/// </summary>
public sealed record CashCloseInput(long CountedCents, string? JustificationText);

/// <summary>
/// Total is an int here, while the stock, purchase and finance pages use a long.
/// </summary>
public sealed record PartyPage(List<Party> Items, int Page, int PageSize, int Total);
/// <summary>
/// CepInfo and CreditLimitInput nest as JSON objects. When either is null, its key is left out of
/// the body instead of being sent as null.
/// </summary>
public sealed record PartyInput(
    string Name, string? TradeName, string RegisterType, string RegisterNumber,
    string? StateRegister, string? MunicipalRegister, string? Email,
    string? Phone, string? Cellphone, string? ContactName,
    bool IsCustomer, bool IsSupplier, bool IsEmployee,
    bool? ConsumidorFinal, bool? Icms, string? RegimeTributario,
    bool? Active, string? Notes,
    CepInfo? Cep, CreditLimitInput? CreditLimit);

/// <summary>
/// Created tells a newly created Party apart from one that was returned as it was.
/// </summary>
public sealed record CnpjImportResult(Party Party, bool Created);

public sealed record CnpjImportInput(string? Cnpj);
/// <summary>
/// Both members are nullable, so an empty object {} is a valid body for this record.
/// </summary>
public sealed record CreditLimitInput(long? LimitCents, string? Notes);
public sealed record OkResult(bool Ok);

public sealed record StockPage(List<StockRow> Items, int Page, int PageSize, long Total);
/// <summary>
/// Below, Reserved and Available are read as the server supplies them and are not computed from
/// Quantity in this record.
/// </summary>
public sealed record StockRow(
    string ProductId, string? ProductCode,
    string? Name, long Quantity,
    long MinStock, bool Below, long Reserved, long Available);
public sealed record StockMovementPage(List<StockMovement> Items, int Page, int PageSize, long Total);

/// <summary>
/// Quantity is a decimal, so a movement can carry a fraction such as 0.5. The stock rows and
/// StockMovementResult return Quantity as a whole long.
/// </summary>
public sealed record StockMovementInput(
    string ProductId, string Kind, decimal Quantity,
    string? Reason, string? Reference, long? UnitCostCents);
public sealed record StockMovementResult(long Quantity);
/// <summary>
/// A null MinStock makes the body {}, not {"minStock":null}.
/// </summary>
public sealed record StockMinInput(long? MinStock);

/// <summary>
/// Holds only Items and Total, with no Page or PageSize echoed back.
/// </summary>
public sealed record PurchasePage(List<Purchase> Items, long Total);
public sealed record PurchaseInput(
    string? Number, string SupplierId, string? IssuedAt, string? ReceivedAt,
    string? Notes, List<PurchaseItemInput> Items, List<PaymentInput> Payments, List<InstallmentInput>? Installments);

/// <summary>
/// TotalCents and OpenCents are cent sums that come alongside the Items of the page.
/// </summary>
public sealed record FinanceEntryPage(List<FinanceEntry> Items, long Total, long TotalCents, long OpenCents);
/// <summary>
/// IssuedAt, DueAt and RecurrenceEveryDays are strings, so their formats are not checked during
/// serialization.
/// </summary>
public sealed record FinanceEntryInput(
    string Kind, string Description, long AmountCents, int Installments,
    string? PartyId, string? CategoryId, string IssuedAt,
    string? DueAt, string? RecurrenceEveryDays, string? Notes);
/// <summary>
/// Installment and AmountCents are both optional. Each one that is null is dropped from the JSON.
/// </summary>
public sealed record SettlementInput(int? Installment, long? AmountCents);
public sealed record EntryCancelInput(string? Reason);

/// <summary>
/// TotalCents and ToInstallmentCents are long cent amounts, while Count is an int.
/// </summary>
public sealed record SalesReport(
    List<SalesReportDay> Days, List<SalesReportMethod> Methods,
    long TotalCents, int Count, long ToInstallmentCents);

// Every type sent or received through this context must be listed below; a type missing here has
// no generated metadata and fails at runtime when serialized through BelbezaJson. The Web defaults
// give camelCase names and case-insensitive reading, and WhenWritingNull drops null members from
// the output, so clients must treat an absent field as null.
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
[JsonSerializable(typeof(System.Text.Json.JsonElement))]
public sealed partial class BelbezaJson : JsonSerializerContext;
