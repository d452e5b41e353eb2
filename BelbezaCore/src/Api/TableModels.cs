/*
 * Declares the bodies for live table state, account totals, and the table operation requests and
 * results. Several requests carry optional ExpectedVersion, ClientHandle or IdempotencyKey
 * members, which BelbezaJson drops from the JSON when null. Two keys use hyphens, "sc-ids" and
 * "sale-ids". They are written verbatim because JsonPropertyName bypasses the camelCase policy.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Cubas is non-nullable while CubasIds is nullable. SuggestedLaunch is an int that reads as 0 if
/// the key is absent.
/// </summary>
public sealed record TableLive(
    [property: JsonPropertyName("cubas")] IReadOnlyList<string> Cubas,
    [property: JsonPropertyName("cubasIds")] IReadOnlyList<string>? CubasIds,
    [property: JsonPropertyName("customer")] string? Customer,
    [property: JsonPropertyName("items")] IReadOnlyList<TableItem> Items,
    [property: JsonPropertyName("linkedNumbers")] IReadOnlyList<TableLinkedNumber> LinkedNumbers,
    [property: JsonPropertyName("account")] TableAccount Account,
    [property: JsonPropertyName("waiter")] string? Waiter,
    [property: JsonPropertyName("waiterId")] string? WaiterId,
    [property: JsonPropertyName("isWaiterLocked")] bool? IsWaiterLocked,
    [property: JsonPropertyName("waiterSource")] string? WaiterSource,
    [property: JsonPropertyName("waiterUpdatedAt")] string? WaiterUpdatedAt,
    [property: JsonPropertyName("openingHandle")] string? OpeningHandle,
    [property: JsonPropertyName("openedAt")] string? OpenedAt,
    [property: JsonPropertyName("suggestedLaunch")] int SuggestedLaunch);

/// <summary>
/// TotalCents is bound to "total", not "totalCents", unlike the other amount members. All amounts
/// are longs, so a fractional value in the response fails to read.
/// </summary>
public sealed record TableAccount(
    [property: JsonPropertyName("productsCents")] long ProductsCents,
    [property: JsonPropertyName("productDiscountCents")] long ProductDiscountCents,
    [property: JsonPropertyName("totalDiscountCents")] long TotalDiscountCents,
    [property: JsonPropertyName("serviceChargeCents")] long ServiceChargeCents,
    [property: JsonPropertyName("serviceChargePercent")] long ServiceChargePercent,
    [property: JsonPropertyName("returnedCents")] long ReturnedCents,
    [property: JsonPropertyName("netCents")] long NetCents,
    [property: JsonPropertyName("total")] long TotalCents,
    [property: JsonPropertyName("settlableCents")] long SettlableCents,
    [property: JsonPropertyName("perSale")] IReadOnlyList<TablePerSale> PerSale);

public sealed record TableOpenInput(
    [property: JsonPropertyName("number")] int Number,
    [property: JsonPropertyName("description")] string? Description,
    [property: JsonPropertyName("customerId")] string? CustomerId,
    [property: JsonPropertyName("waiterId")] string? WaiterId);

public sealed record TableLinkInput(
    [property: JsonPropertyName("fichas")] string Fichas);

public sealed record TableLinkNumberInput(
    [property: JsonPropertyName("number")] int Number);

/// <summary>
/// ExpectedVersion and ClientHandle are omitted when null, so a launch without them sends only the
/// items plus whichever ids are set.
/// </summary>
public sealed record TableLaunchInput(
    [property: JsonPropertyName("items")] IReadOnlyList<TableItemInput> Items,
    [property: JsonPropertyName("customerId")] string? CustomerId,
    [property: JsonPropertyName("waiterId")] string? WaiterId,
    [property: JsonPropertyName("expectedVersion")] long? ExpectedVersion,
    [property: JsonPropertyName("clientHandle")] string? ClientHandle);

public sealed record TableCancelItemInput(
    [property: JsonPropertyName("motivo")] string? Motivo);

public sealed record TableMergeInput(
    [property: JsonPropertyName("intoNumber")] int? IntoNumber);

/// <summary>
/// ScAll and the hyphenated "sc-ids" list are both optional, while ToNumber is always written.
/// </summary>
public sealed record TableMoveItemsInput(
    [property: JsonPropertyName("scAll")] string? ScAll,
    [property: JsonPropertyName("sc-ids")] IReadOnlyList<string>? ScIds,
    [property: JsonPropertyName("toNumber")] int ToNumber);

public sealed record TableMergeManyInput(
    [property: JsonPropertyName("intoNumber")] int IntoNumber,
    [property: JsonPropertyName("fromNumbers")] IReadOnlyList<int> FromNumbers);

/// <summary>
/// ConsentToLostFiscalTaxes is always written, false included, while IdempotencyKey is dropped when
/// null.
/// </summary>
public sealed record TableCancelInput(
    [property: JsonPropertyName("motivo")] string Motivo,
    [property: JsonPropertyName("consentToLostFiscalTaxes")] bool ConsentToLostFiscalTaxes,
    [property: JsonPropertyName("idempotencyKey")] string? IdempotencyKey);

/// <summary>
/// Every member is nullable, so only set fields reach the JSON. A TablePatchInput with only
/// ServiceChargePercent set to 10 serializes as {"serviceChargePercent":10}. SaleIds travels as
/// "sale-ids".
/// </summary>
public sealed record TablePatchInput(
    [property: JsonPropertyName("serviceChargePercent")] long? ServiceChargePercent,
    [property: JsonPropertyName("totalDiscountCents")] long? TotalDiscountCents,
    [property: JsonPropertyName("description")] string? Description,
    [property: JsonPropertyName("customerId")] string? CustomerId,
    [property: JsonPropertyName("sale-ids")] IReadOnlyList<string>? SaleIds,
    [property: JsonPropertyName("waiterId")] string? WaiterId,
    [property: JsonPropertyName("expectedVersion")] long? ExpectedVersion);

/// <summary>
/// Payments is non-nullable and is written even when empty, as []. FiscalMode, CustomerCpf and
/// IdempotencyKey are omitted when null.
/// </summary>
public sealed record TablePayInput(
    [property: JsonPropertyName("fiscalMode")] string? FiscalMode,
    [property: JsonPropertyName("customerCpf")] string? CustomerCpf,
    [property: JsonPropertyName("payments")] IReadOnlyList<TablePaymentInput> Payments,
    [property: JsonPropertyName("idempotencyKey")] string? IdempotencyKey);

/// <summary>
/// TableNumber, PaidCents and BatchLot read as 0 if absent, and the PendingNfces and ToFiscalize
/// lists read as null, not empty. IntentSaved and AfterPaySyncOk are nullable bools, so null stays
/// distinct from false.
/// </summary>
public sealed record TablePayResult(
    [property: JsonPropertyName("ok")] bool Ok,
    [property: JsonPropertyName("closing")] string? Closing,
    [property: JsonPropertyName("intentSaved")] bool? IntentSaved,
    [property: JsonPropertyName("afterPaySyncOk")] bool? AfterPaySyncOk,
    [property: JsonPropertyName("tableNumber")] int TableNumber,
    [property: JsonPropertyName("paidCents")] long PaidCents,
    [property: JsonPropertyName("closingFinalized")] bool ClosingFinalized,
    [property: JsonPropertyName("pendingNfces")] IReadOnlyList<TablePayPendingNfce> PendingNfces,
    [property: JsonPropertyName("toFiscalize")] IReadOnlyList<string> ToFiscalize,
    [property: JsonPropertyName("batchId")] string BatchId,
    [property: JsonPropertyName("batchLot")] int BatchLot,
    [property: JsonPropertyName("nfceEmitted")] bool NfceEmitted,
    [property: JsonPropertyName("nfceAuthorized")] bool NfceAuthorized,
    [property: JsonPropertyName("intentError")] string? IntentError,
    [property: JsonPropertyName("batchSha256")] string? BatchSha256,
    [property: JsonPropertyName("fiscalNote")] string? FiscalNote);

public sealed record TableClaimInput(
    [property: JsonPropertyName("toNumber")] int ToNumber);

/// <summary>
/// Shares the "scAll" and "sc-ids" keys with TableMoveItemsInput. Service is an int and is always
/// written.
/// </summary>
public sealed record TableItemsServiceInput(
    [property: JsonPropertyName("scAll")] string? ScAll,
    [property: JsonPropertyName("sc-ids")] IReadOnlyList<string>? ScIds,
    [property: JsonPropertyName("service")] int Service);

public sealed record TableItemDiscountInput(
    [property: JsonPropertyName("discountCents")] long? DiscountCents);

public sealed record TableUnmergeInput(
    [property: JsonPropertyName("number")] int Number);

/// <summary>
/// Both members are nullable, so a response with neither key reads as a record holding two nulls.
/// </summary>
public sealed record TableWaiterResolved(
    [property: JsonPropertyName("waiterId")] string? WaiterId,
    [property: JsonPropertyName("waiterName")] string? WaiterName);
