#nullable disable annotations

#pragma warning disable CS0162 // Unreachable code
#pragma warning disable CS0219 // Variable assigned but never used

namespace Belbeza.Core.Hub;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

internal sealed partial class HubRowsJson : JsonSerializerContext, IJsonTypeInfoResolver
{
    /// <summary>
    /// Returns one JsonPropertyInfo per ItemRow property, each created with the given options so
    /// that converter lookup, naming policy, default ignore condition and number handling all come
    /// from that same instance. Calling it with different options yields a separate array bound to
    /// those options; the entries are never shared between option sets.
    /// </summary>
    private static JsonPropertyInfo[] ItemRowPropInit(JsonSerializerOptions options)
    {
        // The length must equal the number of slots filled below, indexes 0 through 33. Adding a
        // property to ItemRow means raising this count and assigning the new index; a slot left
        // unassigned stays null in the returned array.
        var properties = new JsonPropertyInfo[34];
        // Id, a string. Converter null means the string converter is taken from the options,
        // IgnoreCondition null means the options' DefaultIgnoreCondition decides when it is
        // skipped, and JsonPropertyName null means the JSON name is "Id" passed through the
        // options' PropertyNamingPolicy, so with a camel-case policy it is written and matched as
        // "id".
        var info0 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).Id,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).Id = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Id",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("Id", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        // CreatePropertyInfo fixes the entry to these options; the nullability flags below can
        // only be set after this call, because they are properties of the created info rather than
        // of the values struct.
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
        // When options.RespectNullableAnnotations is true, writing an ItemRow whose Id is null
        // throws instead of emitting null. With that option false, which is its default, the flag
        // has no effect and null is written.
        properties[0].IsGetNullable = false;
        // The read-side counterpart: under RespectNullableAnnotations, a JSON "Id": null throws
        // rather than storing null. An Id member that is simply absent is not caught by this flag
        // and leaves the property at whatever ItemRow's constructor gave it.
        properties[0].IsSetNullable = false;
        // AccountId, a string, handled like Id and likewise marked non-nullable below; with a
        // camel-case naming policy its JSON name becomes "accountId".
        var info1 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).AccountId,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).AccountId = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "AccountId",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("AccountId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        // Bound to the same options instance as every other entry, so a custom string converter
        // registered in the options applies here as well.
        properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
        // AccountId refuses null on write under RespectNullableAnnotations.
        properties[1].IsGetNullable = false;
        // AccountId refuses a JSON null on read under the same option.
        properties[1].IsSetNullable = false;
        // ProductId, a string, the third of the non-nullable identifiers.
        var info2 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).ProductId,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).ProductId = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "ProductId",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("ProductId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);
        // A null ProductId fails serialization when RespectNullableAnnotations is on.
        properties[2].IsGetNullable = false;
        // A JSON null for ProductId fails deserialization under that option.
        properties[2].IsSetNullable = false;
        // Description, a string, also flagged non-nullable in both directions.
        var info3 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).Description,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).Description = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Description",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("Description", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);
        // Writing a null Description throws only when nullable annotations are respected.
        properties[3].IsGetNullable = false;
        // Reading "Description": null throws only under that same option.
        properties[3].IsSetNullable = false;
        // Kind, a string; the value is copied as text and not checked against any fixed set of
        // values here.
        var info4 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).Kind,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).Kind = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Kind",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("Kind", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        properties[4] = JsonMetadataServices.CreatePropertyInfo(options, info4);
        // Kind joins the non-nullable strings on write.
        properties[4].IsGetNullable = false;
        // And rejects a JSON null on read when RespectNullableAnnotations is on.
        properties[4].IsSetNullable = false;
        // Quantity, a decimal. NumberHandling null defers to options.NumberHandling: by default
        // only a JSON number such as 2.5 is accepted, while AllowReadingFromString would also
        // accept the string "2.5".
        var info5 = new JsonPropertyInfoValues<decimal>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).Quantity,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).Quantity = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Quantity",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("Quantity", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(decimal), global::System.Array.Empty<global::System.Type>(), null),
        };
        // No nullability flags here because decimal cannot hold null; a JSON null for Quantity
        // fails in the converter regardless of RespectNullableAnnotations.
        properties[5] = JsonMetadataServices.CreatePropertyInfo(options, info5);
        // UnitPriceCents, a long. The Int64 converter accepts only integral JSON numbers inside
        // the Int64 range, so 1250 reads while 12.5 or a value above 9223372036854775807 fails
        // with a JsonException.
        var info6 = new JsonPropertyInfoValues<long>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).UnitPriceCents,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).UnitPriceCents = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "UnitPriceCents",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("UnitPriceCents", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
        };
        // Like every value-type entry, this one is left without nullability flags.
        properties[6] = JsonMetadataServices.CreatePropertyInfo(options, info6);
        // PromotionId, a string with no nullability flags, so null is read and written freely;
        // with DefaultIgnoreCondition set to WhenWritingNull, a null PromotionId is left out of
        // the output entirely.
        var info7 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).PromotionId,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).PromotionId = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "PromotionId",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("PromotionId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        // Because the flags are not set, RespectNullableAnnotations does not make this property
        // reject null.
        properties[7] = JsonMetadataServices.CreatePropertyInfo(options, info7);
        // PromoCents, a long, read and written under the same integral-number rules as
        // UnitPriceCents.
        var info8 = new JsonPropertyInfoValues<long>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).PromoCents,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).PromoCents = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "PromoCents",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("PromoCents", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
        };
        // Stored at index 8, so PromoCents is written right after PromotionId.
        properties[8] = JsonMetadataServices.CreatePropertyInfo(options, info8);
        // Note, a string that accepts null in both directions.
        var info9 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).Note,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).Note = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Note",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("Note", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        // Note's entry at index 9.
        properties[9] = JsonMetadataServices.CreatePropertyInfo(options, info9);
        // StationId, a string; unlike WaiterId below it carries no non-nullable flags, so null
        // passes through even with RespectNullableAnnotations on.
        var info10 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).StationId,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).StationId = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "StationId",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("StationId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        // StationId's entry at index 10.
        properties[10] = JsonMetadataServices.CreatePropertyInfo(options, info10);
        // WaiterId, a string that gets the non-nullable flags below.
        var info11 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).WaiterId,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).WaiterId = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "WaiterId",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("WaiterId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        // Created first so the flags that follow have an instance to set.
        properties[11] = JsonMetadataServices.CreatePropertyInfo(options, info11);
        // Under RespectNullableAnnotations, writing an ItemRow with a null WaiterId throws.
        properties[11].IsGetNullable = false;
        // Under the same option, a JSON null for WaiterId throws on read.
        properties[11].IsSetNullable = false;
        // WaiterName, a string, flagged non-nullable like WaiterId.
        var info12 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).WaiterName,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).WaiterName = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "WaiterName",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("WaiterName", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        properties[12] = JsonMetadataServices.CreatePropertyInfo(options, info12);
        // A null WaiterName fails serialization when nullable annotations are respected.
        properties[12].IsGetNullable = false;
        // A JSON null for WaiterName fails deserialization under that option.
        properties[12].IsSetNullable = false;
        // CreatedAt, a DateTimeOffset. The default converter writes ISO 8601 extended format
        // including the UTC offset and on read accepts only ISO 8601 text; other date layouts or a
        // JSON number fail.
        var info13 = new JsonPropertyInfoValues<global::System.DateTimeOffset>
        {
            // Being a non-nullable struct, CreatedAt cannot take JSON null; such input fails in
            // the converter and never reaches the setter.
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).CreatedAt,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).CreatedAt = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "CreatedAt",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("CreatedAt", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.DateTimeOffset), global::System.Array.Empty<global::System.Type>(), null),
        };
        // CreatedAt's entry at index 13.
        properties[13] = JsonMetadataServices.CreatePropertyInfo(options, info13);
        // RequestId, a string, the last property given non-nullable flags.
        var info14 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).RequestId,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).RequestId = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "RequestId",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("RequestId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        properties[14] = JsonMetadataServices.CreatePropertyInfo(options, info14);
        // Under RespectNullableAnnotations, a null RequestId throws on write.
        properties[14].IsGetNullable = false;
        // And a JSON null RequestId throws on read under that option.
        properties[14].IsSetNullable = false;
        // Line, an int. Only integral JSON numbers from -2147483648 to 2147483647 read; 3000000000
        // or 1.5 fails.
        var info15 = new JsonPropertyInfoValues<int>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).Line,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).Line = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Line",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("Line", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
        };
        // Line's entry at index 15.
        properties[15] = JsonMetadataServices.CreatePropertyInfo(options, info15);
        // MovedFrom, a string with no nullability flags, so null is accepted.
        var info16 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).MovedFrom,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).MovedFrom = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "MovedFrom",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("MovedFrom", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        // MovedFrom's entry at index 16.
        properties[16] = JsonMetadataServices.CreatePropertyInfo(options, info16);
        // CanceledQty, a decimal, subject to options.NumberHandling in the same way as Quantity.
        var info17 = new JsonPropertyInfoValues<decimal>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).CanceledQty,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).CanceledQty = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "CanceledQty",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("CanceledQty", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(decimal), global::System.Array.Empty<global::System.Type>(), null),
        };
        // CanceledQty's entry at index 17.
        properties[17] = JsonMetadataServices.CreatePropertyInfo(options, info17);
        // MovedQty, a decimal, same number rules.
        var info18 = new JsonPropertyInfoValues<decimal>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).MovedQty,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).MovedQty = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "MovedQty",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("MovedQty", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(decimal), global::System.Array.Empty<global::System.Type>(), null),
        };
        // MovedQty's entry at index 18.
        properties[18] = JsonMetadataServices.CreatePropertyInfo(options, info18);
        // PaidQty, a decimal, same number rules; nothing here relates it to Quantity, CanceledQty
        // or MovedQty, so any combination of values round-trips unchanged.
        var info19 = new JsonPropertyInfoValues<decimal>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).PaidQty,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).PaidQty = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "PaidQty",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("PaidQty", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(decimal), global::System.Array.Empty<global::System.Type>(), null),
        };
        // PaidQty's entry at index 19.
        properties[19] = JsonMetadataServices.CreatePropertyInfo(options, info19);
        // LaunchedBy, a string that accepts null.
        var info20 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).LaunchedBy,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).LaunchedBy = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "LaunchedBy",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("LaunchedBy", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        // LaunchedBy's entry at index 20.
        properties[20] = JsonMetadataServices.CreatePropertyInfo(options, info20);
        // LaunchedByName, a string that accepts null.
        var info21 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).LaunchedByName,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).LaunchedByName = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "LaunchedByName",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("LaunchedByName", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        // LaunchedByName's entry at index 21.
        properties[21] = JsonMetadataServices.CreatePropertyInfo(options, info21);
        // Separate, a bool. Only JSON true and false read; number handling does not apply to bool,
        // so "true" as a string or 1 fails even with AllowReadingFromString set.
        var info22 = new JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).Separate,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).Separate = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Separate",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("Separate", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
        };
        // Separate's entry at index 22.
        properties[22] = JsonMetadataServices.CreatePropertyInfo(options, info22);
        // ServiceExempt, a bool under the same true/false-only rule.
        var info23 = new JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).ServiceExempt,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).ServiceExempt = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "ServiceExempt",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("ServiceExempt", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
        };
        // ServiceExempt's entry at index 23.
        properties[23] = JsonMetadataServices.CreatePropertyInfo(options, info23);
        // DiscountCents, a long, integral numbers only, like the other cents fields.
        var info24 = new JsonPropertyInfoValues<long>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).DiscountCents,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).DiscountCents = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "DiscountCents",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("DiscountCents", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
        };
        // DiscountCents's entry at index 24.
        properties[24] = JsonMetadataServices.CreatePropertyInfo(options, info24);
        // DiscountBy, a string that accepts null.
        var info25 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).DiscountBy,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).DiscountBy = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "DiscountBy",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("DiscountBy", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        // DiscountBy's entry at index 25.
        properties[25] = JsonMetadataServices.CreatePropertyInfo(options, info25);
        // DiscountByName, a string that accepts null.
        var info26 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).DiscountByName,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).DiscountByName = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "DiscountByName",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("DiscountByName", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        // DiscountByName's entry at index 26.
        properties[26] = JsonMetadataServices.CreatePropertyInfo(options, info26);
        // DiscountAt, a nullable DateTimeOffset. A JSON null or an empty value maps to no value;
        // when it is empty it is written as null unless DefaultIgnoreCondition is WhenWritingNull
        // or WhenWritingDefault, in which case the member is omitted.
        var info27 = new JsonPropertyInfoValues<global::System.Nullable<global::System.DateTimeOffset>>
        {
            // The entry type is Nullable<DateTimeOffset> itself, so the options supply a nullable
            // wrapper around the DateTimeOffset converter and the ISO 8601 rules of CreatedAt
            // apply whenever a value is present.
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).DiscountAt,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).DiscountAt = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "DiscountAt",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("DiscountAt", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Nullable<global::System.DateTimeOffset>), global::System.Array.Empty<global::System.Type>(), null),
        };
        // DiscountAt's entry at index 27.
        properties[27] = JsonMetadataServices.CreatePropertyInfo(options, info27);
        // OriginAccountId, a string that accepts null.
        var info28 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).OriginAccountId,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).OriginAccountId = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "OriginAccountId",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("OriginAccountId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        // OriginAccountId's entry at index 28.
        properties[28] = JsonMetadataServices.CreatePropertyInfo(options, info28);
        // OriginNumber, a nullable int: JSON null maps to no value, while a present value must be
        // an integer within the Int32 range.
        var info29 = new JsonPropertyInfoValues<global::System.Nullable<int>>
        {
            // As with DiscountAt, no nullability flags are needed because Nullable<int> carries
            // that information in its type.
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).OriginNumber,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).OriginNumber = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "OriginNumber",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("OriginNumber", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Nullable<int>), global::System.Array.Empty<global::System.Type>(), null),
        };
        // OriginNumber's entry at index 29.
        properties[29] = JsonMetadataServices.CreatePropertyInfo(options, info29);
        // OriginModule, a string that accepts null.
        var info30 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).OriginModule,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).OriginModule = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "OriginModule",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("OriginModule", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        // OriginModule's entry at index 30.
        properties[30] = JsonMetadataServices.CreatePropertyInfo(options, info30);
        // Pizza, a JsonObject. Any JSON object is kept as a mutable node tree without a fixed
        // shape; JSON null sets the property to null, while an array or scalar here fails to read
        // because it cannot become a JsonObject.
        var info31 = new JsonPropertyInfoValues<global::System.Text.Json.Nodes.JsonObject>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).Pizza,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).Pizza = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Pizza",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("Pizza", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Text.Json.Nodes.JsonObject), global::System.Array.Empty<global::System.Type>(), null),
        };
        // Pizza's entry at index 31.
        properties[31] = JsonMetadataServices.CreatePropertyInfo(options, info31);
        // Extra, a dictionary of JsonElement values marked as extension data. On read, each JSON
        // member that matches no other entry is stored under its own name, so {"Id":"a","Table":5}
        // sets Id and puts 5 into Extra["Table"]; on write, each entry is emitted as a sibling
        // member of the object rather than under an "Extra" key.
        var info32 = new JsonPropertyInfoValues<global::System.Collections.Generic.Dictionary<string, global::System.Text.Json.JsonElement>>
        {
            // System.Text.Json allows at most one extension data property per type, so marking a
            // second entry this way would make metadata creation fail. If Extra is null when
            // unmatched members arrive, the serializer creates the dictionary before adding to it.
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Hub.ItemRow)obj).Extra,
            Setter = static (obj, value) => ((global::Belbeza.Core.Hub.ItemRow)obj).Extra = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = true,
            NumberHandling = null,
            PropertyName = "Extra",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("Extra", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Collections.Generic.Dictionary<string, global::System.Text.Json.JsonElement>), global::System.Array.Empty<global::System.Type>(), null),
        };
        // Extra's entry at index 32; its position does not move extension members, which are
        // written as a group at this point in the output.
        properties[32] = JsonMetadataServices.CreatePropertyInfo(options, info32);
        // Open, a decimal, listed only so the property is known but excluded: with IgnoreCondition
        // Always and no getter or setter, it is never written and is never assigned on read.
        var info33 = new JsonPropertyInfoValues<decimal>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Hub.ItemRow),
            Converter = null,
            Getter = null,
            Setter = null,
            IgnoreCondition = JsonIgnoreCondition.Always,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Open",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.ItemRow).GetProperty("Open", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(decimal), global::System.Array.Empty<global::System.Type>(), null),
        };
        // Last slot, index 33, matching the array length of 34.
        properties[33] = JsonMetadataServices.CreatePropertyInfo(options, info33);
        // Every index 0 through 33 has been filled, so the returned array holds no null entries,
        // and its order is the member order of written JSON.
        return properties;
    }
}
