namespace Belbeza.Core.Api;

public sealed partial class BelbezaJson : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
{
    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] CustomerPickerPagePropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

        var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.CustomerOption>>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Api.CustomerPickerPage),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Api.CustomerPickerPage)obj).Rows,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Rows",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.CustomerPickerPage).GetProperty("Rows", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, returnType: typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.CustomerOption>), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };

        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.CustomerOption>>(options, info0);
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Api.CustomerPickerPage),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Api.CustomerPickerPage)obj).Next,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Next",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.CustomerPickerPage).GetProperty("Next", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, returnType: typeof(global::System.String), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };

        properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info1);

        return properties;
    }

    private void CustomerPickerPageSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Belbeza.Core.Api.CustomerPickerPage? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.CustomerOption> propValue = value.Rows;
        if (propValue != null)
        {
            writer.WritePropertyName(PropName_rows);
            IReadOnlyListCustomerOptionSerializeHandler(writer, propValue);
        }

        string? propValue0 = value.Next;
        if (propValue0 != null)
        {
            writer.WriteString(PropName_next, propValue0);
        }

        writer.WriteEndObject();
    }

    private static readonly global::System.Text.Json.JsonEncodedText PropName_rows = global::System.Text.Json.JsonEncodedText.Encode("rows");
    private static readonly global::System.Text.Json.JsonEncodedText PropName_next = global::System.Text.Json.JsonEncodedText.Encode("next");

    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] CustomerPickerPageCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new()
        {
            Name = "Rows",
            ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.CustomerOption>),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "Next",
            ParameterType = typeof(global::System.String),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true
        },
    };
    /// <summary>
    /// Defines the source generated JSON serialization contract for the given type.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.Danfe> Danfe { get => _Danfe ?? (_Danfe = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.Danfe>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.Danfe))!); }
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.Danfe>? _Danfe;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.Danfe> Create_Danfe(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Api.Danfe>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.Danfe> jsonTypeInfo))
        {
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Belbeza.Core.Api.Danfe> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Belbeza.Core.Api.Danfe((string)args[0], (bool)args[1], (global::Belbeza.Core.Api.DanfeEmitter)args[2], (global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.DanfeItem>)args[3], (global::Belbeza.Core.Api.DanfeTotals)args[4], (global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.DanfePayment>)args[5], (string?)args[6], (string?)args[7], (string?)args[8], (string?)args[9], (string?)args[10], (string?)args[11], (string?)args[12], (string?)args[13], (string?)args[14], (string?)args[15], (global::System.Collections.Generic.IReadOnlyList<string>?)args[16], (string?)args[17], (string?)args[18]),
                PropertyMetadataInitializer = _ => DanfePropInit(options),
                ConstructorParameterMetadataInitializer = DanfeCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.Danfe).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, types: new global::System.Type[] { typeof(string), typeof(bool), typeof(global::Belbeza.Core.Api.DanfeEmitter), typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.DanfeItem>), typeof(global::Belbeza.Core.Api.DanfeTotals), typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.DanfePayment>), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(global::System.Collections.Generic.IReadOnlyList<string>), typeof(string), typeof(string) }, modifiers: null),
                SerializeHandler = DanfeSerializeHandler
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Belbeza.Core.Api.Danfe>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract for the given type.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.CustomerOption> CustomerOption { get => field ??= Create_CustomerOption(Options); }
    /// <summary>
    /// Defines the source generated JSON serialization contract for the given type.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.CustomerPickerPage> CustomerPickerPage { get => field ??= Create_CustomerPickerPage(Options); }
    /// <summary>
    /// Defines the source generated JSON serialization contract for the given type.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.DanfeEmitter> DanfeEmitter { get => field ??= Create_DanfeEmitter(Options); }
    /// <summary>
    /// Defines the source generated JSON serialization contract for the given type.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.DanfeItem> DanfeItem { get => field ??= Create_DanfeItem(Options); }
    /// <summary>
    /// Defines the source generated JSON serialization contract for the given type.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.DanfePayment> DanfePayment { get => field ??= Create_DanfePayment(Options); }
    /// <summary>
    /// Defines the source generated JSON serialization contract for the given type.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.DanfeTotals> DanfeTotals { get => field ??= Create_DanfeTotals(Options); }
}
