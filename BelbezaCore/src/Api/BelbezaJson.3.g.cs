#pragma warning disable
namespace Belbeza.Core.Api
{
    using global::System;
    using global::System.Buffers;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Collections.Immutable;
    using global::System.ComponentModel;
    using global::System.Diagnostics;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Globalization;
    using global::System.IO;
    using global::System.Reflection;
    using global::System.Runtime.CompilerServices;
    using global::System.Text.Encodings.Web;
    using global::System.Text.Json;
    using global::System.Text.Json.Nodes;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;

    using MetadataServices = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices;

    /// <summary>
    /// Provides metadata about types recognized by the System.Text.Json source generator.
    /// </summary>
    public sealed partial class BelbezaJson : JsonSerializerContext, IJsonTypeInfoResolver
    {
        private void CashOverviewSerializeHandler(Utf8JsonWriter writer, global::Belbeza.Core.Api.CashOverview? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            global::Belbeza.Core.Api.CashSession? valueCurrent = value.Current;
            if (valueCurrent != null)
            {
                writer.WritePropertyName(PropName_current);
                CashSessionSerializeHandler(writer, valueCurrent);
            }

            IReadOnlyList<global::Belbeza.Core.Api.CashSessionRow>? valueOthers = value.Others;
            if (valueOthers != null)
            {
                writer.WritePropertyName(PropName_others);
                IReadOnlyListCashSessionRowSerializeHandler(writer, valueOthers);
            }

            bool? valueUsersOpenCash = value.UsersOpenCash;
            if (valueUsersOpenCash != null)
            {
                writer.WritePropertyName(PropName_usersOpenCash);
                JsonSerializer.Serialize(writer, valueUsersOpenCash, NullableBoolean);
            }

            writer.WriteBoolean(PropName_offline, value.Offline);

            writer.WriteBoolean(PropName_storeCash, value.StoreCash);

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] CashOverviewCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Current",
                ParameterType = typeof(global::Belbeza.Core.Api.CashSession),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true
            },
            new()
            {
                Name = "Others",
                ParameterType = typeof(IReadOnlyList<global::Belbeza.Core.Api.CashSessionRow>),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true
            },
            new()
            {
                Name = "UsersOpenCash",
                ParameterType = typeof(bool?),
                Position = 2,
                HasDefaultValue = true,
                DefaultValue = null,
                IsNullable = true
            },
            new()
            {
                Name = "Offline",
                ParameterType = typeof(bool),
                Position = 3,
                HasDefaultValue = true,
                DefaultValue = (object)false,
                IsNullable = false
            }
        };

        public JsonTypeInfo<global::Belbeza.Core.Api.CashSession> CashSession
        {
            get => _CashSession ??= (JsonTypeInfo<global::Belbeza.Core.Api.CashSession>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.CashSession));
        }

        private JsonTypeInfo<global::Belbeza.Core.Api.CashSession> Create_CashSession(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Api.CashSession>(options, out JsonTypeInfo<global::Belbeza.Core.Api.CashSession> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Belbeza.Core.Api.CashSession> objectInfo = new JsonObjectInfoValues<global::Belbeza.Core.Api.CashSession>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Belbeza.Core.Api.CashSession(
                        (string)args[0], (int)args[1], (string)args[2], (string)args[3], (string)args[4], (long)args[5], (string)args[6], (string)args[7], (long?)args[8], (long?)args[9], (long?)args[10], (bool)args[11], (string)args[12], (string)args[13], (global::Belbeza.Core.Api.CashTotals)args[14], (IReadOnlyList<global::Belbeza.Core.Api.CashMethodTotal>)args[15], (IReadOnlyList<global::Belbeza.Core.Api.CashMovement>)args[16], (IReadOnlyList<global::Belbeza.Core.Api.CashCount>)args[17], (global::Belbeza.Core.Api.CashAudit)args[18], (bool)args[19], (string)args[20], (bool)args[21], (string)args[22]),
                    PropertyMetadataInitializer = _ => CashSessionPropInit(options),
                    ConstructorParameterMetadataInitializer = CashSessionCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.CashSession).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, [typeof(string), typeof(int), typeof(string), typeof(string), typeof(string), typeof(long), typeof(string), typeof(string), typeof(long?), typeof(long?), typeof(long?), typeof(bool), typeof(string), typeof(string), typeof(global::Belbeza.Core.Api.CashTotals), typeof(IReadOnlyList<global::Belbeza.Core.Api.CashMethodTotal>), typeof(IReadOnlyList<global::Belbeza.Core.Api.CashMovement>), typeof(IReadOnlyList<global::Belbeza.Core.Api.CashCount>), typeof(global::Belbeza.Core.Api.CashAudit), typeof(bool), typeof(string), typeof(bool), typeof(string)], null),
                    SerializeHandler = CashSessionSerializeHandler
                };

                jsonTypeInfo = MetadataServices.CreateObjectInfo<global::Belbeza.Core.Api.CashSession>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
