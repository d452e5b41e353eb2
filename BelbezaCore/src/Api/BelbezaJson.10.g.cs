#pragma warning disable CS0162, CS0219, CS8603, CS9264, CS9264, SA1118, SA1129, SA1202, SA1210, IDE0079, IDE0060
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
#nullable disable annotations

namespace Belbeza.Core.Api;

/// <summary>Source-generated JSON context for all Api DTOs.</summary>
public sealed partial class BelbezaJson : JsonSerializerContext, IJsonTypeInfoResolver
{
    private static JsonPropertyInfo[] TableLinkedTabPropInit(JsonSerializerOptions options)
    {
        var properties = new JsonPropertyInfo[7];

        var info0 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Api.TableLinkedTab),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Api.TableLinkedTab)obj).Id,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Id",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableLinkedTab).GetProperty("Id", global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, returnType: typeof(string), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        var info1 = new JsonPropertyInfoValues<int>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Api.TableLinkedTab),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Api.TableLinkedTab)obj).Number,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Number",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableLinkedTab).GetProperty("Number", global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, returnType: typeof(int), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };
        properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

        var info2 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Api.TableLinkedTab),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Api.TableLinkedTab)obj).Status,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Status",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableLinkedTab).GetProperty("Status", global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, returnType: typeof(string), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };
        properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);
        properties[2].IsGetNullable = false;
        properties[2].IsSetNullable = false;

        var info3 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Api.TableLinkedTab),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Api.TableLinkedTab)obj).WaiterName,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "WaiterName",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableLinkedTab).GetProperty("WaiterName", global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, returnType: typeof(string), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };
        properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);
        properties[3].IsGetNullable = false;
        properties[3].IsSetNullable = false;

        var info4 = new JsonPropertyInfoValues<int>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Api.TableLinkedTab),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Api.TableLinkedTab)obj).People,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "People",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableLinkedTab).GetProperty("People", global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, returnType: typeof(int), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };
        properties[4] = JsonMetadataServices.CreatePropertyInfo(options, info4);

        var info5 = new JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Api.TableLinkedTab),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Api.TableLinkedTab)obj).Individual,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Individual",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableLinkedTab).GetProperty("Individual", global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, returnType: typeof(bool), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };
        properties[5] = JsonMetadataServices.CreatePropertyInfo(options, info5);

        var info6 = new JsonPropertyInfoValues<long>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Api.TableLinkedTab),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Api.TableLinkedTab)obj).DueCents,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "DueCents",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableLinkedTab).GetProperty("DueCents", global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, returnType: typeof(long), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };
        properties[6] = JsonMetadataServices.CreatePropertyInfo(options, info6);

        return properties;
    }

    private void TableLinkedTabSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Belbeza.Core.Api.TableLinkedTab? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        string valueId = value.Id;
        if (valueId is not null)
        {
            writer.WriteString(PropName_id, valueId);
        }
        writer.WriteNumber(PropName_number, value.Number);

        string valueStatus = value.Status;
        if (valueStatus is not null)
        {
            writer.WriteString(PropName_status, valueStatus);
        }

        string valueWaiterName = value.WaiterName;
        if (valueWaiterName is not null)
        {
            writer.WriteString(PropName_waiterName, valueWaiterName);
        }
        writer.WriteNumber(PropName_people, value.People);
        writer.WriteBoolean(PropName_individual, value.Individual);
        writer.WriteNumber(PropName_dueCents, value.DueCents);

        writer.WriteEndObject();
    }

    private static JsonParameterInfoValues[] TableLinkedTabCtorParamInit()
    {
        // Lambda delegates for unmatched non-nullable constructor parameter will have IsNullable set to true.
        return new JsonParameterInfoValues[]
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
                Name = "Number",
                ParameterType = typeof(int),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new JsonParameterInfoValues
            {
                Name = "Status",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new JsonParameterInfoValues
            {
                Name = "WaiterName",
                ParameterType = typeof(string),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new JsonParameterInfoValues
            {
                Name = "People",
                ParameterType = typeof(int),
                Position = 4,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new JsonParameterInfoValues
            {
                Name = "Individual",
                ParameterType = typeof(bool),
                Position = 5,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new JsonParameterInfoValues
            {
                Name = "DueCents",
                ParameterType = typeof(long),
                Position = 6,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            }
        };
    }

    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type.
    /// </summary>
    public JsonTypeInfo<global::Belbeza.Core.Api.TableLinkInput> TableLinkInput
    {
        get => _TableLinkInput ??= (JsonTypeInfo<global::Belbeza.Core.Api.TableLinkInput>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.TableLinkInput));
    }

    private JsonTypeInfo<global::Belbeza.Core.Api.TableLinkInput> Create_TableLinkInput(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Api.TableLinkInput>(options, out JsonTypeInfo<global::Belbeza.Core.Api.TableLinkInput> jsonTypeInfo))
        {
            var objectInfo = new JsonObjectInfoValues<global::Belbeza.Core.Api.TableLinkInput>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Belbeza.Core.Api.TableLinkInput((string)args[0]),
                PropertyMetadataInitializer = _ => TableLinkInputPropInit(options),
                ConstructorParameterMetadataInitializer = TableLinkInputCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableLinkInput).GetConstructor(global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, new global::System.Type[]{ typeof(string) }, modifiers: null),
                SerializeHandler = TableLinkInputSerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private static JsonPropertyInfo[] TableLinkInputPropInit(JsonSerializerOptions options)
    {
        var properties = new JsonPropertyInfo[1];

        var info0 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Api.TableLinkInput),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Api.TableLinkInput)obj).TableId,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.Never,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "TableId",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableLinkInput).GetProperty("TableId", global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, returnType: typeof(string), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

        return properties;
    }

    private void TableLinkInputSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Belbeza.Core.Api.TableLinkInput? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        writer.WriteString(PropName_tableId, value.TableId);

        writer.WriteEndObject();
    }

    private static JsonParameterInfoValues[] TableLinkInputCtorParamInit()
    {
        // Lambda delegates for unmatched non-nullable constructor parameter will have IsNullable set to true.
        return new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                Name = "TableId",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            }
        };
    }

    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type.
    /// </summary>
    public JsonTypeInfo<global::Belbeza.Core.Api.TableLinkNumberInput> TableLinkNumberInput
    {
        get => _TableLinkNumberInput ??= (JsonTypeInfo<global::Belbeza.Core.Api.TableLinkNumberInput>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.TableLinkNumberInput));
    }

    private JsonTypeInfo<global::Belbeza.Core.Api.TableLinkNumberInput> Create_TableLinkNumberInput(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Api.TableLinkNumberInput>(options, out JsonTypeInfo<global::Belbeza.Core.Api.TableLinkNumberInput> jsonTypeInfo))
        {
            var objectInfo = new JsonObjectInfoValues<global::Belbeza.Core.Api.TableLinkNumberInput>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Belbeza.Core.Api.TableLinkNumberInput((int)args[0]),
                PropertyMetadataInitializer = _ => TableLinkNumberInputPropInit(options),
                ConstructorParameterMetadataInitializer = TableLinkNumberInputCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableLinkNumberInput).GetConstructor(global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, new global::System.Type[]{ typeof(int) }, modifiers: null),
                SerializeHandler = TableLinkNumberInputSerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
