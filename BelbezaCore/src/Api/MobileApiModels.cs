/*
 * Declares the JSON request and response shapes that the mobile client exchanges with the server
 * API. They are grouped by area: pairing and operator login, device info, sales and NFC-e, cash
 * sessions, releases and dashboard, customers, tables, stock, purchases, finance entries and
 * reports. Most types are plain settable property bags, and Sale adds one computed total.
 * BelbezaJson is a source-generated serializer context that registers these types and many others
 * defined elsewhere. It fixes one wire format for all of them: web defaults (camelCase names,
 * case-insensitive reading) and null properties left out on write.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

// ── Pareamento ──────────────────────────────────────────────
public sealed class PairRequest
{
    /// <summary>
    /// These strings start as "" rather than null, so they are never dropped by the write-time null
    /// filter and always appear in the request body, even when unset.
    /// </summary>
    public string Code { get; set; } = "";
    public string DeviceId { get; set; } = "";
    public string DeviceName { get; set; } = "";
}

public sealed class PairResult
{
    public string? ApiToken { get; set; }
    public string? CompanyName { get; set; }
    public string? Message { get; set; }
    /// <summary>
    /// Ok is a plain bool, so a response that omits it deserializes as false and reads as a failed
    /// pairing; the nullable strings stay null when absent.
    /// </summary>
    public bool Ok { get; set; }
}

public sealed class OperatorLoginInput
{
    public string Login { get; set; } = "";
    public string Password { get; set; } = "";
}

public sealed class OperatorLoginResult
{
    public string? OperatorName { get; set; }
    public string? Message { get; set; }
    /// <summary>
    /// As with PairResult, a missing ok field deserializes as false.
    /// </summary>
    public bool Ok { get; set; }
}

// ── Genérico de erro da API ─────────────────────────────────
public sealed class ApiErrorBody
{
    /// <summary>
    /// Both fields are nullable, so an error body that carries only one of them still deserializes;
    /// callers have to handle either being null.
    /// </summary>
    public string? Error { get; set; }
    public string? Message { get; set; }
}

// ── /me ─────────────────────────────────────────────────────
public sealed class MeInfo
{
    public string? DeviceName { get; set; }
    /// <summary>
    /// Nested object that is null when the response has no company entry, so callers must
    /// null-check before reading Id or Name.
    /// </summary>
    public MeCompany? Company { get; set; }
    public string? Operator { get; set; }
}

public sealed class MeCompany
{
    public string? Id { get; set; }
    public string? Name { get; set; }
}

public sealed class ProductSyncPage
{
    /// <summary>
    /// A const is static, so the serializer neither writes nor reads it; the per-page Limit
    /// property is the value that actually travels on the wire.
    /// </summary>
    public const int DEFAULT_LIMIT = 500;

    public IReadOnlyList<ProductSync>? Items { get; set; }
    public int Limit { get; set; }
    /// <summary>
    /// Kept as the raw server string rather than parsed into DateTime, so no date format is
    /// enforced when reading this page.
    /// </summary>
    public string? ServerTime { get; set; }
}

public sealed class ScaleCompanySettings
{
    public int PoolingMs { get; set; }
    public ScaleProtocol Protocol { get; set; }
}

public sealed class SaleSettings
{
    public WeightDisplayMode WeightDisplayMode { get; set; }
}

// ── Miniaturas ──────────────────────────────────────────────
public sealed class ThumbsRequest
{
    /// <summary>
    /// A null list is omitted from the request body entirely, which differs from sending an empty
    /// array.
    /// </summary>
    public IReadOnlyList<string>? Ids { get; set; }
}

public sealed class ThumbsResponse
{
    public IReadOnlyList<string>? Products { get; set; }
}

// ══════════════════ Vendas ══════════════════

public sealed class SaleInput
{
    public IReadOnlyList<SaleInputItem>? Items { get; set; }
    /// <summary>
    /// When LocalUuid is null it is left out of the request body, because of the context's
    /// WhenWritingNull option.
    /// </summary>
    public string? LocalUuid { get; set; }
}

public sealed class Sale
{
    public string? CancelledAt { get; set; }
    /// <summary>
    /// Money fields ending in Cents are whole numbers held in long; a missing or zero value reads
    /// as 0.
    /// </summary>
    public long ChangeGivenCents { get; set; }
    public string? CompanyId { get; set; }
    public string? CreatedAt { get; set; }
    public MeAuthor? Creator { get; set; }
    public string? CustomerName { get; set; }
    public string? Id { get; set; }
    public string? InvoiceDocId { get; set; }
    public string? LocalUuid { get; set; }

    public IReadOnlyList<SaleItem>? Items { get; set; }

    public string? NfceStatus { get; set; }
    public string? Number { get; set; }
    public long PaidCents { get; set; }
    public IReadOnlyList<SalePayment>? Payments { get; set; }
    public string? SaleIndex { get; set; }
    public string? SaleOrigin { get; set; }
    public string? SettledAt { get; set; }

    public string? Status { get; set; }
    public long SubtotalCents { get; set; }

    public long TotalCents { get; set; }

    public IReadOnlyList<OriginalPayment>? OriginalPayments { get; set; }

    /// <summary>
    /// Read-only sum of ApprovedAmount over Payments, computed on every read and not stored. A null
    /// Payments list gives 0. For example, two payments with 1500 and 2500 approved give 4000.
    /// Being a public getter, it is written as approvedTotalCents when a Sale is serialized, but it
    /// is ignored on read.
    /// </summary>
    public long ApprovedTotalCents
    {
        get
        {
            long total = 0;
            if (Payments is not null)
                foreach (var p in Payments)
                    total += p.ApprovedAmount;
            return total;
        }
    }
}

public sealed class SalePage
{
    /// <summary>
    /// Offset, Limit and Total are copied as sent by the server; nothing here checks that Items
    /// holds at most Limit entries.
    /// </summary>
    public IReadOnlyList<Sale>? Items { get; set; }
    public int Limit { get; set; }
    public int Offset { get; set; }
    public string? ServerTime { get; set; }
    public int Total { get; set; }
}

public sealed class SaleCancelInput
{
    public string? Reason { get; set; }
}

public sealed class SaleCancelResult
{
    public string? Id { get; set; }
    public string? Message { get; set; }
    /// <summary>
    /// Pre-initialized so that a response without a stockReturn field still yields a usable object
    /// instead of null. An explicit JSON null would still replace it.
    /// </summary>
    public StockReturn StockReturn { get; set; } = new();
}

// ══════════════════ NFC-e ══════════════════

public sealed class NfceEmitInput
{
    public string? PaymentMethod { get; set; }
}

/// <summary>
/// A type with no members, so it serializes as {}, for calls that need a JSON object body but have
/// nothing to send.
/// </summary>
public sealed class EmptyInput;

public sealed class NfceSummary
{
    public long AuthorizedCount { get; set; }
    /// <summary>
    /// FromLocal and ToLocal are non-nullable DateTime, so the server value must be a date string
    /// the serializer can parse. A JSON null makes deserialization throw, and an absent field
    /// becomes DateTime.MinValue.
    /// </summary>
    public DateTime FromLocal { get; set; }
    public long PendingCount { get; set; }
    public long RejectedCount { get; set; }
    public long TotalCents { get; set; }
    public DateTime ToLocal { get; set; }
}

public sealed class Danfe
{
    /// <summary>
    /// Carries the server text as a single string; nothing in this type splits or formats it.
    /// </summary>
    public string? Restricted40Cols { get; set; }
    public string? Type { get; set; }
}

// ══════════════════ Comandas (pedido por mesa) ══════════════════

public sealed class CustomerPickerPage
{
    public IReadOnlyList<CustomerRef>? Items { get; set; }
    public int Total { get; set; }
}

public sealed class CustomerCredit
{
    /// <summary>
    /// These four values are independent fields; AvailableCents is not derived here from LimitCents
    /// and UsedCents, so any relation between them is whatever the server sent.
    /// </summary>
    public bool Allowed { get; set; }
    public long AvailableCents { get; set; }
    public long LimitCents { get; set; }
    public long UsedCents { get; set; }
}

// ══════════════════ Caixa ══════════════════

public sealed class CashOverview
{
    /// <summary>
    /// Null when the response carries no session, so callers must null-check before reading it.
    /// </summary>
    public CashSession? Session { get; set; }
    public string? ServerTime { get; set; }
}

public sealed class CashSession
{
    public long BalanceCents { get; set; }
    public string? CancelledAt { get; set; }
    /// <summary>
    /// ClosedAt and OpenedAt are non-nullable DateTime while CancelledAt is a string. An absent
    /// closedAt reads as DateTime.MinValue, and a JSON null throws during deserialization.
    /// </summary>
    public DateTime ClosedAt { get; set; }
    public long DifferenceCents { get; set; }
    public string? ErpSessionId { get; set; }
    public string? ErpSyncError { get; set; }
    public string? ErpSyncStatus { get; set; }
    public string? Id { get; set; }
    public DateTime OpenedAt { get; set; }
    public string? OpenNote { get; set; }
    public long OpeningBalanceCents { get; set; }
    public IReadOnlyList<CashByMethod>? ByMethod { get; set; }
    /// <summary>
    /// Opener and Closer use the CashAuthorRef type nested in ShapeCash, and either can be null
    /// when the server omits it.
    /// </summary>
    public ShapeCash.CashAuthorRef? Closer { get; set; }
    public string? CloseNote { get; set; }
    /// <summary>
    /// DayTotals and SaleCenter are pre-initialized, so they are non-null even when the payload
    /// lacks them.
    /// </summary>
    public DayTotals DayTotals { get; set; } = new();
    public ShapeCash.CashAuthorRef? Opener { get; set; }
    public IReadOnlyList<CashMovement>? Movements { get; set; }
    /// <summary>
    /// Movements and RecentMovements are deserialized independently; nothing here derives one list
    /// from the other.
    /// </summary>
    public IReadOnlyList<CashMovement>? RecentMovements { get; set; }
    public SaleCenter SaleCenter { get; set; } = new();
}

public sealed class CashSessionPage
{
    public IReadOnlyList<CashSession>? Items { get; set; }
    public int Limit { get; set; }
    public int Offset { get; set; }
    public int Total { get; set; }
}

public sealed class CashOpenInput
{
    /// <summary>
    /// A long defaults to 0 and is never null, so an opening balance of 0 is still written into the
    /// request body.
    /// </summary>
    public long OpeningBalanceCents { get; set; }
    public string? OpenNote { get; set; }
}

public sealed class CashMovementInput
{
    public long AmountCents { get; set; }
    public string? Description { get; set; }
    /// <summary>
    /// Kind is free text here; no value is validated before sending.
    /// </summary>
    public string? Kind { get; set; }
}

public sealed class CashCloseInput
{
    /// <summary>
    /// The counted amount is always sent, even as 0, while a null Note is omitted.
    /// </summary>
    public long CountedCents { get; set; }
    public string? Note { get; set; }
}

// ══════════════════ Releases & Dashboard ══════════════════

public sealed class ReleaseInfo
{
    public string? ClassificationLabel { get; set; }
    public string? DownloadUrl { get; set; }
    public string? Id { get; set; }
    public bool IsCritical { get; set; }
    public bool IsMandatory { get; set; }
    public long Size { get; set; }
    /// <summary>
    /// TagFirstFetchedAtUtc must parse as a date, while UpdatedAt is a nullable number that stays
    /// null when absent.
    /// </summary>
    public DateTime TagFirstFetchedAtUtc { get; set; }
    public long? UpdatedAt { get; set; }
    public string? Url { get; set; }
    public string? Version { get; set; }
    public string? Whatsnew { get; set; }
}

public sealed class DashboardData
{
    public string? Month { get; set; }
    /// <summary>
    /// The goal level fields are byte arrays, so the serializer reads and writes them as base64
    /// strings, not as JSON number arrays.
    /// </summary>
    public byte[]? MonthGoalLevels { get; set; }
    public string? MonthLabel { get; set; }
    public long MonthSalesCount { get; set; }
    public long MonthSalesTotalCents { get; set; }
    public string? ServerTime { get; set; }
    public string? Today { get; set; }
    public byte[]? TodayGoalLevels { get; set; }
    public long TodaySalesCount { get; set; }
    public long TodaySalesTotalCents { get; set; }
    public byte[]? WeekGoalLevels { get; set; }
    public long WeekSalesTotalCents { get; set; }
    /// <summary>
    /// Top7Days and TopHoursToday are plain arrays that stay null when the server omits them.
    /// </summary>
    public DailySale[]? Top7Days { get; set; }
    public HourlySale[]? TopHoursToday { get; set; }
}

// ══════════════════ Clientes & Contas a Receber ══════════════════

public sealed class PartyPage
{
    public IReadOnlyList<Party>? Items { get; set; }
    public int Limit { get; set; }
    public int Offset { get; set; }
    public int Total { get; set; }
}
public sealed class PartyInput
{
    /// <summary>
    /// Every field is a nullable string, so only the fields that were set reach the request body;
    /// unset ones are dropped, not sent as null.
    /// </summary>
    public string? CepBlur { get; set; }
    public string? ClientCode { get; set; }
    public string? CpfCnpj { get; set; }
    public string? Email { get; set; }
    public string? FantasyName { get; set; }
    public string? InscEstadual { get; set; }
    public string? Name { get; set; }
    public string? Type { get; set; }
}

public sealed class CnpjImportResult
{
    public int Imported { get; set; }
}

public sealed class CnpjImportInput
{
    public IReadOnlyList<string>? Items { get; set; }
}

public sealed class CepInfo
{
    /// <summary>
    /// These Portuguese property names map to the lowercase JSON keys bairro, cep, cidade,
    /// logradouro and uf under the web naming policy.
    /// </summary>
    public string? Bairro { get; set; }
    public string? Cep { get; set; }
    public string? Cidade { get; set; }
    public string? Logradouro { get; set; }
    public string? Uf { get; set; }
}

public sealed class CreditLimitInput
{
    /// <summary>
    /// Setting LimitCents to null serializes this input as {}, because null properties are skipped
    /// on write.
    /// </summary>
    public long? LimitCents { get; set; }
}

// ══════════════════ Mesas (pedido por mesa) ══════════════════

public sealed class TableSettings
{
    /// <summary>
    /// Each flag reads as false when the server omits it.
    /// </summary>
    public bool ConfirmDiscount { get; set; }
    public bool ExclusionNeedsReason { get; set; }
    public bool LaunchNeedsPhone { get; set; }
    public bool LaunchNeedsWaiter { get; set; }
    public bool UseWaiterScreen { get; set; }
}

// ══════════════════ Estoque ══════════════════

public sealed class StockPage
{
    public IReadOnlyList<StockRow>? Items { get; set; }
    public int Limit { get; set; }
    public int Offset { get; set; }
    /// <summary>
    /// Typed as string here, like the string ServerTime on the other pages. The value must
    /// deserialize as string.
    /// </summary>
    public string? ServerTime { get; set; }
    public int Total { get; set; }
}

public sealed class StockRow
{
    public bool Active { get; set; }
    public string? Category { get; set; }
    public string? Description { get; set; }
    /// <summary>
    /// Stock quantities use the Cents suffix and are held as whole numbers in long.
    /// </summary>
    public long LastCountCents { get; set; }
    public long MinimumCents { get; set; }
    public string? ProductId { get; set; }
    public long ReturnToStockCents { get; set; }
    public long TotalCents { get; set; }

    public string? ImageThumb { get; set; }
    /// <summary>
    /// ImageThumb and ImageUrl are kept as separate strings; either may be null.
    /// </summary>
    public string? ImageUrl { get; set; }
}

public sealed class StockMovementPage
{
    /// <summary>
    /// The list is named Entries here rather than Items, so the JSON key must be entries.
    /// </summary>
    public IReadOnlyList<StockMovement>? Entries { get; set; }
    public int Limit { get; set; }
    public int Offset { get; set; }
    public string? ServerTime { get; set; }
    public int Total { get; set; }
}

public sealed class StockMovementInput
{
    /// <summary>
    /// Always written, even when 0, while null StockProduct or Type are omitted.
    /// </summary>
    public long QuantityCents { get; set; }
    public string? StockProduct { get; set; }
    public string? Type { get; set; }
}

public sealed class StockMovementResult
{
    /// <summary>
    /// AuthorizationRequired reads as false when absent, and Error stays null, so callers cannot
    /// tell a missing flag from an explicit false.
    /// </summary>
    public bool AuthorizationRequired { get; set; }
    public string? Error { get; set; }
    public long RemainingCents { get; set; }
}

public sealed class StockMinInput
{
    public long MinimumCents { get; set; }
    public string? Product { get; set; }
}

// ══════════════════ Compras ══════════════════

public sealed class PurchasePage
{
    public IReadOnlyList<Purchase>? Items { get; set; }
    public int Limit { get; set; }
    public int Offset { get; set; }
    /// <summary>
    /// Unlike the string ServerTime on sales, products and stock, this one is a DateTime, so the
    /// value must parse as a date or deserialization fails.
    /// </summary>
    public DateTime ServerTime { get; set; }
    public int Total { get; set; }
}

public sealed class Purchase
{
    public PurchaseAuthor? Author { get; set; }
    public string? Category { get; set; }
    public string? CategoryId { get; set; }
    public string? CancelledAt { get; set; }
    public string? CompanyId { get; set; }
    public string? CreatedAt { get; set; }
    public string? Date { get; set; }
    public string? Description { get; set; }
    public string? FinanceAccountId { get; set; }
    public string? Id { get; set; }
    public string? Invoice { get; set; }
    public long ItemsCount { get; set; }
    public string? Notes { get; set; }
    public string? PartyId { get; set; }
    public string? PartyName { get; set; }
    public string? PaymentLabel { get; set; }
    public string? PaymentMethod { get; set; }
    public string? RegisteredById { get; set; }
    public string? RepName { get; set; }
    public string? RepresentativeId { get; set; }
    public string? Status { get; set; }
    /// <summary>
    /// Nullable here, unlike the non-nullable totals on Sale, so an absent total stays null instead
    /// of becoming 0.
    /// </summary>
    public long? TotalCents { get; set; }
}

public sealed class PurchaseInput
{
    public string? Date { get; set; }
    public string? Description { get; set; }
    public string? FinanceAccountId { get; set; }
    public IReadOnlyList<PurchaseItemInput>? Items { get; set; }
    public string? Notes { get; set; }
    public string? PaymentMethod { get; set; }
    public string? RepresentativeId { get; set; }
    /// <summary>
    /// A null TotalCents is left out of the request body rather than sent as 0.
    /// </summary>
    public long? TotalCents { get; set; }
}

// ══════════════════ Lançamentos (Contas a Pagar / Receber) ══════════════════

public sealed class FinanceEntryPage
{
    public IReadOnlyList<FinanceEntry>? Items { get; set; }
    public int Limit { get; set; }
    public int Offset { get; set; }
    /// <summary>
    /// DateTime, so the value must parse as a date, as on PurchasePage.
    /// </summary>
    public DateTime ServerTime { get; set; }
    public int Total { get; set; }
}

public sealed class FinanceEntry
{
    public string? CancelledAt { get; set; }
    public string? CategoryId { get; set; }
    public string? CatName { get; set; }
    public string? CompanyId { get; set; }
    public string? CreatedAt { get; set; }
    public string? Description { get; set; }
    public FinanceEntryAuthor? Author { get; set; }
    public string? DueDate { get; set; }
    public string? Id { get; set; }
    public string? LegacyId { get; set; }
    public string? Notes { get; set; }
    public string? Ori { get; set; }
    public string? PaidAt { get; set; }
    public string? PaidById { get; set; }
    public string? PartyId { get; set; }
    public string? PartyName { get; set; }
    public string? PaymentMethod { get; set; }
    public string? Status { get; set; }
    /// <summary>
    /// Non-nullable on the response, but nullable on FinanceEntryInput so an unset total can be
    /// omitted from requests.
    /// </summary>
    public long TotalCents { get; set; }
    public string? Type { get; set; }
}

public sealed class FinanceEntryInput
{
    public string? CategoryId { get; set; }
    public string? Description { get; set; }
    public string? DueDate { get; set; }
    public string? Notes { get; set; }
    public string? PartyId { get; set; }
    public string? PaymentMethod { get; set; }
    public long? TotalCents { get; set; }
    public string? Type { get; set; }
}

public sealed class SettlementInput
{
    /// <summary>
    /// With a null account id the body serializes as {}.
    /// </summary>
    public string? FinanceAccountId { get; set; }
}

public sealed class EntryCancelInput
{
    public string? Reason { get; set; }
}

// ══════════════════ Relatórios ══════════════════

public sealed class SalesReport
{
    /// <summary>
    /// Goal and both lists stay null when the report omits them.
    /// </summary>
    public GoalInfo? Goal { get; set; }
    public ReportMinDay[]? MinDaysList { get; set; }
    public ReportSaleDay[]? SalesList { get; set; }
}

// Source-generated context: the serializer code for every listed type is produced at compile time,
// using web defaults and skipping null properties on write. Types reached only through properties,
// such as list elements, get metadata too. The bare List entries cover responses whose top level
// is a JSON array. A type that is neither listed nor reachable from a listed type cannot be
// handled by this context.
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
[JsonSerializable(typeof(System.Collections.Generic.List<ProductCategorySync>))]
[JsonSerializable(typeof(System.Collections.Generic.List<PaymentMethodConfig>))]
[JsonSerializable(typeof(TableLive))]
[JsonSerializable(typeof(TableAccount))]
[JsonSerializable(typeof(System.Collections.Generic.List<TableWaiter>))]
[JsonSerializable(typeof(System.Collections.Generic.List<SaleWaiter>))]
[JsonSerializable(typeof(System.Collections.Generic.List<TableStation>))]
[JsonSerializable(typeof(System.Collections.Generic.List<TableTicket>))]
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
// Pizza / combos (catálogo, orçamento, montagem, observações)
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
