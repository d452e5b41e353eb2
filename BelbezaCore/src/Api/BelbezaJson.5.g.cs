#nullable enable

namespace Belbeza.Core.Api
{
    using global::System;
    using global::System.Buffers;
    using global::System.Buffers.Text;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Diagnostics;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Globalization;
    using global::System.IO;
    using global::System.Runtime.CompilerServices;
    using global::System.Text.Encodings.Web;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;

    public sealed partial class BelbezaJson : JsonSerializerContext, IJsonTypeInfoResolver
    {
        private static JsonParameterInfoValues[] DashboardDayCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                Name = "Day",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new JsonParameterInfoValues
            {
                Name = "SalesCents",
                ParameterType = typeof(long),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new JsonParameterInfoValues
            {
                Name = "Orders",
                ParameterType = typeof(int),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
        };

        /// <inheritdoc cref="global::Belbeza.Core.Api.DashboardPeriod"/>
        public JsonTypeInfo<global::Belbeza.Core.Api.DashboardPeriod> DashboardPeriod
        {
            get => _DashboardPeriod ??= (JsonTypeInfo<global::Belbeza.Core.Api.DashboardPeriod>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.DashboardPeriod));
        }

        private JsonTypeInfo<global::Belbeza.Core.Api.DashboardPeriod> Create_DashboardPeriod(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Api.DashboardPeriod>(options, out JsonTypeInfo<global::Belbeza.Core.Api.DashboardPeriod> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Belbeza.Core.Api.DashboardPeriod> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Belbeza.Core.Api.DashboardPeriod((long)args[0], (int)args[1], (long?)args[2]),
                    PropertyMetadataInitializer = _ => DashboardPeriodPropInit(options),
                    ConstructorParameterMetadataInitializer = DashboardPeriodCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.DashboardPeriod).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new[] { typeof(long), typeof(int), typeof(long?) }, null),
                    SerializeHandler = DashboardPeriodSerializeHandler,
                };
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Belbeza.Core.Api.DashboardPeriod>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static JsonPropertyInfo[] DashboardPeriodPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[3];
            var info0 = new JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.DashboardPeriod),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.DashboardPeriod)obj).SalesCents,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "SalesCents",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.DashboardPeriod).GetProperty("SalesCents", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            var info1 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.DashboardPeriod),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.DashboardPeriod)obj).Orders,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Orders",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.DashboardPeriod).GetProperty("Orders", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
            var info2 = new JsonPropertyInfoValues<long?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.DashboardPeriod),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.DashboardPeriod)obj).AverageTicketCents,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "AverageTicketCents",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.DashboardPeriod).GetProperty("AverageTicketCents", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long?), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);
            return properties;
        }

        private void DashboardPeriodSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Belbeza.Core.Api.DashboardPeriod? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartObject();
            writer.WriteNumber(PropName_salesCents, value.SalesCents);
            writer.WriteNumber(PropName_orders, value.Orders);
            if (value.AverageTicketCents is {  } __value_averageTicketCents)
            {
                writer.WritePropertyName(PropName_averageTicketCents);
                JsonSerializer.Serialize(writer, __value_averageTicketCents, NullableInt64);
            }
            writer.WriteEndObject();
        }

        private static JsonParameterInfoValues[] DashboardPeriodCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                Name = "SalesCents",
                ParameterType = typeof(long),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new JsonParameterInfoValues
            {
                Name = "Orders",
                ParameterType = typeof(int),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new JsonParameterInfoValues
            {
                Name = "AverageTicketCents",
                ParameterType = typeof(long?),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
        };

        /// <inheritdoc cref="global::Belbeza.Core.Api.DashboardPlan"/>
        public JsonTypeInfo<global::Belbeza.Core.Api.DashboardPlan> DashboardPlan
        {
            get => _DashboardPlan ??= (JsonTypeInfo<global::Belbeza.Core.Api.DashboardPlan>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.DashboardPlan));
        }

        private JsonTypeInfo<global::Belbeza.Core.Api.DashboardPlan> Create_DashboardPlan(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Api.DashboardPlan>(options, out JsonTypeInfo<global::Belbeza.Core.Api.DashboardPlan> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Belbeza.Core.Api.DashboardPlan> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Belbeza.Core.Api.DashboardPlan((string?)args[0], (int?)args[1], (int)args[2], (string?)args[3]),
                    PropertyMetadataInitializer = _ => DashboardPlanPropInit(options),
                    ConstructorParameterMetadataInitializer = DashboardPlanCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.DashboardPlan).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new[] { typeof(string), typeof(int?), typeof(int), typeof(string) }, null),
                    SerializeHandler = DashboardPlanSerializeHandler,
                };
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Belbeza.Core.Api.DashboardPlan>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static JsonPropertyInfo[] DashboardPlanPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[4];
            var info0 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.DashboardPlan),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.DashboardPlan)obj).Id,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Id",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.DashboardPlan).GetProperty("Id", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;
            var info1 = new JsonPropertyInfoValues<int?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.DashboardPlan),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.DashboardPlan)obj).MonthlyOrderLimit,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "MonthlyOrderLimit",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.DashboardPlan).GetProperty("MonthlyOrderLimit", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int?), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
            var info2 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.DashboardPlan),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.DashboardPlan)obj).OrdersThisMonth,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "OrdersThisMonth",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.DashboardPlan).GetProperty("OrdersThisMonth", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);
            var info3 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.DashboardPlan),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.DashboardPlan)obj).ExpiresOn,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ExpiresOn",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.DashboardPlan).GetProperty("ExpiresOn", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);
            return properties;
        }

        private void DashboardPlanSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Belbeza.Core.Api.DashboardPlan? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartObject();
            if (value.Id is {  } __value_id)
            {
                writer.WriteString(PropName_id, __value_id);
            }
            if (value.MonthlyOrderLimit is {  } __value_monthlyOrderLimit)
            {
                writer.WritePropertyName(PropName_monthlyOrderLimit);
                JsonSerializer.Serialize(writer, __value_monthlyOrderLimit, NullableInt32);
            }
            writer.WriteNumber(PropName_ordersThisMonth, value.OrdersThisMonth);
            if (value.ExpiresOn is {  } __value_expiresOn)
            {
                writer.WriteString(PropName_expiresOn, __value_expiresOn);
            }
            writer.WriteEndObject();
        }

        private static JsonParameterInfoValues[] DashboardPlanCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                Name = "Id",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new JsonParameterInfoValues
            {
                Name = "MonthlyOrderLimit",
                ParameterType = typeof(int?),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
            new JsonParameterInfoValues
            {
                Name = "OrdersThisMonth",
                ParameterType = typeof(int),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new JsonParameterInfoValues
            {
                Name = "ExpiresOn",
                ParameterType = typeof(string),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
        };

        /// <inheritdoc cref="global::Belbeza.Core.Api.DashboardRecent"/>
        public JsonTypeInfo<global::Belbeza.Core.Api.DashboardRecent> DashboardRecent
        {
            get => _DashboardRecent ??= (JsonTypeInfo<global::Belbeza.Core.Api.DashboardRecent>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.DashboardRecent));
        }
    }
}
#nullable restore
