#pragma warning disable CS8765
#pragma warning disable SYSLIB1223, SYSLIB1224

namespace Belbeza.Core.Hub
{
    internal sealed partial class HubKitchenJson : global::System.Text.Json.Serialization.JsonSerializerContext
    {
        /// <summary>
        /// Takes the options that every descriptor is bound to, so naming policy, number handling
        /// and converter lookup all come from that one instance. It returns a new array on each
        /// call and keeps no state. The caller decides when to run it and whether to cache the
        /// result.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] KJobRowPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The length must equal the number of descriptors assigned below, 21 with indices 0
            // through 20. Adding a property without growing this array throws
            // IndexOutOfRangeException. Growing it without filling the new slot leaves a null
            // entry.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[21];

            // Index 0 is the row identifier string. Converter is null here and throughout, so the
            // converter for the property type is resolved from the options. JsonPropertyName is
            // also null, so the JSON key is "Id" passed through the options' naming policy, if one
            // is set. With no policy, {"Id":"a1"} sets Id to "a1". A key "id" matches only when
            // case-insensitive matching is enabled.
            var info0 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).Id,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).Id = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Id",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("Id", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            });
            // Marks the getter as non-nullable. When the options respect nullable annotations,
            // serializing a row whose Id is null throws instead of writing "Id":null.
            info0.IsGetNullable = false;
            // Marks the setter as non-nullable. Under the same option, reading "Id":null throws
            // instead of storing null. Without that option, the null is stored, because the value!
            // in the setter only silences the compiler and does no check at run time.
            info0.IsSetNullable = false;
            // The slot index sets the order in which the properties are written, so the JSON
            // output follows Id, OrderId, SectorId and so on down the array.
            properties[0] = info0;

            // Index 1 is a string with the same shape as Id. The AttributeProviderFactory lambda
            // finds the CLR property by name, string type and an empty index-parameter list, so
            // attributes on it can be read lazily. Renaming the property without updating the
            // string here makes that lookup return null.
            var info1 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).OrderId,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).OrderId = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "OrderId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("OrderId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            });
            // Same non-nullable rule as Id: null is refused in both directions only when nullable
            // annotations are respected.
            info1.IsGetNullable = false;
            info1.IsSetNullable = false;
            properties[1] = info1;

            // Index 2 is a non-nullable string. It is mapped by its declared name unless the
            // options apply a naming policy.
            var info2 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).SectorId,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).SectorId = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "SectorId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("SectorId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            });
            // Same nullability rule as the strings above it.
            info2.IsGetNullable = false;
            info2.IsSetNullable = false;
            properties[2] = info2;

            // Index 3 is another non-nullable string, read and written as is, with no trimming or
            // validation in this descriptor.
            var info3 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).PrinterId,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).PrinterId = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "PrinterId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("PrinterId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            });
            info3.IsGetNullable = false;
            info3.IsSetNullable = false;
            properties[3] = info3;

            // Index 4 is a non-nullable string with the same getter and setter pattern. The setter
            // casts the object to KJobRow, so the descriptor only works on instances of that type.
            var info4 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).DeviceId,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).DeviceId = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DeviceId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("DeviceId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            });
            info4.IsGetNullable = false;
            info4.IsSetNullable = false;
            properties[4] = info4;

            // Index 5 is stored as a plain string, so any text in the JSON is accepted. No set of
            // allowed values is enforced here.
            var info5 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).Kind,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).Kind = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Kind",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("Kind", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            });
            info5.IsGetNullable = false;
            info5.IsSetNullable = false;
            properties[5] = info5;

            // Index 6 is an int. NumberHandling is null, so the options decide whether quoted
            // numbers such as "2" are allowed. By default only a bare number like 2 is read. A
            // value outside the int range, or a fraction such as 2.5, fails to deserialize.
            var info6 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).Copies,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).Copies = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Copies",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("Copies", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            });
            // Value-type properties get no nullability flags. A JSON null for Copies fails to
            // deserialize because int cannot hold null.
            properties[6] = info6;

            // Index 7 holds a mutable JsonObject. A JSON object such as {"lines":[...]} is read
            // into a node tree as is, while an array or scalar in this slot fails to read. Because
            // the getter returns the live node, callers that change it change the row.
            var info7 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Text.Json.Nodes.JsonObject>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).Payload,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).Payload = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Payload",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("Payload", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Text.Json.Nodes.JsonObject), global::System.Array.Empty<global::System.Type>(), null),
            });
            // Non-nullable like the strings. Under respected annotations, "Payload":null is
            // refused on read, and a row with no payload is refused on write.
            info7.IsGetNullable = false;
            info7.IsSetNullable = false;
            properties[7] = info7;

            // Index 8 is another free-form string, non-nullable under the same rules. Its content
            // is not constrained by this descriptor.
            var info8 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).Status,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).Status = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Status",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("Status", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            });
            // Same nullability handling as the other required strings.
            info8.IsGetNullable = false;
            info8.IsSetNullable = false;
            properties[8] = info8;

            // Index 9 is an int read with the same number rules as Copies. A JSON value of 3 sets
            // Attempts to 3, and "3" in quotes is rejected unless the options allow reading
            // numbers from strings.
            var info9 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).Attempts,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).Attempts = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Attempts",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("Attempts", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            });
            // No nullability flags, since int is a value type and null cannot reach it.
            properties[9] = info9;

            // Index 10 is a nullable DateTimeOffset. "ClaimedAt":null, or a missing key, leaves it
            // null. A string such as "2020-01-01T10:00:00+02:00" is parsed with its offset kept.
            // Text that is not in ISO 8601 form fails to read.
            var info10 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.DateTimeOffset?>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).ClaimedAt,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).ClaimedAt = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ClaimedAt",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("ClaimedAt", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.DateTimeOffset?), global::System.Array.Empty<global::System.Type>(), null),
            });
            // There are no nullability flags for this slot, because the nullable type already
            // allows null on both read and write.
            properties[10] = info10;

            // Index 11 is a string that, unlike indices 0 to 8, gets no nullability flags. It
            // keeps the default, so null is accepted on read and written as "ClaimedBy":null even
            // when annotations are respected.
            var info11 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).ClaimedBy,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).ClaimedBy = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ClaimedBy",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("ClaimedBy", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            });
            // Slot 11 is kept in declaration order after ClaimedAt.
            properties[11] = info11;

            // Index 12 is a nullable timestamp with the same parsing and null rules as ClaimedAt.
            // The descriptor neither compares it with the current time nor checks it against
            // ClaimedAt.
            var info12 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.DateTimeOffset?>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).LeaseUntil,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).LeaseUntil = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "LeaseUntil",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("LeaseUntil", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.DateTimeOffset?), global::System.Array.Empty<global::System.Type>(), null),
            });
            properties[12] = info12;

            // Index 13 is another nullable DateTimeOffset. Null and an absent key both leave it
            // unset.
            var info13 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.DateTimeOffset?>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).PrintedAt,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).PrintedAt = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "PrintedAt",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("PrintedAt", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.DateTimeOffset?), global::System.Array.Empty<global::System.Type>(), null),
            });
            properties[13] = info13;

            // Index 14 is a string without nullability flags, so a null value passes in both
            // directions, the same as ClaimedBy.
            var info14 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).Error,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).Error = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Error",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("Error", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            });
            // It sits between PrintedAt and CreatedAt, and that position sets its place in the
            // output.
            properties[14] = info14;

            // Index 15 is a non-nullable DateTimeOffset. "CreatedAt":null fails to deserialize. A
            // missing key leaves whatever value the constructor gave it, which is
            // default(DateTimeOffset) if nothing sets it.
            var info15 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.DateTimeOffset>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).CreatedAt,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).CreatedAt = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "CreatedAt",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("CreatedAt", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.DateTimeOffset), global::System.Array.Empty<global::System.Type>(), null),
            });
            properties[15] = info15;

            // Index 16 is a long. A number above 9223372036854775807 fails to read. Quoted numbers
            // follow the options' number handling, as for the int fields.
            var info16 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).ChangeVersion,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).ChangeVersion = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ChangeVersion",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("ChangeVersion", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
            });
            // Being a value type, it takes no nullability flags. A JSON null here fails to
            // deserialize.
            properties[16] = info16;

            // Index 17 is a bool and accepts only the JSON literals true and false. Values such as
            // "true" in quotes or 1 fail to read.
            var info17 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).HubLocal,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).HubLocal = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "HubLocal",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("HubLocal", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            });
            properties[17] = info17;

            // Index 18 is a string left at default nullability, like ClaimedBy and Error, so null
            // is accepted on both read and write.
            var info18 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).HubAck,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).HubAck = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "HubAck",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("HubAck", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            });
            // Placed directly before the extension-data slot. Its position only affects where it
            // appears in the written output.
            properties[18] = info18;

            // IsExtensionData is true, so on read every JSON member that matches no other property
            // is collected here as a JsonElement. For example, in {"Id":"a1","Tray":"B"}, Tray
            // goes to Extra["Tray"]. On write, each dictionary entry is written back as a
            // top-level member of the row. A type may have only one extension-data property, so
            // marking another one fails when the metadata is configured.
            var info19 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.Dictionary<string, global::System.Text.Json.JsonElement>>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.KJobRow)obj).Extra,
                Setter = static (obj, value) => ((global::Belbeza.Core.Hub.KJobRow)obj).Extra = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = true,
                NumberHandling = null,
                PropertyName = "Extra",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("Extra", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Collections.Generic.Dictionary<string, global::System.Text.Json.JsonElement>), global::System.Array.Empty<global::System.Type>(), null),
            });
            // Slot 19 has no nullability flags. If Extra is null when a row is written, no extra
            // members are emitted.
            properties[19] = info19;

            // Index 20 has IgnoreCondition.Always with null getter and setter. The serializer
            // never reads or writes this property, so its value is never emitted and is never set
            // from JSON. Its AttributeProviderFactory still expects a bool property named "Final"
            // on KJobRow.
            var info20 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.KJobRow),
                Converter = null,
                Getter = null,
                Setter = null,
                IgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.Always,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Final",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.KJobRow).GetProperty("Final", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            });
            // Fills the last of the 21 slots, leaving no null entries in the array.
            properties[20] = info20;

            // Returns the completed array. The caller attaches it to the KJobRow type metadata,
            // and the array order becomes the property order used during serialization.
            return properties;
        }
    }
}
