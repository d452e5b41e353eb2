/*
 * Plain data shapes for JSON exchange through System.Text.Json. They cover requests, responses,
 * paged lists and settings for pairing, operator login, product sync, sales, fiscal summaries,
 * cash sessions, parties, stock, purchases, finance entries, tables, promotions and food quotes.
 * None of the types has logic; each one only holds values. Nullable members let an absent value
 * stay null, so it is not confused with zero, false or empty. Non-null strings default to an empty
 * string or a fixed word, and most list members default to an empty list, so a newly constructed
 * object serializes without nulls in those places. Several shapes are nested inside others, such
 * as SaleItemInput in sales and tables, and PizzaInput in every quote request.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Immutable error payload. It has no parameterless constructor, so System.Text.Json binds it
/// through the primary constructor, matching each JSON field to a parameter by name without regard
/// to case. Every value besides Error is nullable, so one shape can carry whichever extra details a
/// given error includes, and all other details stay null.
/// </summary>
public sealed class ApiErrorBody(
    string error,
    long? leaseId, int? availableSeats, long? expiresAt,
    int? maxDeviceSlots, string? sharedSecret, string? alias,
    long? keyMinValidFrom, long? keyMinValidUntil,
    int? nextDeviceIndex,
    string? cnae, int? crt, int? deployStage,
    string? status, string? closedReason
)
{
    /// <summary>
    /// The type is non-nullable, but a constructor parameter with no matching JSON field is bound
    /// to its default value. Error can therefore still be null at run time if the field is absent.
    /// </summary>
    public string Error { get; } = error;
    public long? LeaseId { get; } = leaseId;
    public int? AvailableSeats { get; } = availableSeats;
    public long? ExpiresAt { get; } = expiresAt;
    public int? MaxDeviceSlots { get; } = maxDeviceSlots;
    public string? SharedSecret { get; } = sharedSecret;
    public string? Alias { get; } = alias;
    public long? KeyMinValidFrom { get; } = keyMinValidFrom;
    public long? KeyMinValidUntil { get; } = keyMinValidUntil;
    public int? NextDeviceIndex { get; } = nextDeviceIndex;
    public string? Cnae { get; } = cnae;
    public int? Crt { get; } = crt;
    public int? DeployStage { get; } = deployStage;
    public string? Status { get; } = status;
    public string? ClosedReason { get; } = closedReason;
}

/// <summary>
/// All three strings start as "", so an unset request serializes with empty strings rather than
/// nulls.
/// </summary>
public sealed class PairRequest
{
    public string Cnpj { get; set; } = "";
    public string OperatorUser { get; set; } = "";
    public string OperatorPassword { get; set; } = "";
}

/// <summary>
/// The non-nullable numbers read as 0 when the field is absent. KeyMinValidFrom and
/// KeyMinValidUntil are nullable, so a missing bound stays null and is not mistaken for 0.
/// </summary>
public sealed class PairResult
{
    public long LeaseId { get; set; }
    public long ExpiresAt { get; set; }
    public int MaxDeviceSlots { get; set; }
    public string? SharedSecret { get; set; }
    public string? Alias { get; set; }
    public long? KeyMinValidFrom { get; set; }
    public long? KeyMinValidUntil { get; set; }
    public int NextDeviceIndex { get; set; }
}

public sealed class OperatorLoginInput
{
    public string? OperatorUser { get; set; }
    public string? OperatorPassword { get; set; }
}

public sealed class OperatorLoginResult
{
    public string? Token { get; set; }
    public string? User { get; set; }
    public string? Name { get; set; }
}

/// <summary>
/// Products starts as an empty list, so it is never null unless JSON sets it to null. Categories
/// and PaymentMethods start null, so a null there means the page did not include that list, while
/// an empty list means it included none.
/// </summary>
public sealed class ProductSyncPage
{
    public List<ProductSync> Products { get; set; } = [];
    public List<ProductCategorySync>? Categories { get; set; }
    public List<PaymentMethodConfig>? PaymentMethods { get; set; }
}

/// <summary>
/// Uses the same category and payment method shapes as ProductSyncPage. SaleSettings stays null
/// when the JSON omits it.
/// </summary>
public sealed class ScaleCompanySettings
{
    public List<ProductCategorySync>? Categories { get; set; }
    public List<PaymentMethodConfig>? PaymentMethods { get; set; }
    public SaleSettings? SaleSettings { get; set; }
}

/// <summary>
/// Every flag reads false when absent, and StoreName and StoreCity read "". ServiceFeeRate is a
/// plain double with no range enforced here.
/// </summary>
public sealed class SaleSettings
{
    public bool FinishOnPrint { get; set; }
    public bool ServiceFee { get; set; }
    public double ServiceFeeRate { get; set; }
    public bool ProductObservation { get; set; }
    public bool ProductFlavor { get; set; }
    public bool SellerRequired { get; set; }
    public string StoreName { get; set; } = "";
    public string StoreCity { get; set; } = "";
    public string? StoreBarcodes { get; set; }
    public bool RestaurantMode { get; set; }
    public TableSettings? Tables { get; set; }
    public bool ComandeiraDefaults { get; set; }
    public bool PifCashCredit { get; set; }
}

public sealed class TableSettings
{
    /// <summary>
    /// Defaults to the one-character string "n" when Brand is not sent.
    /// </summary>
    public string Brand { get; set; } = "n";
}

/// <summary>
/// Either list may be null. Nothing in this type requires one of them to be set.
/// </summary>
public sealed class ThumbsRequest
{
    public List<string>? Codes { get; set; }
    public List<long>? Ids { get; set; }
}

/// <summary>
/// Both maps are keyed by string. Either map is null when the response leaves it out.
/// </summary>
public sealed class ThumbsResponse
{
    public Dictionary<string, string>? Images { get; set; }
    public Dictionary<string, string>? Deleted { get; set; }
}

/// <summary>
/// Payment defaults to "DINHEIRO", so a sale input built without setting it carries that value.
/// PaidAmount defaults to 0.
/// </summary>
public sealed class SaleInput
{
    public List<SaleItemInput>? Items { get; set; }
    public string Payment { get; set; } = "DINHEIRO";
    public double PaidAmount { get; set; }
    public string? Note { get; set; }
    public string? Cpf { get; set; }
    public string? Seller { get; set; }
    public int? PartyId { get; set; }
    public string? TableId { get; set; }
    public string? WaiterCode { get; set; }
    public int? GuestCount { get; set; }
    public int? ListId { get; set; }
    public int? AnteId { get; set; }
    public string? Source { get; set; }
}

/// <summary>
/// Timestamps are kept as strings and are not parsed here. Items reuses the same SaleItemInput
/// element type as SaleInput, so a sale read back has the same item shape that was sent.
/// </summary>
public sealed class Sale
{
    public string? Id { get; set; }
    public int Number { get; set; }
    public string? CreatedAt { get; set; }
    public string? CancelledAt { get; set; }
    public string? CancellationReason { get; set; }
    public double Total { get; set; }
    public double ItemsDiscount { get; set; }
    public double OrderDiscount { get; set; }
    public bool SellerRequired { get; set; }
    public List<SaleItemInput>? Items { get; set; }
    public int? PartyId { get; set; }
    public string? Seller { get; set; }
    public string? Cpf { get; set; }
    public string? Note { get; set; }
    public string? WaiterCode { get; set; }
    public string? TableId { get; set; }
    public int? GuestCount { get; set; }
    public List<SalePayment>? Payments { get; set; }
    public Danfe? Nfce { get; set; }
}

/// <summary>
/// Total is an int here, while Sale.Total is a double. Revenue is the double amount on this page.
/// </summary>
public sealed class SalePage
{
    public List<Sale>? Sales { get; set; }
    public int Total { get; set; }
    public double Revenue { get; set; }
}

/// <summary>
/// Reason defaults to "", and StoreId stays null unless it is set.
/// </summary>
public sealed class SaleCancelInput
{
    public string Reason { get; set; } = "";
    public long? StoreId { get; set; }
}

/// <summary>
/// StockRestored and IssSessionsCancelled are nullable, so a missing count stays null and is not
/// read as 0. Nfce is null when no fiscal data comes back.
/// </summary>
public sealed class SaleCancelResult
{
    public string? Id { get; set; }
    public int Number { get; set; }
    public string? CancelledAt { get; set; }
    public int? StockRestored { get; set; }
    public int? IssSessionsCancelled { get; set; }
    public Danfe? Nfce { get; set; }
}

public sealed class NfceEmitInput
{
    public string Cuid { get; set; } = "";
    public string? CaixaId { get; set; }
}

/// <summary>
/// Has no members, so System.Text.Json writes it as an empty JSON object, {}.
/// </summary>
public sealed class EmptyInput { }

/// <summary>
/// OperatorName, OperatorLogin and Numero default to "". The remaining text fields are nullable and
/// stay null when absent.
/// </summary>
public sealed class NfceSummary
{
    public double PrecoMarketplace { get; set; }
    public double PrecoSistema { get; set; }
    public int QtdSistema { get; set; }
    public int? ParteInteira { get; set; }
    public int OperatorId { get; set; }
    public string OperatorName { get; set; } = "";
    public string OperatorLogin { get; set; } = "";
    public string? SefazStatus { get; set; }
    public string? CStat { get; set; }
    public string? CStatName { get; set; }
    public string? Mensagem { get; set; }
    public string? SerieNf { get; set; }
    public string Numero { get; set; } = "";
    public string? Chave { get; set; }
    public string? Modelo { get; set; }
    public string? Ambiente { get; set; }
    public string? EmittedAt { get; set; }
    /// <summary>
    /// Defaults to false when the field is missing.
    /// </summary>
    public bool Idempotente { get; set; }
}

public sealed class CustomerPickerPage
{
    public List<CustomerPickerItem>? Customers { get; set; }
}

/// <summary>
/// Active is a nullable bool, so it has three states: true, false, or null when not sent.
/// LimitBreakdown defaults to "".
/// </summary>
public sealed class CustomerCredit
{
    public bool? Active { get; set; }
    public double LimitValue { get; set; }
    public string? LimitMode { get; set; }
    public double ConsolidatedBalance { get; set; }
    public double EligibleSales { get; set; }
    public string LimitBreakdown { get; set; } = "";
}

/// <summary>
/// Session is null when the overview carries no session.
/// </summary>
public sealed class CashOverview
{
    public CashSession? Session { get; set; }
}

/// <summary>
/// Operator, CashBox and Status default to "". Every total after OpenValue is a nullable double, so
/// a total the JSON omits stays null instead of reading as 0.
/// </summary>
public sealed class CashSession
{
    public string? Id { get; set; }
    public string Operator { get; set; } = "";
    public string CashBox { get; set; } = "";
    public string Status { get; set; } = "";
    public double OpenValue { get; set; }
    public double? CloseValue { get; set; }
    public double? TotalSales { get; set; }
    public double? TotalDinheiro { get; set; }
    public double? TotalDebito { get; set; }
    public double? TotalCredito { get; set; }
    public double? TotalPix { get; set; }
    public double? TotalFiado { get; set; }
    public double? TotalVale { get; set; }
    public double? TotalAcai { get; set; }
    public double? DinheiroTeorico { get; set; }
    public double? DinheiroCofre { get; set; }
    public double? SupSob { get; set; }
    public double? CofreBefore { get; set; }
    public double? CofreAfter { get; set; }
    public string? OpenedAt { get; set; }
    public string? ClosedAt { get; set; }
    public List<CashMovement>? Movements { get; set; }
    public List<CashSaleResumo>? Sales { get; set; }
}

/// <summary>
/// Amount defaults to 0. Type and Reason are free strings with no checks in this type.
/// </summary>
public sealed class CashMovement
{
    public string? Id { get; set; }
    public string? Type { get; set; }
    public double Amount { get; set; }
    public string? Reason { get; set; }
    public string? CreatedAt { get; set; }
}

public sealed class CashSessionPage
{
    public List<CashSession>? Sessions { get; set; }
    public int Total { get; set; }
}

/// <summary>
/// CashBox and Operator are optional and stay null unless set. OpenValue defaults to 0.
/// </summary>
public sealed class CashOpenInput
{
    public double OpenValue { get; set; }
    public string? CashBox { get; set; }
    public string? Operator { get; set; }
}

/// <summary>
/// Kind defaults to "WITHDRAWAL", so a movement built without setting it carries that kind.
/// </summary>
public sealed class CashMovementInput
{
    public string Kind { get; set; } = "WITHDRAWAL";
    public double Amount { get; set; }
    public string? Reason { get; set; }
}

/// <summary>
/// JustificativaSupSob is the only optional field. Both amounts default to 0.
/// </summary>
public sealed class CashCloseInput
{
    public double CloseValue { get; set; }
    public double DinheiroCofre { get; set; }
    public string? JustificativaSupSob { get; set; }
}

/// <summary>
/// Every field is a nullable string, including ReleaseDate, which is not parsed here.
/// </summary>
public sealed class ReleaseInfo
{
    public string? Version { get; set; }
    public string? Product { get; set; }
    public string? ReleaseDate { get; set; }
    public string? Exe { get; set; }
    public string? Setup { get; set; }
    public string? Unpacked { get; set; }
}

/// <summary>
/// GeneratedAt is a long. The nested sections and lists are null when absent.
/// </summary>
public sealed class DashboardData
{
    public long GeneratedAt { get; set; }
    public DashboardSystem? System { get; set; }
    public DashboardCompany? Company { get; set; }
    public DashboardPostgres? Postgres { get; set; }
    public List<DashboardPlugin>? Plugins { get; set; }
    public List<string>? Events { get; set; }
}

public sealed class PartyPage
{
    public List<Party>? Parties { get; set; }
    public int Total { get; set; }
    public int Page { get; set; }
}

/// <summary>
/// Addresses is typed object. When System.Text.Json reads it, the value arrives as a JsonElement,
/// so code must inspect that element and cannot cast it to a typed list.
/// </summary>
public sealed class Party
{
    public int Id { get; set; }
    public string? Object { get; set; }
    public string? Name { get; set; }
    public string? Email { get; set; }
    public string? Phone { get; set; }
    public string? Cpf { get; set; }
    public string? Cnpj { get; set; }
    public string? Type { get; set; }
    public string? Ie { get; set; }
    public string? Im { get; set; }
    public string? Contact { get; set; }
    public string Status { get; set; } = "";
    public string? Notes { get; set; }
    public int? FiscalAddressId { get; set; }
    public object? Addresses { get; set; }
    public double? LimitValue { get; set; }
    public string? LimitMode { get; set; }
    public string? ConvenioKind { get; set; }
    public string? ConvenioTokenHead { get; set; }
    public string? ConvenioTokenTail { get; set; }
    public string? RepassMode { get; set; }
    public double? RepassValue { get; set; }
}

/// <summary>
/// Status defaults to "ACTIVE" and Type to "CLIENTE", so a new party input carries these unless
/// they are changed. Addresses has the same untyped object shape as in Party.
/// </summary>
public sealed class PartyInput
{
    public string? Name { get; set; }
    public string? Email { get; set; }
    public string? Phone { get; set; }
    public string Status { get; set; } = "ACTIVE";
    public string Type { get; set; } = "CLIENTE";
    public string? Cpf { get; set; }
    public string? Cnpj { get; set; }
    public string? Ie { get; set; }
    public string? Im { get; set; }
    public string? Contact { get; set; }
    public string? Notes { get; set; }
    public double? LimitValue { get; set; }
    public string? LimitMode { get; set; }
    public string? ConvenioKind { get; set; }
    public string? ConvenioTokenHead { get; set; }
    public string? ConvenioTokenTail { get; set; }
    public string? RepassMode { get; set; }
    public double? RepassValue { get; set; }
    public object? Addresses { get; set; }
}

/// <summary>
/// Already defaults to false when the field is absent.
/// </summary>
public sealed class CnpjImportResult
{
    public bool Already { get; set; }
}

public sealed class CnpjImportInput
{
    public string Cnpj { get; set; } = "";
}

/// <summary>
/// All fields are nullable strings, so a response carrying only Message leaves every address field
/// null.
/// </summary>
public sealed class CepInfo
{
    public string? Message { get; set; }
    public string? Cep { get; set; }
    public string? Logradouro { get; set; }
    public string? Complemento { get; set; }
    public string? Unidade { get; set; }
    public string? Bairro { get; set; }
    public string? Localidade { get; set; }
    public string? Uf { get; set; }
    public string? Ibge { get; set; }
    public string? Gia { get; set; }
    public string? Ddd { get; set; }
    public string? Siafi { get; set; }
}

/// <summary>
/// LimitMode defaults to "" and LimitBreakdown is optional.
/// </summary>
public sealed class CreditLimitInput
{
    public double LimitValue { get; set; }
    public string LimitMode { get; set; } = "";
    public string? LimitBreakdown { get; set; }
}

public sealed class OkResult
{
    public string? Message { get; set; }
}

/// <summary>
/// PendingCount is a separate number from PendingRows. Nothing here keeps the two in step.
/// </summary>
public sealed class StockPage
{
    public List<StockRow>? Rows { get; set; }
    public int Page { get; set; }
    public int Total { get; set; }
    public int PendingCount { get; set; }
    public List<StockRow>? PendingRows { get; set; }
}

/// <summary>
/// Quantity and SalePrice are nullable doubles, while MinQty and MaxQty are nullable ints.
/// DeltaSold is a non-null double that reads 0 when absent.
/// </summary>
public sealed class StockRow
{
    public int ProductId { get; set; }
    public double? Quantity { get; set; }
    public string? Unit { get; set; }
    public int? MinQty { get; set; }
    public int? MaxQty { get; set; }
    public bool? Active { get; set; }
    public double? SalePrice { get; set; }
    public double DeltaSold { get; set; }
}

/// <summary>
/// Its list elements use StockMovementInput, so listed movements have the same shape as the
/// movements sent in.
/// </summary>
public sealed class StockMovementPage
{
    public List<StockMovementInput>? Movements { get; set; }
    public int Total { get; set; }
    public int Page { get; set; }
}

/// <summary>
/// Quantity is an int. Reason defaults to "". IgnoreQtyUpdate is an int, not a bool, so JSON must
/// send a number for it.
/// </summary>
public sealed class StockMovementInput
{
    public int ProductId { get; set; }
    public string? Colour { get; set; }
    public string? Size { get; set; }
    public int Quantity { get; set; }
    public int? VariantQty { get; set; }
    public string Reason { get; set; } = "";
    public string? Observation { get; set; }
    public string? ItemUniqueId { get; set; }
    public int IgnoreQtyUpdate { get; set; }
    public string? Source { get; set; }
}

/// <summary>
/// Quantity is an int and Quantity2 is a nullable double. Revision is a long that reads 0 when
/// absent.
/// </summary>
public sealed class StockMovementResult
{
    public string? Id { get; set; }
    public int ProductId { get; set; }
    public int Quantity { get; set; }
    public double? Quantity2 { get; set; }
    public int AlSize { get; set; }
    public int AlColour { get; set; }
    public long Revision { get; set; }
}

/// <summary>
/// Min and Max map string keys to int values. Either map may be null.
/// </summary>
public sealed class StockMinInput
{
    public Dictionary<string, int>? Min { get; set; }
    public Dictionary<string, int>? Max { get; set; }
}

public sealed class PurchasePage
{
    public List<Purchase>? Purchases { get; set; }
    public int Total { get; set; }
}

/// <summary>
/// Each element of Items is a whole PurchaseInput, with its own PartyId, Document and nested Items.
/// It is not a single line item.
/// </summary>
public sealed class Purchase
{
    public int Id { get; set; }
    public int PartyId { get; set; }
    public string? Document { get; set; }
    public string? Date { get; set; }
    public double Total { get; set; }
    public string? Status { get; set; }
    public string? Payment { get; set; }
    public int? CashId { get; set; }
    public List<PurchaseInput>? Items { get; set; }
}

/// <summary>
/// PaidAmount is nullable, so leaving it unset sends null rather than 0.
/// </summary>
public sealed class PurchaseInput
{
    public int PartyId { get; set; }
    public string? Document { get; set; }
    public string? Date { get; set; }
    public List<PurchaseItemInput>? Items { get; set; }
    public string? Payment { get; set; }
    public double? PaidAmount { get; set; }
    public string? Cpf { get; set; }
    public string? Seller { get; set; }
}

public sealed class FinanceEntryPage
{
    public List<FinanceEntry>? Entries { get; set; }
    public int Total { get; set; }
}

/// <summary>
/// Balance and TotalValue are non-null doubles that read 0 when absent. Settlements reuses
/// SettlementInput as its element type.
/// </summary>
public sealed class FinanceEntry
{
    public int Id { get; set; }
    public int? PartyId { get; set; }
    public string? Description { get; set; }
    public string? KeyIdentifier { get; set; }
    public string? Side { get; set; }
    public double TotalValue { get; set; }
    public double Balance { get; set; }
    public string? DueDate { get; set; }
    public bool Active { get; set; }
    public List<SettlementInput>? Settlements { get; set; }
}

/// <summary>
/// Side defaults to "PAY" and Active defaults to true. A new entry is therefore active unless it is
/// explicitly turned off. Value is nullable and stays null until it is set.
/// </summary>
public sealed class FinanceEntryInput
{
    public int Id { get; set; }
    public int? PartyId { get; set; }
    public string? Description { get; set; }
    public string? KeyIdentifier { get; set; }
    public string Side { get; set; } = "PAY";
    public double? Value { get; set; }
    public string? DueDate { get; set; }
    public bool Active { get; set; } = true;
    public List<SettlementInput>? Settlements { get; set; }
}

/// <summary>
/// Value defaults to 0. CashId and PaymentType are optional.
/// </summary>
public sealed class SettlementInput
{
    public string? Date { get; set; }
    public double Value { get; set; }
    public int? CashId { get; set; }
    public string? PaymentType { get; set; }
}

public sealed class EntryCancelInput
{
    public string? Reason { get; set; }
}

public sealed class SalesReport
{
    public string? Range { get; set; }
    public List<SalesReportDay>? Days { get; set; }
}

/// <summary>
/// Account and Ticket are set to null! only to satisfy nullable checks. They are null until
/// assigned or deserialized, and a missing field leaves them null. Items starts as an empty list.
/// </summary>
public sealed class TableLive
{
    public TableAccount Account { get; set; } = null!;
    public TableTicket Ticket { get; set; } = null!;
    public List<SaleItemInput> Items { get; set; } = [];
    public int NextCode { get; set; }
    public List<TableStation>? Stations { get; set; }
}

/// <summary>
/// Id, Titulo, Status and CreatedAt default to "". CreatedAt is a string and is not parsed here.
/// </summary>
public sealed class TableAccount
{
    public string Id { get; set; } = "";
    public string? Nickname { get; set; }
    public string Titulo { get; set; } = "";
    public int? Calling { get; set; }
    public string Status { get; set; } = "";
    public double? Total { get; set; }
    public bool Viagem { get; set; }
    public string? WaiterCode { get; set; }
    public List<TableWaiter>? Waiters { get; set; }
    public int? GuestCount { get; set; }
    public string CreatedAt { get; set; } = "";
    public string? UpdatedAt { get; set; }
    public int? CreatedBy { get; set; }
    public string? CreatedByName { get; set; }
    public string? CreatedByLogin { get; set; }
    public int? UpdatedBy { get; set; }
    public string? UpdatedByName { get; set; }
    public int? PartyId { get; set; }
    public string? Partner { get; set; }
    public string? Driver { get; set; }
    public string? Note { get; set; }
    public double? ServiceFeeRate { get; set; }
}

public sealed class TableWaiter
{
    public string Cuid { get; set; } = "";
    public string Code { get; set; } = "";
    public string Nickname { get; set; } = "";
}

/// <summary>
/// Has the same Code and Nickname as TableWaiter, without its Cuid.
/// </summary>
public sealed class SaleWaiter
{
    public string Code { get; set; } = "";
    public string Nickname { get; set; } = "";
}

public sealed class TableStation
{
    public int? Id { get; set; }
    public string? Name { get; set; }
}

/// <summary>
/// Id, SaleId, WaiterCode and CreatedAt default to "". PrintStationId and Fone are nullable ints.
/// </summary>
public sealed class TableTicket
{
    public string Id { get; set; } = "";
    public int CompanyId { get; set; }
    public string SaleId { get; set; } = "";
    public string WaiterCode { get; set; } = "";
    public string? ProductType { get; set; }
    public int? PrintStationId { get; set; }
    public int? Fone { get; set; }
    public string CreatedAt { get; set; } = "";
}

/// <summary>
/// Every field is optional, so an empty input opens with all values null.
/// </summary>
public sealed class TableOpenInput
{
    public string? Uuid { get; set; }
    public int? PartyId { get; set; }
    public string? Note { get; set; }
    public string? WaiterCode { get; set; }
    public int? GuestCount { get; set; }
    public bool? PifCashCredit { get; set; }
}

public sealed class TableLinkInput
{
    public string ComandaId { get; set; } = "";
    public string? NewWaiterCode { get; set; }
    public long? CompanyBinaryId { get; set; }
}

public sealed class TableLinkNumberInput
{
    public string? ComandaNumberId { get; set; }
    public string? NewWaiterCode { get; set; }
    public long? CompanyBinaryId { get; set; }
}

/// <summary>
/// Cuid and WaiterCode default to "" and ProductId to 0. The Extra fields are single strings, not
/// lists. Every other detail is nullable and stays null unless it is set.
/// </summary>
public sealed class TableLaunchInput
{
    public string Cuid { get; set; } = "";
    public long ProductId { get; set; }
    public string WaiterCode { get; set; } = "";
    public double? Qty { get; set; }
    public string? Product { get; set; }
    public string? AddedType { get; set; }
    public string? Obs { get; set; }
    public string? Flavor { get; set; }
    public double? Discount { get; set; }
    public double? Value { get; set; }
    public int? MergeGroup { get; set; }
    public int? AnteId { get; set; }
    public long? ComboWithId { get; set; }
    public bool? IsProduction { get; set; }
    public bool? IsPlaceholder { get; set; }
    public string? ExtraIds { get; set; }
    public string? ExtraNames { get; set; }
    public string? ExtraProductIds { get; set; }
    public string? ExtraValues { get; set; }
    public int? WaiterGuestsCount { get; set; }
    public bool? WaiterGuestsPassthrough { get; set; }
    public string? SupervisorWaiterCode { get; set; }
}

/// <summary>
/// ForcedDeletion defaults to false. QuantityToRemove is a nullable long and stays null unless it
/// is set.
/// </summary>
public sealed class TableCancelItemInput
{
    public string? ReasonType { get; set; }
    public string? Reason { get; set; }
    public string? Observation { get; set; }
    public bool ForcedDeletion { get; set; }
    public long? QuantityToRemove { get; set; }
    public double? InsertValue { get; set; }
    public long? CompanyId { get; set; }
}

public sealed class TableMergeInput
{
    public string? Number { get; set; }
    public string? AccountId { get; set; }
    public long? LastItem { get; set; }
    public string? OriginId { get; set; }
}

/// <summary>
/// Products starts as an empty list of long ids, so the list itself is never null unless JSON sets
/// it to null.
/// </summary>
public sealed class TableMoveItemsInput
{
    public string? Number { get; set; }
    public string? AccountId { get; set; }
    public long? LastItem { get; set; }
    public List<long> Products { get; set; } = [];
}

public sealed class TableMergeManyInput
{
    public string? Accounts { get; set; }
    public string? CurrentConfigCnae { get; set; }
    public string? WaiterCode { get; set; }
    public bool? Multiple { get; set; }
}

/// <summary>
/// Both flags default to false.
/// </summary>
public sealed class TableCancelInput
{
    public bool Unused { get; set; }
    public string? ProposedReason { get; set; }
    public bool ForcedDeletion { get; set; }
}

/// <summary>
/// PartyId and GuestCount are non-nullable ints, so an unset value reads 0. The Has flags are the
/// only way to tell an intended 0 from a value that was never given: PartyId 0 with HasPartyId
/// false means no party value was supplied.
/// </summary>
public sealed class TablePatchInput
{
    public int PartyId { get; set; }
    public bool HasPartyId { get; set; }
    public int GuestCount { get; set; }
    public bool HasGuestCount { get; set; }
    public string? Note { get; set; }
}

/// <summary>
/// All fields are optional. Amount is a nullable double and stays null unless it is set.
/// </summary>
public sealed class TablePayInput
{
    public double? Amount { get; set; }
    public string? Type { get; set; }
    public string? NumberId { get; set; }
    public long? CashId { get; set; }
    public string? ObsAfter { get; set; }
}

/// <summary>
/// AccountId and PayMethod default to "". UpdatedAt is nullable, while Created is not.
/// </summary>
public sealed class TablePayResult
{
    public string? Nf { get; set; }
    public long Created { get; set; }
    public long? UpdatedAt { get; set; }
    public string AccountId { get; set; } = "";
    public string? TransactionUuid { get; set; }
    public string PayMethod { get; set; } = "";
    public double Value { get; set; }
}

public sealed class TableClaimInput
{
    public string OriginSaleId { get; set; } = "";
    public string OriginWaiterCode { get; set; } = "";
}

public sealed class TableItemsServiceInput
{
    public ServiceItem Me { get; set; } = null!;
    public string? WaiterCode { get; set; }
}

public sealed class TableItemDiscountInput
{
    public string? Value { get; set; }
    public bool Percent { get; set; }
}

public sealed class TableUnmergeInput
{
    public string? BuildId { get; set; }
    public string? TransactionId { get; set; }
}

/// <summary>
/// Passthrough defaults to false. Image and Outmost stay null when absent.
/// </summary>
public sealed class TableWaiterResolved
{
    public string Code { get; set; } = "";
    public string Nickname { get; set; } = "";
    public string? Image { get; set; }
    public string? Outmost { get; set; }
    public bool Passthrough { get; set; }
}

/// <summary>
/// Items is typed object, so System.Text.Json reads it as a JsonElement of whatever shape arrives.
/// InsertReward reads 0 when absent.
/// </summary>
public sealed class LivePromotions
{
    public object? Items { get; set; }
    public int InsertReward { get; set; }
}

public sealed class PromotionPage
{
    public List<Promotion>? Promotions { get; set; }
    public int Total { get; set; }
}

public sealed class Promotion
{
    public int Id { get; set; }
    public string? Type { get; set; }
    public string? Description { get; set; }
    public string? Navigation { get; set; }
    public string? ViewMode { get; set; }
}

public sealed class PromotionInput
{
    public int Id { get; set; }
    public string? Description { get; set; }
    public string? Type { get; set; }
    public string? Mode { get; set; }
}

/// <summary>
/// Both flags default to false. The string settings stay null when absent.
/// </summary>
public sealed class ComandeiraConfig
{
    public bool Counters { get; set; }
    public bool PifCashCredit { get; set; }
    public string? Series { get; set; }
    public string? Mode { get; set; }
    public string? Operator { get; set; }
}

/// <summary>
/// PaymentTypes starts as an empty list. ChangeValue and ServiceFee default to 0.
/// </summary>
public sealed class ComandeiraTicketInput
{
    public List<string> PaymentTypes { get; set; } = [];
    public List<SelectedPayment>? SelectedPayments { get; set; }
    public double ChangeValue { get; set; }
    public double ServiceFee { get; set; }
    public int? StoreId { get; set; }
    public List<SaleItemInput>? Items { get; set; }
}

/// <summary>
/// Code is a non-null int. The SchemaItems, LackOfAvailability and Rejected lists share the
/// SchemaItems element type and are null when absent.
/// </summary>
public sealed class ComandeiraTicketResult
{
    public int Code { get; set; }
    public int? Number { get; set; }
    public string? Id { get; set; }
    public int? SaleId { get; set; }
    public long? IdsInserted { get; set; }
    public int? ComandaId { get; set; }
    public string? OutComandaUuid { get; set; }
    public List<SchemaItems>? SchemaItems { get; set; }
    public List<SchemaItems>? LackOfAvailability { get; set; }
    public List<SchemaItems>? Rejected { get; set; }
}

/// <summary>
/// Card is a nullable JsonElement, so it holds raw JSON of any shape. It is null when the field is
/// missing.
/// </summary>
public sealed class ComandeiraTicket
{
    public long Id { get; set; }
    public string Ticket { get; set; } = "";
    public int CompanyId { get; set; }
    public JsonElement? Card { get; set; }
    public bool Disabled { get; set; }
    public string CreatedAt { get; set; } = "";
}

public sealed class PizzaCatalog
{
    public List<ProductOpen>? Categories { get; set; }
    public List<ProductOpen>? ProductSizes { get; set; }
    public List<ProductOpen>? ProductProducts { get; set; }
}

public sealed class ObservationCatalog
{
    public List<ObservationSync>? Purchaser { get; set; }
    public List<ProductOpen>? VendorProducts { get; set; }
    public List<ObservationFlavor>? Flavors { get; set; }
}

public sealed class ObservationSync
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public int? PurchaserId { get; set; }
    public string? Description { get; set; }
    public bool AllowRepeated { get; set; }
    public bool IsMandatory { get; set; }
    public bool Active { get; set; }
}

/// <summary>
/// Cuid and Size default to "", and Flavors to an empty list. DeliveryAt is a nullable DateTime
/// that System.Text.Json reads from an ISO 8601 string.
/// </summary>
public sealed class PizzaInput
{
    public string Cuid { get; set; } = "";
    public List<string> Flavors { get; set; } = [];
    public string Size { get; set; } = "";
    public int? Qty { get; set; }
    public string? Darkness { get; set; }
    public string? Payment { get; set; }
    public DateTime? DeliveryAt { get; set; }
}

/// <summary>
/// All four parts are set to null! and stay null until assigned or deserialized. This type does not
/// check that they are present.
/// </summary>
public sealed class PizzaComboInput
{
    public PizzaQuote PizzaQuote { get; set; } = null!;
    public PizzaComboQuote PizzaComboQuote { get; set; } = null!;
    public PizzaInput PizzaInput { get; set; } = null!;
    public AcaiQuoteRequest AcaiQuote { get; set; } = null!;
}

/// <summary>
/// Items starts as an empty list of PizzaInput. The sorvete and burger requests below have the same
/// shape.
/// </summary>
public sealed class PizzaQuoteRequest
{
    public List<PizzaInput> Items { get; set; } = [];
}

/// <summary>
/// Positional record: Acai is an init-only property, and two requests compare equal when their Acai
/// references are equal.
/// </summary>
public sealed record AcaiQuoteRequest(PizzaInput Acai);

public sealed class SorveteQuoteRequest
{
    public List<PizzaInput> Items { get; set; } = [];
}

public sealed class BurgerQuoteRequest
{
    public List<PizzaInput> Items { get; set; } = [];
}

/// <summary>
/// Ok defaults to false and Prompt to "", so a quote read without those fields reports not ok with
/// an empty prompt.
/// </summary>
public sealed class PizzaQuote
{
    public double Total { get; set; }
    public bool Ok { get; set; }
    public string Prompt { get; set; } = "";
}

/// <summary>
/// Titulo defaults to "" and Price reads 0 when absent.
/// </summary>
public sealed class PizzaComboQuote
{
    public double Price { get; set; }
    public string Titulo { get; set; } = "";
}
