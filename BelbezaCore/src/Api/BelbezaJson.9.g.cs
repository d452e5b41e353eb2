#nullable enable
#pragma warning disable CS0162, CS0219, CS8601, CS8602, CS8604, SYSLIB1223
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Belbeza.Core.Api
{
    [global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(global::System.Text.Json.JsonSerializerDefaults.Web, DefaultIgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.PairRequest))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.PairResult))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.OperatorLoginInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.OperatorLoginResult))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.ApiErrorBody))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.MeInfo))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.MeCompany))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.ProductSyncPage))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.ScaleCompanySettings))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.SaleSettings))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.ThumbsRequest))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.ThumbsResponse))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.SaleInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.Sale))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.SalePage))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.SaleCancelInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.SaleCancelResult))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.NfceEmitInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.EmptyInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.NfceSummary))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.Danfe))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.CustomerPickerPage))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.CustomerCredit))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.CashOverview))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.CashSession))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.CashSessionPage))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.CashOpenInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.CashMovementInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.CashCloseInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.ReleaseInfo))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.DashboardData))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.PartyPage))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.Party))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.PartyInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.CnpjImportResult))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.CnpjImportInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.CepInfo))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.CreditLimitInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.OkResult))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableSettings))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.StockPage))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.StockRow))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.StockMovementPage))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.StockMovementInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.StockMovementResult))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.StockMinInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.PurchasePage))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.Purchase))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.PurchaseInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.FinanceEntryPage))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.FinanceEntry))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.FinanceEntryInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.SettlementInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.EntryCancelInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.SalesReport))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Collections.Generic.List<global::Belbeza.Core.Api.ProductCategorySync>))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Collections.Generic.List<global::Belbeza.Core.Api.PaymentMethodConfig>))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableLive))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableAccount))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Collections.Generic.List<global::Belbeza.Core.Api.TableWaiter>))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Collections.Generic.List<global::Belbeza.Core.Api.SaleWaiter>))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Collections.Generic.List<global::Belbeza.Core.Api.TableStation>))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Collections.Generic.List<global::Belbeza.Core.Api.TableTicket>))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableOpenInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableLinkInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableLinkNumberInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableLaunchInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableCancelItemInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableMergeInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableMoveItemsInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableMergeManyInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableCancelInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TablePatchInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TablePayInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TablePayResult))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableClaimInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableItemsServiceInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableItemDiscountInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableUnmergeInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.TableWaiterResolved))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.LivePromotions))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.PromotionPage))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.Promotion))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.PromotionInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.PromotionUpdate))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.ComandeiraConfig))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.ComandeiraTicketInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.ComandeiraTicketResult))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.ComandeiraTicket))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.PizzaCatalog))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.ObservationCatalog))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.ObservationSync))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.PizzaInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.PizzaComboInput))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.PizzaQuoteRequest))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.AcaiQuoteRequest))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.SorveteQuoteRequest))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.BurgerQuoteRequest))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.PizzaQuote))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Api.PizzaComboQuote))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Text.Json.JsonElement))]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "10.0.14.42308")]
    public sealed partial class BelbezaJson : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] SaleSettingsPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.SaleSettings),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.SaleSettings)obj).AllowZeroTotal,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "AllowZeroTotal",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.SaleSettings).GetProperty("AllowZeroTotal", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

            return properties;
        }

        private void SaleSettingsSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Belbeza.Core.Api.SaleSettings? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteBoolean(PropName_allowZeroTotal, value.AllowZeroTotal);
            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] SaleSettingsCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "AllowZeroTotal",
                ParameterType = typeof(bool),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.SalesReport> SalesReport
        {
            get => _SalesReport ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.SalesReport>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.SalesReport));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.SalesReport> Create_SalesReport(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Api.SalesReport>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.SalesReport> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Belbeza.Core.Api.SalesReport>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Belbeza.Core.Api.SalesReport((string)args[0], (string)args[1], (global::Belbeza.Core.Api.ReportSummary)args[2], (global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.ReportDay>)args[3], (global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.ReportProduct>)args[4], (global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.ReportSeller>)args[5], (global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.ReportMethod>)args[6]),
                    PropertyMetadataInitializer = _ => SalesReportPropInit(options),
                    ConstructorParameterMetadataInitializer = SalesReportCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.SalesReport).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(string), typeof(string), typeof(global::Belbeza.Core.Api.ReportSummary), typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.ReportDay>), typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.ReportProduct>), typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.ReportSeller>), typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.ReportMethod>) }, null),
                    SerializeHandler = SalesReportSerializeHandler,
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Belbeza.Core.Api.SalesReport>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] SalesReportPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[7];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.SalesReport),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.SalesReport)obj).From,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "From",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.SalesReport).GetProperty("From", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.SalesReport),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.SalesReport)obj).To,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "To",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.SalesReport).GetProperty("To", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Belbeza.Core.Api.ReportSummary>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.SalesReport),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.SalesReport)obj).Summary,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Summary",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.SalesReport).GetProperty("Summary", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::Belbeza.Core.Api.ReportSummary), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;

            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.ReportDay>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.SalesReport),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.SalesReport)obj).ByDay,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ByDay",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.SalesReport).GetProperty("ByDay", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.ReportDay>), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info3);

            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.ReportProduct>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.SalesReport),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.SalesReport)obj).TopProducts,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "TopProducts",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.SalesReport).GetProperty("TopProducts", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.ReportProduct>), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info4);

            var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.ReportSeller>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.SalesReport),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.SalesReport)obj).BySeller,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "BySeller",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.SalesReport).GetProperty("BySeller", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.ReportSeller>), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info5);

            var info6 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.ReportMethod>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.SalesReport),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.SalesReport)obj).ByMethod,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ByMethod",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.SalesReport).GetProperty("ByMethod", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.ReportMethod>), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info6);

            return properties;
        }

        private void SalesReportSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Belbeza.Core.Api.SalesReport? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            var valueFrom = value.From;
            if (valueFrom != null)
            {
                writer.WriteString(PropName_from, valueFrom);
            }

            var valueTo = value.To;
            if (valueTo != null)
            {
                writer.WriteString(PropName_to, valueTo);
            }

            var valueSummary = value.Summary;
            if (valueSummary != null)
            {
                writer.WritePropertyName(PropName_summary);
                ReportSummarySerializeHandler(writer, valueSummary);
            }

            var valueByDay = value.ByDay;
            if (valueByDay != null)
            {
                writer.WritePropertyName(PropName_byDay);
                IReadOnlyListReportDaySerializeHandler(writer, valueByDay);
            }

            var valueTopProducts = value.TopProducts;
            if (valueTopProducts != null)
            {
                writer.WritePropertyName(PropName_topProducts);
                IReadOnlyListReportProductSerializeHandler(writer, valueTopProducts);
            }

            var valueBySeller = value.BySeller;
            if (valueBySeller != null)
            {
                writer.WritePropertyName(PropName_bySeller);
                IReadOnlyListReportSellerSerializeHandler(writer, valueBySeller);
            }

            var valueByMethod = value.ByMethod;
            if (valueByMethod != null)
            {
                writer.WritePropertyName(PropName_byMethod);
                IReadOnlyListReportMethodSerializeHandler(writer, valueByMethod);
            }

            writer.WriteEndObject();
        }
    }
}
#pragma warning restore CS0162, CS0219, CS8601, CS8602, CS8604, SYSLIB1223
