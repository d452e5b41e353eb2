/*
 * Defines the request and response shapes that a point-of-sale client exchanges with its server.
 * They cover device pairing and operator login, company settings, product and sale sync, NFC-e
 * emission, cash, stock, purchases and finance, table service, promotions, order tickets and
 * pizza, açaí, ice cream and burger quotes. No type here has methods or validation, so every rule
 * about values belongs to the code that builds or reads them. Requests are mostly positional
 * records with optional trailing parameters. Many responses are mutable classes whose list
 * properties start as empty lists, and several page types pair a list with a `Now` timestamp.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

// ── Emparelhamento (LAN-first) ──────────────────────────────────────

public record PairRequest(string? Code = null);

/// <summary>
/// Pairing outcome: `Ok` tells success from failure, and `Error`, `DeviceToken` and `Mtls` are all
/// nullable, so a caller must check `Ok` before relying on the token.
/// </summary>
public class PairResult
{
    public bool Ok { get; set; }
    public string? Error { get; set; }
    /// <summary>Token do dispositivo — PERSISTIR (nunca expira na prática).</summary>
    public string? DeviceToken { get; set; }
    public string? Mtls { get; set; }
}

// ── Login do operador ───────────────────────────────────────────────

public record OperatorLoginInput(string Username, string Password);
/// <summary>
/// `User` and `Role` are nullable, so code reading them after a failed login must handle null.
/// </summary>
public record OperatorLoginResult(bool Ok, string? Error, string? User, string? Role);

// erro padrão do servidor
public record ApiErrorBody(string Error);

// ── Config do POS / empresa ─────────────────────────────────────────

public class MeInfo
{
    /// <summary>
    /// Combines device identity, the logged-in operator and the company; `Company` is nullable, so
    /// settings read through it need a null check.
    /// </summary>
    public string? Server { get; set; }
    public string? DeviceToken { get; set; }
    public string? DeviceId { get; set; }
    public string? OperatorUser { get; set; }
    public string? OperatorRole { get; set; }
    public MeCompany? Company { get; set; }
}

public class MeCompany
{
    public string? Id { get; set; }
    public string? RazaoSocial { get; set; }
    public string? TradeName { get; set; }
    public string? Cnpj { get; set; }
    public string? IeNumber { get; set; }
    public string? PosIdentifier { get; set; }
    public string? NfeEnvironment { get; set; }
    /// <summary>
    /// Because `CsosnCode` is a non-nullable int, a payload without it deserializes as 0, which
    /// looks the same as an explicit zero; `CouvertPriceCents` is nullable, so its absence stays
    /// null instead.
    /// </summary>
    public int CsosnCode { get; set; }
    public string? Tagline { get; set; }
    public int? CouvertPriceCents { get; set; }
    public bool PizzaMultiFlavor { get; set; }
    /// <summary>
    /// Non-nullable like `CsosnCode`, so a missing multiplier reads as 0.0 rather than null.
    /// </summary>
    public double PizzaPriceMultiplier { get; set; }
    public string? PizzaMultiFlavorChargeElement { get; set; }
    public string? PizzaMultiProduct { get; set; }
    public bool PizzaCustomFlavors { get; set; }
    public string? PizzaCustomPriceMode { get; set; }
}

// ── Produtos (sync incremental) ─────────────────────────────────────

public class ProductSyncPage
{
    /// <summary>
    /// Starts as an empty list, so a payload that omits the field still enumerates as empty instead
    /// of throwing.
    /// </summary>
    public List<ProductCategorySync> Productcategories { get; set; } = [];
    public List<PaymentMethodConfig> PaymentMethods { get; set; } = [];
    public DateTime Now { get; set; }
}

/// <param name="ProductDescription">Destino default de impressão desta categoria (cascata do produto).</param>
public record ProductCategorySync(string Id, string Name, string? Backgroundcolor, int Position,
    string? ProductDescription);

/// <summary>
/// The weight-code position, length and decimals are plain ints with no range check here; any
/// bounds must be enforced where they are used.
/// </summary>
public record ScaleCompanySettings(double WeightErrorMargin, bool OnlyDigitPlu, bool UseWeightCode,
    int WeightCodePos, int WeightCodeLength, int WeightCodeDecimals,
    int OtherCodeDigitsExport, int MessageDigitsExport, bool ImportMessage);

public record SaleSettings(bool SaleByWeight);

// ── Shelf-tags (etiquetas miniatura, 203 dpi) ──────────────────────

public record ThumbsRequest(List<string> Ids);
/// <summary>
/// `Found` is keyed by string id, and its values are nullable, so a key can be present with no data
/// behind it.
/// </summary>
public record ThumbsResponse(Dictionary<string, string?> Found);

// ── Vendas ──────────────────────────────────────────────────────────

public record SaleInput(
    string Id, string? CompanyId, string? CustomerId,
    string Type, string Sequencial,
    string? UserId = null, string? UserName = null,
    DateTime? StartTime = null,
    string? Observation = null, string? TableRef = null,
    int Status = 0, int? ClosedTime = null,
    SaleDiscount? Discount = null,
    List<SaleItemInput>? Items = null,
    List<SalePaymentInput>? Payments = null,
    ServiceFee? Servicerate = null,
    ServiceFee? Cardfee = null,
    List<SaleServiceFeeLine>? Servicefees = null,
    int? Tabletime = null, bool PaymentsFinalized = false,
    int? PartyCount = null, int? ClosedAt = null);

/// <summary>
/// Carries only identity, type, status and sequence, far fewer fields than `SaleInput` sends;
/// `Type` and `Sequencial` default to empty strings rather than null.
/// </summary>
public class Sale
{
    public string Id { get; set; } = "";
    public string? CompanyId { get; set; }
    public string? CustomerId { get; set; }
    public string Type { get; set; } = "";
    public int Status { get; set; }
    public string Sequencial { get; set; } = "";
}

public class SalePage
{
    public List<Sale> Items { get; set; } = [];
    public DateTime Now { get; set; }
}

/// <summary>
/// `Actor` is required and `Reason` optional.
/// </summary>
public record SaleCancelInput(string Actor, string? Reason);
/// <summary>
/// `Reversed` and `Restored` are integer counts returned with the new status.
/// </summary>
public record SaleCancelResult(int Status, int Reversed, int Restored);

// ── NFC-e ───────────────────────────────────────────────────────────

public record NfceEmitInput(
    string SaleId, string? Cpf, string? CustomerId, string? CertPath, string? CertPassword,
    /// <summary>
    /// Forma(s) de pagamento (ciclo14) — definem o tPag e dispensam vCartao (leaks).
    /// Sem `payments` o nó SEM <detPag> (rejeitado pela SEFAZ); NUNCA inventar tPag.
    /// </summary>
    List<NfcePaymentMethod>? PaymentMethods = null);

/// <summary>
/// A record with no members, usable as a request body for calls that send no data.
/// </summary>
public record EmptyInput;

/// <summary>
/// `Protocol` and `Date` are nullable, so a summary can exist before either is known.
/// </summary>
public class NfceSummary
{
    public string Id { get; set; } = "";
    public string Sequencial { get; set; } = "";
    public string Type { get; set; } = "";
    public int Status { get; set; }
    public string? Protocol { get; set; }
    public double Total { get; set; }
    public DateTime? Date { get; set; }
}

/// <summary>
/// The header fields `Empresa`, `Cnpj` and `Endereco` default to empty strings, so printing code
/// gets "" rather than null; `Ie`, `Chave`, `Protocolo` and `QrcodeUrl` stay nullable.
/// </summary>
public class Danfe
{
    public string Empresa { get; set; } = "";
    public string Cnpj { get; set; } = "";
    public string Endereco { get; set; } = "";
    public string? Ie { get; set; }
    public string? Chave { get; set; }
    public string? Protocolo { get; set; }
    public string? QrcodeUrl { get; set; }
    public double Total { get; set; }
}

// ── Clientes / fiado ────────────────────────────────────────────────

public record CustomerPickerPage(List<CustomerPickerRow> Customers);

/// <summary>
/// `Used` is always a number, but `Limit` is nullable, so any comparison of the two must first
/// handle a missing limit.
/// </summary>
public class CustomerCredit
{
    public int OpenCount { get; set; }
    public double Used { get; set; }
    public double? Limit { get; set; }
}

// ── Caixa ───────────────────────────────────────────────────────────

public class CashOverview
{
    /// <summary>
    /// `Session` is nullable, so callers must handle the case with no session object.
    /// </summary>
    public CashSession? Session { get; set; }
}

/// <summary>
/// `CloseTime` and `InitialValue` are nullable while `OpenTime` is not.
/// </summary>
public class CashSession
{
    public string Id { get; set; } = "";
    public DateTime OpenTime { get; set; }
    public DateTime? CloseTime { get; set; }
    public double? InitialValue { get; set; }
}

public class CashSessionPage
{
    public List<CashSession> Items { get; set; } = [];
    public DateTime Now { get; set; }
}
public record CashOpenInput(double Value, string? Observation = null);
/// <summary>
/// `Type` is a free string with no allowed set defined here.
/// </summary>
public record CashMovementInput(string Type, double Value, string? Observation);
/// <summary>
/// `DeclaredTotal` is the amount the operator reports at closing; no comparison with expected
/// totals happens in this type.
/// </summary>
public record CashCloseInput(double DeclaredTotal, string? Observation);

// ── Config DB ────────────────────────────────────────────────────────────────

public record TableSettings(bool? AddServiceRate, bool? RequestCustomerWhileOrdering, bool? BlockWaiter,
    bool? ServiceRateOverridable = null, int? SteakDonenessLevels = null, string? CookingStyles = null,
    double? DefaultFee = null, bool? RequestPartyCountWhileOrdering = null);

// ── Estoque ──────────────────────────────────────────────────────────────────

public class StockPage
{
    /// <summary>
    /// Unlike most other pages, `Now` here is nullable.
    /// </summary>
    public List<StockRow> Items { get; set; } = [];
    public DateTime? Now { get; set; }
}

public class StockRow
{
    public string ProductId { get; set; } = "";
    public string ProductName { get; set; } = "";
    public double Quantity { get; set; }
    public double MinQuantity { get; set; }
}

public class StockMovementPage
{
    public List<StockMovementResult> Items { get; set; } = [];
}

/// <summary>
/// `Type` is an unconstrained string and `Quantity` a double, so fractional quantities are
/// representable.
/// </summary>
public record StockMovementInput(string ProductId, string Type, double Quantity, string? Reason = null);

/// <summary>
/// Repeats the product fields of `StockRow` and adds the movement's id, type, reason and date.
/// </summary>
public class StockMovementResult
{
    public string Id { get; set; } = "";
    public string ProductId { get; set; } = "";
    public string ProductName { get; set; } = "";
    public double Quantity { get; set; }
    public double MinQuantity { get; set; }
    public string Type { get; set; } = "";
    public string? Reason { get; set; }
    public DateTime Date { get; set; }
}

// ── Compras e financeiro ─────────────────────────────────────────────────────

public class PurchasePage
{
    public List<Purchase> Items { get; set; } = [];
    public DateTime Now { get; set; }
}
public class Purchase
{
    public string Id { get; set; } = "";
    public double TotalCost { get; set; }
    public int Status { get; set; }
}
/// <summary>
/// Only `TotalCost` is required beside the nullable supplier and document number; date, observation
/// and user fields are optional.
/// </summary>
public record PurchaseInput(string? SupplierId, string? DocumentNumber, double TotalCost,
    DateTime? Date = null, string? Observation = null, string? UserId = null, string? UserName = null);

public class FinanceEntryPage
{
    public List<FinanceEntry> Items { get; set; } = [];
    public DateTime Now { get; set; }
}
/// <summary>
/// `GrossAmount` is a double while `SettledCents` and `CancelledCents` are ints; this class does no
/// conversion between them.
/// </summary>
public class FinanceEntry
{
    public string Id { get; set; } = "";
    public string Type { get; set; } = "";
    public double GrossAmount { get; set; }
    public int Status { get; set; }
    public int SettledCents { get; set; }
    public int CancelledCents { get; set; }
}
/// <summary>
/// `Date` is a `DateTime` but `DueDate` is a nullable string, so the two dates are serialized
/// differently.
/// </summary>
public record FinanceEntryInput(string Type, double GrossAmount, DateTime Date,
    string? DueDate = null, string? Description = null, string? PaymentMethodId = null,
    string? PayeeGroupId = null, string? TeamMemberId = null,
    string? UserId = null, string? UserName = null);
/// <summary>
/// `Amount` is the only constructor parameter; the optional fields are set with an object
/// initializer, e.g. `new SettlementInput(50) { Parcel_number = 2 }`.
/// </summary>
public record SettlementInput(double Amount)
{
    // Lote do fechamento (1 closure_id pro fechamento) + nº da parcela — JSON para o servidor (opcionais).
    public string? Closure_id { get; set; }
    public int? Parcel_number { get; set; }
}
/// <summary>
/// `Reason` is required for cancelling an entry.
/// </summary>
public record EntryCancelInput(string Reason);

// ── Relatórios ───────────────────────────────────────────────────────────────
public class SalesReport
{
    /// <summary>
    /// Totals arrive as sent; none is derived from another here.
    /// </summary>
    public double TotalSales { get; set; }
    public double TotalDiscount { get; set; }
    public double Couvert { get; set; }
    public double Gorjeta { get; set; }
}

/// <summary>
/// `Total`, `BaseTotal`, `Service`, `ServiceRate` and `Paid` are plain values from the server; this
/// class computes none of them from the others.
/// </summary>
public class TableLive
{
    public string SaleId { get; set; } = "";
    public string? Sequencial { get; set; }
    public string? CustomerName { get; set; }
    public DateTime OpenTime { get; set; }
    public int Status { get; set; }
    public double Total { get; set; }
    public double Paid { get; set; }
    public double Service { get; set; }
    public int? PartyCount { get; set; }
    public double BaseTotal { get; set; }
    public double ServiceRate { get; set; }
    public int ItemsCount { get; set; }
    public string? WaiterName { get; set; }
    public string? Version { get; set; }
}

/// <summary>
/// All four lists start empty, so a response missing any of them still iterates safely.
/// </summary>
public class TableAccount
{
    public List<TableWaiter> Waiters { get; set; } = [];
    public List<SaleWaiter> SaleWaiters { get; set; } = [];
    public List<TableStation> Stations { get; set; } = [];
    public List<TableTicket> Tickets { get; set; } = [];
}

// Tipo auxiliar para desserializar lista diretamente
public class TableWaiter
{
    public string WaiterId { get; set; } = "";
    public string? WaiterName { get; set; }
}
// Tipo auxiliar para desserializar lista diretamente
public class SaleWaiter { public string WaiterId { get; set; } = ""; public string? WaiterName { get; set; } }
// Tipo auxiliar para desserializar lista diretamente
public class TableStation { public string Name { get; set; } = ""; public int Count { get; set; } }
// Tipo auxiliar para desserializar lista diretamente
public class TableTicket { public string Id { get; set; } = ""; public string? Status { get; set; } }
/// <summary>
/// `Table` is a string; waiter and party count are optional.
/// </summary>
public record TableOpenInput(string Table, string? WaiterId = null, string? WaiterName = null, int? PartyCount = null);
public record TableLinkInput(string Sequencial);
public record TableLinkNumberInput(string Number);
/// <summary>
/// `Items` is required; user fields are optional.
/// </summary>
public record TableLaunchInput(List<PendingTableItem> Items, string? UserId = null, string? UserName = null);
public record TableCancelItemInput(string? StockReason = null, string? CancelReason = null);
public record TableMergeInput(string SourceSaleId);
/// <summary>
/// `Items` is optional, unlike `FromId`.
/// </summary>
public record TableMoveItemsInput(string FromId, List<TableMoveItem>? Items = null);
public record TableMergeManyInput(List<string>? SaleIds = null);
public record TableCancelInput(string? Reason = null);
public record TablePatchInput(bool? AddServiceRate, int? PartyCount = null);
/// <summary>
/// `Amount` and `ChangeForAmount` are nullable.
/// </summary>
public record TablePayInput(string PaymentMethodId, double? Amount, double? ChangeForAmount = null,
    string? UserId = null, string? UserName = null);
/// <summary>
/// Reports both a `Finalized` flag and a nullable `Status` string.
/// </summary>
public record TablePayResult(string SaleId, string? Sequencial, double Total, double Paid, bool Finalized, string? Status);
public record TableClaimInput(string SaleId);
/// <summary>
/// As with `SettlementInput`, `Mode` and `Value` sit outside the constructor and are set with an
/// object initializer.
/// </summary>
public record TableItemsServiceInput(List<TableItemServiceUpdate>? Items = null)
{
    public string? Mode { get; set; }
    public double? Value { get; set; }
}
public record TableItemDiscountInput(bool Percent, double Value, string? UserId = null, string? UserName = null);
/// <summary>
/// `NewSequential` is a nullable int, while other table inputs carry the sequence as a string.
/// </summary>
public record TableUnmergeInput(List<string>? ItemIds = null, int? NewSequential = null);

/// <summary>
/// `Source` is nullable beside the resolved waiter id and name.
/// </summary>
public class TableWaiterResolved
{
    public string WaiterId { get; set; } = "";
    public string? WaiterName { get; set; }
    public string? Source { get; set; }
}

// Promoções (venda) ───────────────────────────────────────────────────────────
public class LivePromotions
{
    /// <summary>
    /// `Offers` and `Coupons` are nullable lists with no initializer, so they can be null rather
    /// than empty.
    /// </summary>
    public List<Promotion>? Offers { get; set; }
    public List<Promotion>? Coupons { get; set; }
    public DateTime Now { get; set; }
}
// Promoções (venda) ───────────────────────────────────────────────────────────
public class PromotionPage { public List<Promotion>? Items { get; set; } }
/// <summary>
/// `PriceCents` is a double and `Groups` is nullable.
/// </summary>
public class Promotion
{
    public string Id { get; set; } = "";
    public string Kind { get; set; } = "";
    public string Name { get; set; } = "";
    public string? Code { get; set; }
    public bool Active { get; set; }
    public double PriceCents { get; set; }
    public List<PromotionGroup>? Groups { get; set; }
}
/// <summary>
/// The happy-hour fields are optional; omitted, they stay null.
/// </summary>
public record PromotionInput(string Kind, string Name, string? Code = null, double? PriceCents = null, List<PromotionGroup>? Groups = null, string[]? HappyHourWeekdays = null, int? HappyHourHourFromMin = null, int? HappyHourHourToMin = null);
/// <summary>
/// Has no `Kind` parameter, so an update sends the same fields as `PromotionInput` except the kind.
/// </summary>
public record PromotionUpdate(string Name, string? Code = null, double? PriceCents = null, List<PromotionGroup>? Groups = null, string[]? HappyHourWeekdays = null, int? HappyHourHourFromMin = null, int? HappyHourHourToMin = null);

// 1.24 ────────────────────────────────────────────────────────────────────────
public record ComandeiraConfig(bool Enabled, string? Printer, string?[]? Destinations = null);

// 1.24 ────────────────────────────────────────────────────────────────────────
public record ComandeiraTicketInput(string SaleId, ComandeiraPayload Content);
/// <summary>
/// `Created` and `Count` come back alongside `Ok` and a nullable `Error`.
/// </summary>
public class ComandeiraTicketResult
{
    public bool Ok { get; set; }
    public bool Created { get; set; }
    public int Count { get; set; }
    public string? Sequencial { get; set; }
    public string? Error { get; set; }
}
/// <summary>
/// `Date` is kept as a string, not parsed into a `DateTime`.
/// </summary>
public class ComandeiraTicket
{
    public string? Id { get; set; }
    public string? Date { get; set; }
    public ComandeiraPayload? Content { get; set; }
}

// 1.25 Pizza/combo — catálogos ─────────────────────────────────────────────
public class PizzaCatalog
{
    public List<PizzaSize> Sizes { get; set; } = [];
    public List<PizzaFlavor> Flavors { get; set; } = [];
    public List<PizzaEdge> Edges { get; set; } = [];
    public List<PizzaDough> Doughs { get; set; } = [];
}
// 1.25 Pizza/combo — catálogos ─────────────────────────────────────────────
public record PizzaSize(string Id, string Name, int Slices, int MaxFlavors, int Position, bool Active,
    string ProductId, string? ProductDescription);

/// <summary>
/// `Stations` is a list of plain strings, separate from the dish observations.
/// </summary>
public class ObservationCatalog
{
    public DateTime ObservationSyncTime { get; set; }
    public List<DishObservation> DishObservations { get; set; } = [];
    public List<string> Stations { get; set; } = [];
}
public class ObservationSync
{
    public List<ObservationRow> Observations { get; set; } = [];
}

/// <summary>
/// `EdgeId` and `DoughId` default to empty strings rather than null, so "none chosen" is sent as
/// "".
/// </summary>
public record PizzaInput(string PizzaType, string SizeId, List<string> FlavorIds,
    string EdgeId = "", string DoughId = "", string? Observation = null, double? Qty = null,
    string? OperatorId = null, string? OperatorName = null, string? OpeningId = null);

/// <summary>
/// `Items` is nullable; the pizza and combo id are required.
/// </summary>
public record PizzaComboInput(string SaleId, PizzaInput Pizza, string ComboId, List<ComboItem>? Items);

// RQ-CALC B1/B2 — body das quotes + sabor de pesagem (balança).
public record PizzaQuoteRequest(
    string SizeId, // vazio com ScaleReportedWeightKg
    List<string>? FlavorIds,
    string EdgeId = "",
    string DoughId = "",
    string PizzaType = "tradicional",
    double? Qty = null,
    string? Observation = null,
    double? ScaleReportedWeightKg = null, // peso do pote na balança (g→kg no compositor)
    string? OperatorProductId = null);   // override de preço pós-pesagem (operador)
/// <summary>
/// Selections are required; removed toppings, spot and operator product are optional.
/// </summary>
public record AcaiQuoteRequest(List<ToppingSelectionDto> Selections, double? Qty = null,
    string? Observation = null, List<string>? RemovedToppingIds = null,
    // AC22.2 — PRODUÇÃO/qty via cadeia (IMP-27/32): operadora-produto + spot.
    string? SpotId = null, string? OperatorProductId = null);
/// <summary>
/// Same shape as `AcaiQuoteRequest`.
/// </summary>
public record SorveteQuoteRequest(List<ToppingSelectionDto> Selections, double? Qty = null,
    string? Observation = null, List<string>? RemovedToppingIds = null,
    // AC22.2 — PRODUÇÃO: spot + operadora (arquitetura acai espelhada).
    string? SpotId = null, string? OperatorProductId = null);
/// <summary>
/// `Weight` is a required double; supplements are optional.
/// </summary>
public record BurgerQuoteRequest(string ConfigId, string BurgerId, double Weight,
    List<string>? SupplementIds = null, double? Qty = null, string? Observation = null,
    // AC22.2 — PRODUÇÃO: spot + operadora (arquitetura acai espelhada).
    string? SpotId = null, string? OperatorProductId = null);
/// <summary>
/// `TaxRate` is an int, and the three price fields are returned as given without being related
/// here.
/// </summary>
public record PizzaQuote(string ProductId, string Description, double Qty,
    double RealPrice, double UnitPrice, int TaxRate, double TotalPrice);
/// <summary>
/// `CashbackPercent` and `CashbackValue` arrive together; the combo name and product id are
/// nullable.
/// </summary>
public record PizzaComboQuote(List<PizzaQuote> Lines, double Discount, int CashbackPercent,
    double CashbackValue, string? ComboName, double ComboUnitPrice, double TotalPrice,
    string? ComboProductId);
