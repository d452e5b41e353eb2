/*
 * Declares the request and reply shapes used with the backend API as immutable positional records,
 * plus one source-generated System.Text.Json context, BelbezaJson, that serializes them. A caller
 * fills an input record, serializes it through the context, and reads the reply back into a result
 * record. Under the Web defaults, property names are written in camelCase and matched
 * case-insensitively on read. Null members are dropped on write, so optional parameters left null
 * never appear in a request body. CashSession and TableLive are read and written by their own
 * converters rather than by the generated member mapping.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Machine, Platform and OperationalSystem are left out of the JSON when null instead of being sent
/// as explicit nulls.
/// </summary>
public sealed record PairRequest(string AdminEmail, string AdminPassword,
    string? Machine, string? Platform, string? OperationalSystem);

/// <summary>
/// Built from the reply by constructor parameters. Under the default reader settings, a field
/// missing from the JSON arrives as null even though every parameter here is declared non-nullable,
/// so the annotations are not checked on read.
/// </summary>
public sealed record PairResult(string Token, string EnrollmentKey, string CompanyId,
    string CompanyName, string DeviceId, string MachineName);

/// <summary>
/// Email and Pin default to null and are dropped when unset, so a login with only Password
/// serializes to a single password property.
/// </summary>
public sealed record OperatorLoginInput(string Password, string? Email = null, string? Pin = null);
/// <summary>
/// RequirePasswordChange and RequireEmailVerification are ints, so the reply must carry numbers
/// there (Web defaults also accept numeric strings). A JSON true or false in those slots fails
/// deserialization.
/// </summary>
public sealed record OperatorLoginResult(string OperatorId, string Name, string Role, string? Email,
    int RequirePasswordChange, int RequireEmailVerification);

/// <summary>Shape de erro da API: <c>{ error: { code, message } }</c>.</summary>
public sealed record ApiErrorBody(ApiError Error);

/// <summary>
/// LastOpenDate stays the raw string the server sent; no date parsing happens while deserializing.
/// </summary>
public sealed record MeInfo(MeCompany Company, bool Open, string? LastOpenDate);
public sealed record MeCompany(string Id, string Name, string? TradeName, string? Cnpj);

/// <summary>
/// Pages are chained by NextCursor, with HasMore as the continuation flag. ServerNow is kept as an
/// unparsed string.
/// </summary>
public sealed record ProductSyncPage(string ServerNow, ProductSync[] Products, string? NextCursor, bool HasMore);

/// <summary>
/// ScaleBaudRate and ScalePort are nullable, so a reply without them yields null rather than 0 or
/// an empty string.
/// </summary>
public sealed record ScaleCompanySettings(string ScaleProvider, string? ScalePort,
    int? ScaleBaudRate, string? ScaleProtocol, string? GestaoclickToken, string? GestaoclickSecret);

/// <summary>
/// DefaultExchangeDays is a plain int, so an absent value reads as 0, not null.
/// </summary>
public sealed record SaleSettings(bool IncludeCouvertInPedido, string CouvertLabel,
    bool DefaultExchangeEnabled, int DefaultExchangeDays);

public sealed record ThumbsRequest(string[] ProductIds);
/// <summary>
/// The naming policy does not rename dictionary keys under Web defaults, so the JSON property names
/// become the keys verbatim.
/// </summary>
public sealed record ThumbsResponse(Dictionary<string, string> Thumbs);

// ---- Vendas ----
public sealed record SaleInput(SaleItemInput[] Items, SalePartner Vendedor, SalePaymentInput? Payment,
    CustomerMiniInput? Customer, string? CustomerTaxId, string? CustomerLegalName,
    int ServiceFeeRemoved, int ComandaValueRemoved, string? ComandaNumber, string? TableId, string? Notes,
    int Couvert = 0, int ManualDiscount = 0, bool GenerateNfce = true, string? ClientEventId = null);
/// <summary>
/// Quantity and Weight are decimals, while UnitPriceSnapshot and Discount are ints.
/// UnitPriceSnapshot is nullable and is omitted from the body when not set.
/// </summary>
public sealed record SaleItemInput(string ProductId, decimal Quantity, int? UnitPriceSnapshot, int Discount,
    decimal? Weight, string[] ModifierIds, string? Notes);
/// <summary>
/// Nothing here derives one amount from another. For example, Amount 4500 paid with TotalReceived
/// 5000 carries ChangeGiven 500 only if the caller sets it.
/// </summary>
public sealed record SalePaymentInput(string PaymentType, int Amount, int TotalReceived, int ChangeGiven,
    int CardPaymentIndicator, int IntegrationType, string? Cnpj, string? Dcc);

/// <summary>
/// SaleNumber is a nullable long, so a sale without a number reads as null rather than 0.
/// </summary>
public sealed record Sale(string Id, long? SaleNumber, string Status, string PaymentType, int Total);
/// <summary>
/// Offset-based paging. The same Items/Total/Limit/Offset layout is repeated by CashSessionPage and
/// PromotionPage.
/// </summary>
public sealed record SalePage(Sale[] Items, int Total, int Limit, int Offset);

/// <summary>
/// Reason and Mode are free strings; this type enforces no allowed values.
/// </summary>
public sealed record SaleCancelInput(string Reason, string Mode, string? ClientEventId = null);
/// <summary>
/// Ok is an int and Offline a string, so the reply must use those JSON types for them.
/// </summary>
public sealed record SaleCancelResult(int Ok, string Message, string Offline);

/// <summary>
/// Serializes to an empty object when ClientEventId is null, because its only member is then
/// dropped.
/// </summary>
public sealed record NfceEmitInput(string? ClientEventId = null);
/// <summary>
/// Has no members, so it always serializes as {} and can serve as a body for calls that need one.
/// </summary>
public sealed record EmptyInput;
public sealed record NfceSummary(string Status, int Code, string Message, string? Uuid, string? Protocol);
public sealed record Danfe(string Escpos, string? Html);

/// <summary>
/// Items and Limits are typed object, so on read they come back as JsonElement values that the
/// consumer must inspect itself.
/// </summary>
public sealed record CustomerPickerPage(object Items, int Total, object Limits, decimal Score);
/// <summary>
/// Limit is nullable, so an absent limit reads as null, which stays distinct from a limit of 0.
/// </summary>
public sealed record CustomerCredit(decimal? Limit, decimal Used, decimal Available);

/// <summary>
/// SettleDays and FeeBps default to null and are omitted on write when unset.
/// </summary>
public sealed record PaymentMethodConfig(string Id, string Name, string Base, bool Active, int Position,
    int? SettleDays = null, int? FeeBps = null);

// ---- Caixa / sessões ----
public sealed record CashOverview(bool Open, CashSession? Session, int CashBalance);
/// <summary>
/// CashSessionJsonConverter handles both reading and writing instead of the generated mapping. The
/// parameters below are the object that converter works with, so any change to them must be matched
/// there.
/// </summary>
[JsonConverter(typeof(CashSessionJsonConverter))]
public sealed record CashSession(string Id, string Status, string OpenDate, string? CloseDate,
    string? OpenTime, string? CloseTime, decimal BalanceOpening, decimal BalanceClosing,
    decimal? BalanceInformed, decimal? BalanceDifference, string? ClosingNote);

public sealed record CashSessionPage(CashSession[] Items, int Total, int Limit, int Offset);
/// <summary>
/// AdminEmail, AdminPassword and Browser are optional and omitted when null. Date is a plain string
/// with no format enforced here.
/// </summary>
public sealed record CashOpenInput(string Date, decimal Balance, string? AdminEmail = null, string? AdminPassword = null, string? Browser = null);
public sealed record CashMovementInput(string Type, decimal Amount, string? Description);
public sealed record CashCloseInput(decimal BalanceClosing, string? Comments);

// ---- Versão / atualização ----
public sealed record ReleaseInfo(bool UpdateAvailable, string Current, string Latest,
    string? PublishedAt, string? Notes, string? Installer,
    bool Mandatory = false, string? MinVersion = null, string? CurrentRelease = null);

// ---- Dashboard ----
public sealed record DashboardData(object Kpis, object Series, object TopProducts);

// ---- ERP / Clientes & Fornecedores ----
public sealed record PartyPage(string[] Kinds, Party[] Parties, int Total);
/// <summary>
/// Unlike PartyRow, Document is nullable here, and Email and CreditLimit are included.
/// </summary>
public sealed record Party(string Id, string Kind, string? Document, string Name, string? TradeName,
    string? Phone, string? Whatsapp, string? Email, string? City, string? State, string Status, decimal? CreditLimit);
/// <summary>
/// Carries a Version int and a non-nullable Document, and has no Email or CreditLimit.
/// </summary>
public sealed record PartyRow(string Id, string Kind, string Document, string Name, string? TradeName,
    string? Phone, string? Whatsapp, string? City, string? State, string Status, int Version);
/// <summary>
/// Every field is nullable and nulls are dropped on write, so a body carries only the fields that
/// were set.
/// </summary>
public sealed record PartyInput(string? Kind, string? Document, string? Name, string? TradeName,
    string? Phone, string? Email, string? Status);
/// <summary>
/// With the camelCase policy, UF and CNAE are written as uf and cnae and ComDadosFiscais as
/// comDadosFiscais. Reads match either casing.
/// </summary>
public sealed record CnpjImportResult(CnpjImportInput Party, string Razao, string Fantasia,
    string Municipio, string UF, string CNAE, string Porte, string Endereco,
    int ComDadosFiscais, int SemDadosFiscais, string Status);
/// <summary>
/// Has the same field list as PartyInput but is a separate type, so the two can diverge.
/// </summary>
public sealed record CnpjImportInput(string? Kind, string? Document, string? Name, string? TradeName,
    string? Phone, string? Email, string? Status);
public sealed record CepInfo(string Zip, string Street, string Neighborhood, string City, string State);
/// <summary>
/// Setting Limit to null does not send an explicit null. WhenWritingNull drops it, leaving a body
/// with only Reason (or nothing, if Reason is null too).
/// </summary>
public sealed record CreditLimitInput(decimal? Limit, string? Reason);
/// <summary>
/// Ok is a bool here, unlike the int Ok fields of SaleCancelResult and TablePayResult.
/// </summary>
public sealed record OkResult(bool Ok);

// ---- Mesas & pedidos ----
public sealed record TableSettings(bool Enabled, int BillingMode, int Count, int PollSeconds,
    string PartyMode, string? PartyNames, int CouvertEnabled, string CouvertLabel, int CouvertAmount,
    int CouvertCount, TableLive Live, TableAccount Account);
public sealed record TableAccount(string Table, string Waiter, decimal ManualDiscount, bool ManualDiscountLocked);
/// <summary>
/// Like CashSession, handled by its own converter. Its many object members hold nested structures
/// that have no typed model in this file.
/// </summary>
[JsonConverter(typeof(TableLiveJsonConverter))]
public sealed record TableLive(int? Active, int? ReceivedSale, int? WaiterRequest, int? Pending,
    int? Preparing, int? Ready, int? Couvert,
    string? UpdatedAt, string? PendingSince, string? PreparingSince, string? ReadySince,
    int? BillRequested, string? BillRequestedAt, string? BillRequestedAtUi,
    string? AllDeliveredAt, string? AllDeliveredAtUi,
    int ClosedPending, string? ClosedPendingSince,
    object? Orders, object? Events, object? CouvertItems, object? Payment, object? AllDelivered,
    object? Stations, object? Current, object? Slots, object? Busy);
/// <summary>
/// Name is nullable here but not in SaleWaiter, which carries only Id and Name.
/// </summary>
public sealed record TableWaiter(
    string Id,
    string? Name,
    string Role);
public sealed record SaleWaiter(
    string Id,
    string Name);
public sealed record TableStation(object Station, object? Active, object? Pending);
public sealed record TableTicket(
    string SaleId,
    long? SaleNumber,
    string OrderMode,
    string Table,
    string Waiter,
    string Created);

/// <summary>
/// Table is an int in the inputs here, while TableTicket, TableAccount and TableItemsServiceInput
/// carry it as a string.
/// </summary>
public sealed record TableOpenInput(int Table, string Waiter, string? ClientEventId = null);
public sealed record TableLinkInput(string SaleId);
public sealed record TableLinkNumberInput(long Number);
public sealed record TableLaunchInput(int Table, ComandeiraTicketInput Sale, string? ClientEventId = null);
public sealed record TableCancelItemInput(string ItemId, string Reason);
public sealed record TableMergeInput(int Target);
/// <summary>
/// Target is the destination table number and ItemIds the items moved to it.
/// </summary>
public sealed record TableMoveItemsInput(int Target, string[] ItemIds);
public sealed record TableMergeManyInput(int[] Sources);
public sealed record TableCancelInput(string Reason);
/// <summary>
/// All fields are nullable and null ones are omitted, so this works as a partial patch. It cannot
/// send an explicit null to clear a value.
/// </summary>
public sealed record TablePatchInput(string? Waiter, decimal? ManualDiscount, bool? ManualDiscountLocked);
/// <summary>
/// Takes an array, so one call can carry several SalePaymentInput entries.
/// </summary>
public sealed record TablePayInput(SalePaymentInput[] Payments, string? ClientEventId = null);
/// <summary>
/// Remaining is an int and SaleId is nullable, so a reply without a sale id reads as null.
/// </summary>
public sealed record TablePayResult(int Ok, string Message, int Remaining, string? SaleId);

public sealed record TableClaimInput(string Status, string Actor);
public sealed record TableItemsServiceInput(string Table, object Items);
/// <summary>
/// Percent and ValueInCents are both optional; this type sets no precedence if both are filled.
/// </summary>
public sealed record TableItemDiscountInput(string ItemId, decimal? Percent, int? ValueInCents,
    decimal? ManualDiscount, bool? ManualDiscountLocked);
public sealed record TableUnmergeInput(int Target);
/// <summary>
/// Every member is nullable, so an empty reply object yields a record of three nulls.
/// </summary>
public sealed record TableWaiterResolved(string? Id, string? Name, string? Role);

/// <summary>
/// Budget is a double, unlike the decimal amounts elsewhere. The object[] members deserialize to
/// arrays of JsonElement.
/// </summary>
public sealed record LivePromotions(bool Available, double Budget, bool DigitalMenuApplied, bool DeliveryApplied,
    object[] Items, object[] DigitalMenu, object[] Delivery, object[] Complements, object? Generated,
    object[] ItemCandidates, int ItemCandidatesCount);
public sealed record PromotionPage(Promotion[] Items, int Total, int Limit, int Offset);
/// <summary>
/// Schedule is kept as a raw JsonElement, so its inner layout is not validated on read. TargetIds
/// defaults to null and is omitted on write when unset.
/// </summary>
public sealed record Promotion(string Id, string Scope, string Label, decimal? DiscountPercent,
    int? FinalPriceInCents, JsonElement? Schedule, string? StartsAt, string? ExpiresAt, bool AutoItem,
    bool DigitalMenu, bool BarEnabled, bool CounterEnabled, bool DeliveryEnabled, bool SyncManaged,
    bool LocalManaged, bool Active, int Priority, object? TargetIds = null);
/// <summary>
/// Nullable flags such as AutoItem and DigitalMenu are omitted when null, so unset options are
/// absent from the body.
/// </summary>
public sealed record PromotionInput(string Scope, string? Label, decimal? DiscountPercent,
    int? FinalPriceInCents, JsonElement? Schedule, string? StartsAt, string? ExpiresAt, bool? AutoItem,
    bool? DigitalMenu, bool? BarEnabled, bool? CounterEnabled, bool? DeliveryEnabled, object? TargetIds);
/// <summary>
/// Partial update: only non-null members reach the JSON.
/// </summary>
public sealed record PromotionUpdate(bool? Active, string? Label, decimal? DiscountPercent, bool? AutoItem,
    bool? DigitalMenu, bool? BarEnabled, bool? CounterEnabled, bool? DeliveryEnabled, object? TargetIds);

// Comandeira
public sealed record ComandeiraConfig(int Enabled, int Count, int PollSeconds, int AutoNew);
/// <summary>
/// Waiters holds a single SaleWaiter and Pizzas a single PizzaInput. ManualDiscount and
/// ManualDiscountLocked are value types, so they are always written, even at 0 and false.
/// </summary>
public sealed record ComandeiraTicketInput(
    string Waiter,
    SaleItemInput[] Items,
    string? WaiterId = null,
    SaleWaiter? Waiters = null,
    PizzaInput? Pizzas = null,
    string? Notes = null,
    decimal ManualDiscount = 0,
    bool ManualDiscountLocked = false);
public sealed record ComandeiraTicketResult(bool Ok, string Message, string? SaleId, long? SaleNumber);
public sealed record ComandeiraTicket(string SaleId, long? SaleNumber, string Created, string Waiter, object[] Items);

/// <summary>
/// Recipes through CompLabels are typed string, so the reply must put strings there. A JSON array
/// or object in those slots fails deserialization.
/// </summary>
public sealed record PizzaCatalog(string Recipes, string Flavors, string Sizes, string CrustEdge, string DoughType, string RecipeKind,
    string CompLabels, string[] Sugar, string[] Milk, string[] Sauces, string[] Additionals, string[] CreamyAdditionals,
    string[] ExtraAcaiCreams, string[] Combos, string[] AcaiSizeUnitHint, object[] ToppingRules);

public sealed record ObservationCatalog(string Phone, ObservationSync[] Observations);
/// <summary>
/// Draft is the only nullable bool. Any other bool missing from the JSON reads as false, and any
/// missing int as 0.
/// </summary>
public sealed record ObservationSync(string Id, string? CompanyProductId, string? Noun, string Nouns,
    string? Verb, string? Complement, string Complements, string? Activity, string? Category,
    string? Status, bool GeneratesText, int QuantityRequired, int PreparationAdditionalTime,
    string BackgroundColor, string Type, string Punctuation, string Genre, bool PlusVerb,
    bool UppercaseNoun, bool AcceptsManualText, bool IgnoreGenderAgreement, bool AlwaysIncludeVerb,
    int Order, bool Active, bool UseWhatsapp, bool UseEcommerce, bool UsePos, bool UseTabletPnp,
    string CreatedOn, string UpdatedOn, bool? Draft);

/// <summary>
/// The string defaults are non-null, so Variant, Edge, Dough and Bordalacos are always written,
/// using these literals unless overridden. AcaiQuantity is sent as 3 when not set.
/// </summary>
public sealed record PizzaInput(
    string RecipeId,
    string SizeId,
    string[] FlavorIds,
    string Variant = "meio_a_meio",
    string Edge = "sem_borda",
    string Dough = "tradicional",
    bool Crispy = false,
    string Bordalacos = "Nao",
    string[]? Sugar = null,
    string[]? Milk = null,
    string[]? Sauces = null,
    string[]? Additional = null,
    string[]? ExtraOverflowAdditional = null,
    int AcaiQuantity = 3,
    string? Combo = null,
    PizzaRulePick? Rules = null);

public sealed record PizzaComboInput(string Type, string ItemId, PizzaRulePick? Rules = null);

/// <summary>
/// Variant, Edge and Dough default to null here and are omitted when unset, instead of carrying
/// PizzaInput's literals. Bordalacos and AcaiQuantity keep the same defaults as PizzaInput.
/// </summary>
public sealed record PizzaQuoteRequest(int Type, string SizeId, string[]? FlavorIds = null, string? Variant = null,
    string? Edge = null, string? Dough = null, bool Crispy = false, string Bordalacos = "Nao",
    string[]? Sugar = null, string[]? Milk = null, string[]? Sauces = null, string[]? Additional = null,
    string[]? Creamy = null, string[]? ExtraOverflowAdditional = null, string[]? ExtraCream = null,
    int AcaiQuantity = 3, string? Combo = null);

/// <summary>
/// Base is a List while Flavors is an array. The decimal and int defaults of 0 are still written,
/// because value types are never dropped by WhenWritingNull.
/// </summary>
public sealed record AcaiQuoteRequest(Layer[]? Flavors, PickerTopping[]? Toppings, PickerTopping[]? Complements,
    PickerTopping[]? Overflow, PickerTopping[]? Cover, PickerTopping[]? Cream, OverflowSelection? OverflowSelection,
    AcaiAdditionals? Additionals, string? ProductId, string? ProductSizeId, string? CompanyId, decimal Amount = 0,
    string? Size = null,
    decimal LiterMinWeight = 0,
    List<Layer>? Base = null,
    decimal HeightCm = 0,
    string? HeightProductSizeId = null,
    string? BurgerGroupName = null,
    decimal BurgerGroupMaxAmount = 0,
    decimal BurgerGroupMinAmount = 0,
    int BurgerGroupMaxToppingPages = 0,
    decimal BurgerSizeMinAmount = 0,
    decimal BurgerSizeMaxAmount = 0,
    int Type = 0);

/// <summary>
/// SauceLimit 2, SauceCost 2 and ImportedCost 3 travel in every request unless the caller overrides
/// them.
/// </summary>
public sealed record SorveteQuoteRequest(Layer[]? Scoops, Layer[]? Toppings, Layer[]? Sauces, int ScoopsCount,
    string? SizeId, int SauceLimit = 2, int SauceCost = 2, int ImportedCost = 3);

public sealed record BurgerQuoteRequest(string? BaseId, PickerTopping[]? Toppings,
    PickerTopping[]? Sauces = null, PickerTopping[]? Top = null, PickerTopping[]? Bottom = null,
    string? ProductId = null, string? ProductSizeId = null, string? CompanyId = null, decimal Amount = 0);

/// <summary>
/// Only Ok is required. Imported stays a raw JsonElement and is omitted on write when null.
/// </summary>
public sealed record PizzaQuote(bool Ok, string? Message = null, string? Out = null, string? SizeLabel = null,
    JsonElement? Imported = null, PizzaLayer[]? Flavors = null);

/// <summary>
/// Slots and Imported are raw JsonElement values. The numeric members default to 0 and are always
/// written.
/// </summary>
public sealed record PizzaComboQuote(bool Ok, string? Message = null, string? ComboName = null, string? Out = null,
    int Type = 0, int Recipes = 0, int AcaiFlavors = 0, int ExtraOverflow = 0, int ExtraCream = 0,
    decimal AcaiHeightCm = 0, int Crocante = 0,
    JsonElement? Slots = null, JsonElement? Imported = null, PizzaLayer[]? Flavors = null);

// Generates metadata for every listed type and for the types reachable through their members. A
// type passed through this context that is neither listed nor reachable from a listed one fails at
// run time. JsonElement is registered for raw payloads. Web defaults give camelCase names,
// case-insensitive reads and numbers read from quoted strings, and WhenWritingNull applies to all
// types.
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
public sealed partial class BelbezaJson : JsonSerializerContext
{
}
