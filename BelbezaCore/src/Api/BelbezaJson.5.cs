using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

// ──────────────────────────────────────────────────────────────────────
// Source-generated JSON. JsonSerializer.Serialize<T>/Deserialize<T> is
// reflection-dispatched at runtime, so under NativeAOT it's
// trim-unsafe. This context generates the serializers at compile time,
// keeping every HTTP write and read out of the dynamic-reflection path.
// `DefaultIgnoreCondition = WhenWritingNull` keeps responses tight.
// ──────────────────────────────────────────────────────────────────────

[JsonSourceGenerationOptions(
    JsonSerializerDefaults.Web,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
[JsonSerializable(typeof(PairRequest))]
[JsonSerializable(typeof(PairResult))]
[JsonSerializable(typeof(OperatorLoginInput))]                  // [v0.7.67]
[JsonSerializable(typeof(OperatorLoginResult))]                 // [v0.7.67]
[JsonSerializable(typeof(ApiErrorBody))]
[JsonSerializable(typeof(MeInfo))]
[JsonSerializable(typeof(MeCompany))]                // [v0.7.69]
[JsonSerializable(typeof(ProductSyncPage))]
[JsonSerializable(typeof(ScaleCompanySettings))]
[JsonSerializable(typeof(SaleSettings))]             // [v0.7.72]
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
[JsonSerializable(typeof(CustomerPickerPage))]       // [v0.7.71] /customers/picker (PDV PIX)
[JsonSerializable(typeof(CustomerCredit))]
[JsonSerializable(typeof(CashOverview))]
[JsonSerializable(typeof(CashSession))]
[JsonSerializable(typeof(CashSessionPage))]
[JsonSerializable(typeof(CashOpenInput))]
[JsonSerializable(typeof(CashMovementInput))]
[JsonSerializable(typeof(CashCloseInput))]
[JsonSerializable(typeof(ReleaseInfo))]              // [v0.7.26] /release/latest
[JsonSerializable(typeof(DashboardData))]            // [v0.7.45] /dashboard/data
[JsonSerializable(typeof(PartyPage))]                // [v0.7.46] /parties CRUD
[JsonSerializable(typeof(Party))]
[JsonSerializable(typeof(PartyInput))]
[JsonSerializable(typeof(CnpjImportResult))]
[JsonSerializable(typeof(CnpjImportInput))]
[JsonSerializable(typeof(CepInfo))]                  // [v0.7.49] /cep/{cep}
[JsonSerializable(typeof(CreditLimitInput))]         // [v0.7.50] /parties/{id}/credit
[JsonSerializable(typeof(OkResult))]
[JsonSerializable(typeof(TableSettings))]            // [v0.7.49] /tables/settings
[JsonSerializable(typeof(StockPage))]                // [v0.7.50] /stock
[JsonSerializable(typeof(StockRow))]
[JsonSerializable(typeof(StockMovementPage))]        // [v0.7.50] /stock/movements
[JsonSerializable(typeof(StockMovementInput))]
[JsonSerializable(typeof(StockMovementResult))]
[JsonSerializable(typeof(StockMinInput))]
[JsonSerializable(typeof(PurchasePage))]             // [v0.7.50] /purchases (consulta)
[JsonSerializable(typeof(Purchase))]
[JsonSerializable(typeof(PurchaseInput))]            // [v0.7.62] registrar compra
[JsonSerializable(typeof(FinanceEntryPage))]         // [v0.7.52] /finance/entries
[JsonSerializable(typeof(FinanceEntry))]
[JsonSerializable(typeof(FinanceEntryInput))]
[JsonSerializable(typeof(SettlementInput))]
[JsonSerializable(typeof(EntryCancelInput))]
[JsonSerializable(typeof(SalesReport))]              // [v0.7.52] /reports/sales
[JsonSerializable(typeof(List<ProductCategorySync>))]
[JsonSerializable(typeof(List<PaymentMethodConfig>))]
[JsonSerializable(typeof(TableLive))]                // [v0.7.54] /tables
[JsonSerializable(typeof(TableAccount))]
[JsonSerializable(typeof(List<TableWaiter>))]
[JsonSerializable(typeof(List<SaleWaiter>))]         // [v0.7.75] todos os garçons (pagamento)
[JsonSerializable(typeof(List<TableStation>))]
[JsonSerializable(typeof(List<TableTicket>))]
[JsonSerializable(typeof(TableOpenInput))]
[JsonSerializable(typeof(TableLinkInput))]
[JsonSerializable(typeof(TableLinkNumberInput))]
[JsonSerializable(typeof(TableLaunchInput))]
[JsonSerializable(typeof(TableCancelItemInput))]
[JsonSerializable(typeof(TableMergeInput))]
[JsonSerializable(typeof(TableMoveItemsInput))]      // [v0.7.79]
[JsonSerializable(typeof(TableMergeManyInput))]      // [v0.7.79]
[JsonSerializable(typeof(TableCancelInput))]
[JsonSerializable(typeof(TablePatchInput))]
[JsonSerializable(typeof(TablePayInput))]
[JsonSerializable(typeof(TablePayResult))]
[JsonSerializable(typeof(TableClaimInput))]
[JsonSerializable(typeof(TableItemsServiceInput))]
[JsonSerializable(typeof(TableItemDiscountInput))]
[JsonSerializable(typeof(TableUnmergeInput))]
[JsonSerializable(typeof(TableWaiterResolved))]
[JsonSerializable(typeof(LivePromotions))]      // [v0.7.38] /promotions/live
[JsonSerializable(typeof(PromotionPage))]       // [v0.7.41] CRUD /promotions
[JsonSerializable(typeof(Promotion))]
[JsonSerializable(typeof(PromotionInput))]
[JsonSerializable(typeof(PromotionUpdate))]
[JsonSerializable(typeof(ComandeiraConfig))]        // [v0.7.155] impressora do cozinheiro (Comandeira)
[JsonSerializable(typeof(ComandeiraTicketInput))]   // [v0.7.156] imprimir/reimprimir comanda de cozinha
[JsonSerializable(typeof(ComandeiraTicketResult))]  // [v0.7.156]
[JsonSerializable(typeof(ComandeiraTicket))]        // [v0.7.159] DTO serializado da fila ao vivo (/kitchen/queue)
[JsonSerializable(typeof(PizzaCatalog))]            // [v0.7.158] cardápio de montagem
[JsonSerializable(typeof(ObservationCatalog))]      // [v0.7.163] observações frequentes por categoria
[JsonSerializable(typeof(ObservationSync))]         // [v0.7.163]
[JsonSerializable(typeof(PizzaInput))]
[JsonSerializable(typeof(PizzaComboInput))]         // [v0.8.1] pré-montado
[JsonSerializable(typeof(PizzaQuoteRequest))]
[JsonSerializable(typeof(AcaiQuoteRequest))]        // [v0.7.164] açaí
[JsonSerializable(typeof(SorveteQuoteRequest))]      // [v0.7.164] sorvete
[JsonSerializable(typeof(BurgerQuoteRequest))]         // [v0.8.3] hambúrguer
[JsonSerializable(typeof(PizzaQuote))]
[JsonSerializable(typeof(PizzaComboQuote))]         // [v0.8.1] cotação do combo
[JsonSerializable(typeof(JsonElement))]              // /db/* payload crú (estrangeiro)
public sealed partial class BelbezaJson : JsonSerializerContext;
