#nullable enable
#pragma warning disable

namespace Belbeza.Core.Hub
{
    using global::System;
    using global::System.Buffers;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Runtime.CompilerServices;
    using global::System.Text.Json;
    using global::System.Text.Json.Nodes;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Converters;
    using global::System.Text.Json.Serialization.Metadata;

    [JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower, DefaultIgnoreCondition = JsonIgnoreCondition.Never, NumberHandling = JsonNumberHandling.AllowReadingFromString)]
    [JsonSerializable(typeof(global::Belbeza.Core.Hub.KSettingsRow))]
    [JsonSerializable(typeof(global::Belbeza.Core.Hub.KSectorRow))]
    [JsonSerializable(typeof(global::Belbeza.Core.Hub.KProductSettingRow))]
    [JsonSerializable(typeof(global::Belbeza.Core.Hub.KProductSectorRow))]
    [JsonSerializable(typeof(global::Belbeza.Core.Hub.KCategorySectorRow))]
    [JsonSerializable(typeof(global::Belbeza.Core.Hub.KPrinterRow))]
    [JsonSerializable(typeof(global::Belbeza.Core.Hub.KSectorPrinterRow))]
    [JsonSerializable(typeof(global::Belbeza.Core.Hub.KOrderRow))]
    [JsonSerializable(typeof(global::Belbeza.Core.Hub.KItemRow))]
    [JsonSerializable(typeof(global::Belbeza.Core.Hub.KJobRow))]
    [JsonSerializable(typeof(global::Belbeza.Core.Hub.KCountersRow))]
    [JsonSerializable(typeof(global::Belbeza.Core.Hub.KEventRow))]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "10.0.14.42308")]
    internal sealed partial class HubKitchenJson : JsonSerializerContext, IJsonTypeInfoResolver
    {
        private JsonTypeInfo<bool>? _Boolean;
        private JsonTypeInfo<bool?>? _NullableBoolean;
        private JsonTypeInfo<decimal>? _Decimal;
        private JsonTypeInfo<Dictionary<string, JsonElement>>? _DictionaryStringJsonElement;
        private JsonTypeInfo<DateTimeOffset>? _DateTimeOffset;
        private JsonTypeInfo<DateTimeOffset?>? _NullableDateTimeOffset;
        private JsonTypeInfo<JsonElement>? _JsonElement;
        private JsonTypeInfo<global::System.Text.Json.Nodes.JsonObject>? _JsonObject;
        private JsonTypeInfo<global::Belbeza.Core.Hub.KCategorySectorRow>? _KCategorySectorRow;
        private JsonTypeInfo<global::Belbeza.Core.Hub.KCountersRow>? _KCountersRow;
        private JsonTypeInfo<global::Belbeza.Core.Hub.KEventRow>? _KEventRow;
        private JsonTypeInfo<global::Belbeza.Core.Hub.KItemRow>? _KItemRow;
        private JsonTypeInfo<global::Belbeza.Core.Hub.KJobRow>? _KJobRow;
        private JsonTypeInfo<global::Belbeza.Core.Hub.KOrderRow>? _KOrderRow;
        private JsonTypeInfo<global::Belbeza.Core.Hub.KPrinterRow>? _KPrinterRow;
        private JsonTypeInfo<global::Belbeza.Core.Hub.KProductSectorRow>? _KProductSectorRow;
        private JsonTypeInfo<global::Belbeza.Core.Hub.KProductSettingRow>? _KProductSettingRow;
        private JsonTypeInfo<global::Belbeza.Core.Hub.KSectorPrinterRow>? _KSectorPrinterRow;
        private JsonTypeInfo<global::Belbeza.Core.Hub.KSectorRow>? _KSectorRow;
        private JsonTypeInfo<global::Belbeza.Core.Hub.KSettingsRow>? _KSettingsRow;
        private JsonTypeInfo<int>? _Int32;
        private JsonTypeInfo<int?>? _NullableInt32;
        private JsonTypeInfo<long>? _Int64;
        private JsonTypeInfo<string?>? _String;
        private const global::System.Reflection.BindingFlags InstanceMemberBindingFlags = global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic;

        public JsonTypeInfo<bool> Boolean => _Boolean ?? (_Boolean = (JsonTypeInfo<bool>)Options.GetTypeInfo(typeof(bool)));

        private JsonTypeInfo<bool> Create_Boolean(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<bool>(options, out JsonTypeInfo<bool> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<bool>(options, JsonMetadataServices.BooleanConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<bool?> NullableBoolean => _NullableBoolean ?? (_NullableBoolean = (JsonTypeInfo<bool?>)Options.GetTypeInfo(typeof(bool?)));

        private JsonTypeInfo<bool?> Create_NullableBoolean(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<bool?>(options, out JsonTypeInfo<bool?> jsonTypeInfo))
            {
                JsonConverter<bool?> converter = JsonMetadataServices.GetNullableConverter<bool>(options);
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<bool?>(options, converter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<decimal> Decimal => _Decimal ?? (_Decimal = (JsonTypeInfo<decimal>)Options.GetTypeInfo(typeof(decimal)));

        private JsonTypeInfo<decimal> Create_Decimal(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<decimal>(options, out JsonTypeInfo<decimal> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<decimal>(options, JsonMetadataServices.DecimalConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<Dictionary<string, JsonElement>> DictionaryStringJsonElement => _DictionaryStringJsonElement ?? (_DictionaryStringJsonElement = (JsonTypeInfo<Dictionary<string, JsonElement>>)Options.GetTypeInfo(typeof(Dictionary<string, JsonElement>)));

        private JsonTypeInfo<Dictionary<string, JsonElement>> Create_DictionaryStringJsonElement(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<Dictionary<string, JsonElement>>(options, out JsonTypeInfo<Dictionary<string, JsonElement>> jsonTypeInfo))
            {
                JsonCollectionInfoValues<Dictionary<string, JsonElement>> objectInfo = new()
                {
                    ObjectCreator = static () => new Dictionary<string, JsonElement>(),
                    SerializeHandler = DictionaryStringJsonElementSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateDictionaryInfo<Dictionary<string, JsonElement>, string, JsonElement>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private void DictionaryStringJsonElementSerializeHandler(Utf8JsonWriter writer, Dictionary<string, JsonElement>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            foreach (KeyValuePair<string, JsonElement> entry in value)
            {
                writer.WritePropertyName(entry.Key);

                JsonSerializer.Serialize(writer, entry.Value, JsonElement);
            }

            writer.WriteEndObject();
        }

        public JsonTypeInfo<DateTimeOffset> DateTimeOffset => _DateTimeOffset ?? (_DateTimeOffset = (JsonTypeInfo<DateTimeOffset>)Options.GetTypeInfo(typeof(DateTimeOffset)));

        private JsonTypeInfo<DateTimeOffset> Create_DateTimeOffset(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<DateTimeOffset>(options, out JsonTypeInfo<DateTimeOffset> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<DateTimeOffset>(options, JsonMetadataServices.DateTimeOffsetConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<DateTimeOffset?> NullableDateTimeOffset => _NullableDateTimeOffset ?? (_NullableDateTimeOffset = (JsonTypeInfo<DateTimeOffset?>)Options.GetTypeInfo(typeof(DateTimeOffset?)));

        private JsonTypeInfo<DateTimeOffset?> Create_NullableDateTimeOffset(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<DateTimeOffset?>(options, out JsonTypeInfo<DateTimeOffset?> jsonTypeInfo))
            {
                JsonConverter<DateTimeOffset?> converter = JsonMetadataServices.GetNullableConverter<DateTimeOffset>(options);
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<DateTimeOffset?>(options, converter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<JsonElement> JsonElement => _JsonElement ?? (_JsonElement = (JsonTypeInfo<JsonElement>)Options.GetTypeInfo(typeof(JsonElement)));

        private JsonTypeInfo<JsonElement> Create_JsonElement(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<JsonElement>(options, out JsonTypeInfo<JsonElement> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<JsonElement>(options, JsonMetadataServices.JsonElementConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<global::System.Text.Json.Nodes.JsonObject> JsonObject => _JsonObject ?? (_JsonObject = (JsonTypeInfo<global::System.Text.Json.Nodes.JsonObject>)Options.GetTypeInfo(typeof(global::System.Text.Json.Nodes.JsonObject)));

        private JsonTypeInfo<global::System.Text.Json.Nodes.JsonObject> Create_JsonObject(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Text.Json.Nodes.JsonObject>(options, out JsonTypeInfo<global::System.Text.Json.Nodes.JsonObject> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<global::System.Text.Json.Nodes.JsonObject>(options, JsonMetadataServices.JsonObjectConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<global::Belbeza.Core.Hub.KCategorySectorRow> KCategorySectorRow => _KCategorySectorRow ?? (_KCategorySectorRow = (JsonTypeInfo<global::Belbeza.Core.Hub.KCategorySectorRow>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Hub.KCategorySectorRow)));

        private JsonTypeInfo<global::Belbeza.Core.Hub.KCategorySectorRow> Create_KCategorySectorRow(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Hub.KCategorySectorRow>(options, out JsonTypeInfo<global::Belbeza.Core.Hub.KCategorySectorRow> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Belbeza.Core.Hub.KCategorySectorRow> objectInfo = new()
                {
                    ObjectCreator = static () => new global::Belbeza.Core.Hub.KCategorySectorRow(),
                    PropertyMetadataInitializer = _ => KCategorySectorRowPropInit(options),
                    ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KCategorySectorRow).GetConstructor(InstanceMemberBindingFlags, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Belbeza.Core.Hub.KCategorySectorRow>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static JsonPropertyInfo[] KCategorySectorRowPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[5];

            JsonPropertyInfoValues<string> info0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KCategorySectorRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KCategorySectorRow)obj).CategoryId,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KCategorySectorRow)obj).CategoryId = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "CategoryId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KCategorySectorRow).GetProperty("CategoryId", InstanceMemberBindingFlags, null, propertyType: typeof(string), indexParameters: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;


            JsonPropertyInfoValues<string> info1 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KCategorySectorRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KCategorySectorRow)obj).SectorId,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KCategorySectorRow)obj).SectorId = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "SectorId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KCategorySectorRow).GetProperty("SectorId", InstanceMemberBindingFlags, null, propertyType: typeof(string), indexParameters: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;


            JsonPropertyInfoValues<bool> info2 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KCategorySectorRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KCategorySectorRow)obj).Removed,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KCategorySectorRow)obj).Removed = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Removed",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KCategorySectorRow).GetProperty("Removed", InstanceMemberBindingFlags, null, propertyType: typeof(bool), indexParameters: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            JsonPropertyInfoValues<long> info3 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KCategorySectorRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KCategorySectorRow)obj).ChangeVersion,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KCategorySectorRow)obj).ChangeVersion = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ChangeVersion",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KCategorySectorRow).GetProperty("ChangeVersion", InstanceMemberBindingFlags, null, propertyType: typeof(long), indexParameters: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);

            JsonPropertyInfoValues<Dictionary<string,JsonElement>?> info4 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KCategorySectorRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KCategorySectorRow)obj).Extra,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KCategorySectorRow)obj).Extra = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = true,
                NumberHandling = null,
                PropertyName = "Extra",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KCategorySectorRow).GetProperty("Extra", InstanceMemberBindingFlags, null, propertyType: typeof(Dictionary<string,JsonElement>), indexParameters: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[4] = JsonMetadataServices.CreatePropertyInfo(options, info4);

            return properties;
        }

        public JsonTypeInfo<global::Belbeza.Core.Hub.KCountersRow> KCountersRow => _KCountersRow ?? (_KCountersRow = (JsonTypeInfo<global::Belbeza.Core.Hub.KCountersRow>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Hub.KCountersRow)));

        private JsonTypeInfo<global::Belbeza.Core.Hub.KCountersRow> Create_KCountersRow(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Hub.KCountersRow>(options, out JsonTypeInfo<global::Belbeza.Core.Hub.KCountersRow> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Belbeza.Core.Hub.KCountersRow> objectInfo = new()
                {
                    ObjectCreator = static () => new global::Belbeza.Core.Hub.KCountersRow(),
                    PropertyMetadataInitializer = _ => KCountersRowPropInit(options),
                    ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KCountersRow).GetConstructor(InstanceMemberBindingFlags, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = KCountersRowSerializeHandler,
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Belbeza.Core.Hub.KCountersRow>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
#pragma warning restore
