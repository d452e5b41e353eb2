/*
 * Holds the JSON wire records for device pairing, operator PIN login, table linking, burger quotes
 * and error replies. It also holds BelbezaJson, a System.Text.Json source-generated context that
 * lists the API's request and response types. Every listed type shares one set of serializer
 * options: Web defaults, and null members omitted when writing. ApiErrorBody relies on that
 * omission, so an error reply carries only the detail fields a caller fills in.
 */
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Belbeza.Core.Api;

/// <summary>DTOs do wire.</summary>
public sealed record PairRequest(string Code, string DeviceName, string DeviceKind);
/// <summary>
/// A positional record, so its JSON property names come from the constructor parameters. The Web
/// defaults in BelbezaJson turn them into camelCase, so CompanyId is read and written as companyId.
/// </summary>
public sealed record PairResult(string Token, string CompanyId, string CompanyName, string ServerVersion);

/// <summary>
/// The first four parameters have no defaults, so every construction must pass them, though null is
/// allowed. The remaining fields default to null, and WhenWritingNull drops null members from the
/// output. So new ApiErrorBody("x", null, null, null) serializes as just {"error":"x"}, while a
/// discount-cap error that fills MaxPct and AvailableCents adds only maxPct and availableCents.
/// </summary>
public sealed record ApiErrorBody(
    string? Error,
    long? ServerTime,
    // Régua do desconto (estouro de teto → maxPct + availableCents).
    int? MaxPct,
    long? AvailableCents,
    // Detalhe opcional (omitido no JSON quando não se aplica): erros de
    // validação que apontam o item da comanda - linha, campo e motivo.
    int? Line = null,
    string? Field = null,
    string? Reason = null,
    long? UnitPriceCents = null,
    long? TotalCents = null,
    int? IntoNumber = null,
    string? IntoAccountId = null,
    int? TableNumber = null,
    int? Number = null,
    string? Scope = null,
    string? SessionId = null);

// ===========================================================================
// Operador por PIN.
// ===========================================================================

/// <summary>POST /api/operator/login.</summary>
public sealed record OperatorLoginInput(string TableNumber, string Pin, string? OperatorName, string? PinVisibility);

/// <summary>200 de /operator/login.</summary>
public sealed record OperatorLoginResult(string Operator, int PinRequired, int PinChangeRequired);

/// <summary>POST /api/table/link-number: liga a mesa TableNumber na mesa-destino IntoNumber.</summary>
public sealed record TableLinkNumberInput(int TableNumber, int IntoNumber);

/// <summary>
/// Burger quotes reuse the PizzaInput shape rather than a type of their own. The request body nests
/// it under a single property, {"burger": {...}}, which is camelCased from the Burger parameter.
/// </summary>
public sealed record BurgerQuoteRequest(PizzaInput Burger);

// Web defaults give camelCase names, case-insensitive property matching when reading, and numbers
// accepted as quoted strings. The ignore condition applies to every type in this context, not only
// ApiErrorBody. Each JsonSerializable attribute makes the generator emit metadata for that type
// and the types it reaches. Top-level collections such as List<TableWaiter> are registered
// separately so a bare list can be the whole body. The JsonElement entry lets raw JSON pass
// through without a typed model. The class must stay partial because the source generator supplies
// its body. A new DTO passed to or from this context needs its own attribute here, or the context
// will have no metadata for it.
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
