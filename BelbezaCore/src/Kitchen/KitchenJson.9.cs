/*
 * Describes two kitchen record types to System.Text.Json without reflection and writes them as
 * JSON through fast paths. For KitchenSettings and KitchenTicketItem, one method builds
 * per-property getter descriptors, constructor parameters carry the values on reads, and a handler
 * writes straight to a Utf8JsonWriter. Create_KitchenTicketItem joins the KitchenTicketItem pieces
 * into one JsonTypeInfo that reads through an eight-argument constructor and writes through
 * KitchenTicketItemSerializeHandler. Property setters always throw, so every read must go through
 * the constructors. Write handlers leave out null optional members instead of writing JSON null,
 * and KitchenTicketItem output calls the KitchenPizzaInfo handler for a nested pizza.
 */
using Belbeza.Core;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
namespace Belbeza.Core.Kitchen
{
    public sealed partial class KitchenJson : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the six property descriptors for KitchenSettings in declaration order, each with
        /// a typed getter and the same throwing setter. Member values on reads are gathered for the
        /// constructor described by KitchenSettingsCtorParamInit, so descriptor names must match
        /// its parameter names for values to reach the object.
        /// </summary>
        private static JsonPropertyInfo[] KitchenSettingsPropInit(JsonSerializerOptions options)
        {
            // The array size must equal the number of descriptors filled below; index 0 to 5
            // follow the property order.
            JsonPropertyInfo[] properties = new JsonPropertyInfo[6];

            // WarnPct is an int read by casting the boxed instance; Converter and NumberHandling
            // left null make the options' defaults apply to it.
            var info0 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(KitchenSettings),
                Converter = null,
                Getter = static obj => ((KitchenSettings)obj).WarnPct,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "WarnPct",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(KitchenSettings).GetProperty("WarnPct",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        Type.DefaultBinder,
                        typeof(int),
                        [],
                        null)!,
            };
            // CreatePropertyInfo binds the value bag to these options, so a descriptor from one
            // options instance is not shared with another.
            properties[0] = JsonMetadataServices.CreatePropertyInfo<int>(options, info0);

            // RecallMinutes mirrors WarnPct: a non-null int with a getter only, written
            // unconditionally by the handler below.
            var info1 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(KitchenSettings),
                Converter = null,
                Getter = static obj => ((KitchenSettings)obj).RecallMinutes,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "RecallMinutes",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(KitchenSettings).GetProperty("RecallMinutes",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        Type.DefaultBinder,
                        typeof(int),
                        [],
                        null)!,
            };
            // Stored at index 1 to keep descriptor order equal to the write order in
            // KitchenSettingsSerializeHandler.
            properties[1] = JsonMetadataServices.CreatePropertyInfo<int>(options, info1);

            // DefaultPrepMinutes is the last of the three int members; like the others it cannot
            // be assigned after construction.
            var info2 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(KitchenSettings),
                Converter = null,
                Getter = static obj => ((KitchenSettings)obj).DefaultPrepMinutes,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DefaultPrepMinutes",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(KitchenSettings).GetProperty("DefaultPrepMinutes",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        Type.DefaultBinder,
                        typeof(int),
                        [],
                        null)!,
            };
            // Index 2 closes the numeric members; the nullable strings and the bool follow.
            properties[2] = JsonMetadataServices.CreatePropertyInfo<int>(options, info2);

            // DefaultSectorId is typed string? here, while the attribute lookup asks for
            // typeof(string), since nullable reference annotations do not change the runtime type.
            var info3 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(KitchenSettings),
                Converter = null,
                Getter = static obj => ((KitchenSettings)obj).DefaultSectorId,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DefaultSectorId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(KitchenSettings).GetProperty("DefaultSectorId",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        Type.DefaultBinder,
                        typeof(string),
                        [],
                        null)!,
            };
            // No IsGetNullable or IsSetNullable change is made here, so null is accepted in both
            // directions for this member.
            properties[3] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info3);

            // PrintEnabled is a plain bool; the constructor metadata gives it a default of true
            // when the member is absent.
            var info4 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(KitchenSettings),
                Converter = null,
                Getter = static obj => ((KitchenSettings)obj).PrintEnabled,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "PrintEnabled",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(KitchenSettings).GetProperty("PrintEnabled",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        Type.DefaultBinder,
                        typeof(bool),
                        [],
                        null)!,
            };
            // Index 4 holds the bool descriptor, matching constructor position 4.
            properties[4] = JsonMetadataServices.CreatePropertyInfo<bool>(options, info4);

            // MigratedAt is held as a string?, not a date type, so any text passes through without
            // parsing.
            var info5 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(KitchenSettings),
                Converter = null,
                Getter = static obj => ((KitchenSettings)obj).MigratedAt,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "MigratedAt",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(KitchenSettings).GetProperty("MigratedAt",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        Type.DefaultBinder,
                        typeof(string),
                        [],
                        null)!,
            };
            // The final slot; the array has no gaps, so every index 0 to 5 is non-null when
            // returned.
            properties[5] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info5);
            // Returned fresh on each call; the caller decides how often this runs.
            return properties;
        }

        /// <summary>
        /// Writes KitchenSettings as one JSON object without going through the property
        /// descriptors. With WarnPct 80, RecallMinutes 5, DefaultPrepMinutes 12, DefaultSectorId
        /// null, PrintEnabled true and MigratedAt null, the object holds four members: the three
        /// ints and the bool.
        /// </summary>
        private void KitchenSettingsSerializeHandler(Utf8JsonWriter writer, KitchenSettings? value)
        {
            // A null instance becomes the literal null instead of an empty object, so the caller
            // sees the difference on the way back in.
            if (value is null)
            {
                writer.WriteNullValue();
                // Returning here keeps WriteStartObject from running for a null value, which would
                // leave an unbalanced object.
                return;
            }

            writer.WriteStartObject();
            // The three ints are always written, even when zero, because an int cannot be null.
            writer.WriteNumber(PropName_warnPct, value.WarnPct);
            writer.WriteNumber(PropName_recallMinutes, value.RecallMinutes);
            writer.WriteNumber(PropName_defaultPrepMinutes, value.DefaultPrepMinutes);
            // Reading into a local makes the null test and the write use one value.
            string? defaultSectorIdValue = value.DefaultSectorId;
            // A null sector id is left out of the output entirely; on reading, its absence yields
            // the constructor default of null, so the round trip holds.
            if (defaultSectorIdValue != null)
            {
                writer.WriteString(PropName_defaultSectorId, defaultSectorIdValue);
            }

            // PrintEnabled is always written, so a false value is never replaced by the
            // constructor default of true when read back.
            writer.WriteBoolean(PropName_printEnabled, value.PrintEnabled);
            string? migratedAtValue = value.MigratedAt;
            // Same omission rule as DefaultSectorId: absent on output when null.
            if (migratedAtValue != null)
            {
                writer.WriteString(PropName_migratedAt, migratedAtValue);
            }

            // Closes the object opened above; every path that reaches here wrote exactly one
            // start.
            writer.WriteEndObject();
        }
        
        /// <summary>
        /// Lists the KitchenSettings constructor parameters by position so the deserializer can
        /// fill an argument array and call the constructor. Positions must match the real
        /// constructor order, because values are placed by Position, not by name.
        /// </summary>
        private static JsonParameterInfoValues[]? KitchenSettingsCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                // WarnPct, RecallMinutes and DefaultPrepMinutes have HasDefaultValue false;
                // DefaultSectorId and MigratedAt default to null and PrintEnabled to true. A JSON
                // object with no PrintEnabled member therefore builds a settings object with
                // PrintEnabled true, not false.
                Name = "WarnPct",
                ParameterType = typeof(int),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new JsonParameterInfoValues
            {
                Name = "RecallMinutes",
                ParameterType = typeof(int),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new JsonParameterInfoValues
            {
                Name = "DefaultPrepMinutes",
                ParameterType = typeof(int),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new JsonParameterInfoValues
            {
                Name = "DefaultSectorId",
                ParameterType = typeof(string),
                Position = 3,
                HasDefaultValue = true,
                DefaultValue = null,
                IsNullable = true,
            },
            new JsonParameterInfoValues
            {
                Name = "PrintEnabled",
                ParameterType = typeof(bool),
                Position = 4,
                HasDefaultValue = true,
                DefaultValue = true,
                IsNullable = false,
            },
            new JsonParameterInfoValues
            {
                Name = "MigratedAt",
                ParameterType = typeof(string),
                Position = 5,
                HasDefaultValue = true,
                DefaultValue = null,
                IsNullable = true,
            },
        };

        /// <summary>
        /// The JsonTypeInfo for Belbeza.Core.Kitchen.KitchenTicketItem.
        /// </summary>
        public JsonTypeInfo<KitchenTicketItem> KitchenTicketItem => _KitchenTicketItem ??= (JsonTypeInfo<KitchenTicketItem>)Options.GetTypeInfo(typeof(KitchenTicketItem));

        /// <summary>
        /// Produces the type info for KitchenTicketItem when the options ask this context for it.
        /// If the options hold a converter for the type, that converter's type info is kept and the
        /// object metadata below is skipped.
        /// </summary>
        private JsonTypeInfo<KitchenTicketItem> Create_KitchenTicketItem(JsonSerializerOptions options)
        {
            // A converter registered in the options takes precedence, so the constructor and
            // handler below are not used for this type in that case.
            if (!TryGetTypeInfoForRuntimeCustomConverter<KitchenTicketItem>(options, out JsonTypeInfo<KitchenTicketItem> jsonTypeInfo))
            {
                // ObjectCreator is null because the type has no parameterless path here; all reads
                // go through ObjectWithParameterizedConstructorCreator.
                var objectInfo = new JsonObjectInfoValues<KitchenTicketItem>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new KitchenTicketItem((string)args[0], (decimal)args[1], (string)args[2], (string)args[3], (string?)args[4], (KitchenPizzaInfo?)args[5], (decimal?)args[6], (string?)args[7]),
                    PropertyMetadataInitializer = _ => KitchenTicketItemPropInit(options),
                    ConstructorParameterMetadataInitializer = KitchenTicketItemCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(KitchenTicketItem).GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        Type.DefaultBinder,
                        [typeof(string), typeof(decimal), typeof(string), typeof(string), typeof(string), typeof(KitchenPizzaInfo), typeof(decimal?), typeof(string)],
                        null)!,
                    SerializeHandler = KitchenTicketItemSerializeHandler
                };

                // CreateObjectInfo combines creator, property initializer, parameter initializer
                // and SerializeHandler into one type info bound to these options.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<KitchenTicketItem>(options, objectInfo);
                // Null NumberHandling means the options' number handling applies to this type, for
                // example to Quantity and CanceledQty.
                jsonTypeInfo.NumberHandling = null;
            }

            // Set on both branches so the type info is marked as coming from this context, even
            // when it came from a runtime converter.
            jsonTypeInfo.OriginatingResolver = this;
            // The caller caches this result, so this method runs once per options instance for the
            // type.
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds the eight KitchenTicketItem property descriptors. Order here is Id, Quantity,
        /// Description, Note, ComboName, Pizza, CanceledQty, Reason, the same as the write order in
        /// KitchenTicketItemSerializeHandler and the argument order in the constructor lambda
        /// above.
        /// </summary>
        private static JsonPropertyInfo[] KitchenTicketItemPropInit(JsonSerializerOptions options)
        {
            // Eight slots, one per descriptor filled below; index i matches constructor argument
            // i.
            JsonPropertyInfo[] properties = new JsonPropertyInfo[8];

            // Id is a non-nullable string, so its descriptor is typed string, not string?.
            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(KitchenTicketItem),
                Converter = null,
                Getter = static obj => ((KitchenTicketItem)obj).Id,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Id",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(KitchenTicketItem).GetProperty("Id",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        Type.DefaultBinder,
                        typeof(string),
                        [],
                        null)!,
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            // With these two flags false, options that respect nullable annotations reject a null
            // Id on read or write; with default options null still passes.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            // Quantity is a decimal, so fractional amounts such as 0.5 survive the round trip.
            var info1 = new JsonPropertyInfoValues<decimal>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(KitchenTicketItem),
                Converter = null,
                Getter = static obj => ((KitchenTicketItem)obj).Quantity,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Quantity",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(KitchenTicketItem).GetProperty("Quantity",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        Type.DefaultBinder,
                        typeof(decimal),
                        [],
                        null)!,
            };
            // No nullability flags are set for value types; a decimal cannot be null.
            properties[1] = JsonMetadataServices.CreatePropertyInfo<decimal>(options, info1);

            // Description, like Id, is declared non-nullable and gets the same two flags after
            // creation.
            var info2 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(KitchenTicketItem),
                Converter = null,
                Getter = static obj => ((KitchenTicketItem)obj).Description,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Description",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(KitchenTicketItem).GetProperty("Description",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        Type.DefaultBinder,
                        typeof(string),
                        [],
                        null)!,
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo<string>(options, info2);
            // Same rule as Id: null Description rejected only when the options respect nullable
            // annotations.
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;

            // Note is string?, left with default nullability flags, so null is allowed.
            var info3 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(KitchenTicketItem),
                Converter = null,
                Getter = static obj => ((KitchenTicketItem)obj).Note,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Note",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(KitchenTicketItem).GetProperty("Note",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        Type.DefaultBinder,
                        typeof(string),
                        [],
                        null)!,
            };
            // Index 3 matches constructor argument 3, cast as (string) in the creator lambda.
            properties[3] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info3);

            // ComboName is an optional string; the write handler leaves it out when null.
            var info4 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(KitchenTicketItem),
                Converter = null,
                Getter = static obj => ((KitchenTicketItem)obj).ComboName,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ComboName",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(KitchenTicketItem).GetProperty("ComboName",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        Type.DefaultBinder,
                        typeof(string),
                        [],
                        null)!,
            };
            // Index 4 matches the (string?) cast of args[4].
            properties[4] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info4);

            // Pizza holds nested KitchenPizzaInfo data; reading it uses the type info the options
            // return for KitchenPizzaInfo.
            var info5 = new JsonPropertyInfoValues<KitchenPizzaInfo?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(KitchenTicketItem),
                Converter = null,
                Getter = static obj => ((KitchenTicketItem)obj).Pizza,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Pizza",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(KitchenTicketItem).GetProperty("Pizza",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        Type.DefaultBinder,
                        typeof(KitchenPizzaInfo),
                        [],
                        null)!,
            };
            // Index 5 matches the (KitchenPizzaInfo?) cast of args[5].
            properties[5] = JsonMetadataServices.CreatePropertyInfo<KitchenPizzaInfo?>(options, info5);

            // CanceledQty is decimal?, so the descriptor type and attribute lookup both use
            // Nullable<decimal>.
            var info6 = new JsonPropertyInfoValues<decimal?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(KitchenTicketItem),
                Converter = null,
                Getter = static obj => ((KitchenTicketItem)obj).CanceledQty,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "CanceledQty",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(KitchenTicketItem).GetProperty("CanceledQty",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        Type.DefaultBinder,
                        typeof(decimal?),
                        [],
                        null)!,
            };
            // Index 6 matches the (decimal?) cast of args[6].
            properties[6] = JsonMetadataServices.CreatePropertyInfo<decimal?>(options, info6);

            // Reason is the last optional string, paired with CanceledQty only by position in the
            // output.
            var info7 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(KitchenTicketItem),
                Converter = null,
                Getter = static obj => ((KitchenTicketItem)obj).Reason,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Reason",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(KitchenTicketItem).GetProperty("Reason",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        Type.DefaultBinder,
                        typeof(string),
                        [],
                        null)!,
            };
            // Last slot; all eight indices are filled before return.
            properties[7] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info7);
            return properties;
        }

        /// <summary>
        /// Writes a KitchenTicketItem as one JSON object. Only Quantity is written unconditionally;
        /// every reference or nullable member is skipped when null. An item with Id "a1", Quantity
        /// 2, Description "Soup" and CanceledQty 1 yields id, quantity, description and
        /// canceledQty, and nothing for Note, ComboName, Pizza or Reason.
        /// </summary>
        private void KitchenTicketItemSerializeHandler(Utf8JsonWriter writer, KitchenTicketItem? value)
        {
            // A null item is written as JSON null, which lets lists of items hold null entries.
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            // Members are written in the same order as the property descriptors.
            writer.WriteStartObject();
            string? idValue = value.Id;
            // Id is declared non-nullable yet still checked, so a null Id is left out of the
            // output instead of written as null.
            if (idValue != null)
            {
                writer.WriteString(PropName_id, idValue);
            }

            // Quantity has no null state and is always present.
            writer.WriteNumber(PropName_quantity, value.Quantity);
            string? descriptionValue = value.Description;
            // Description gets the same null check as Id and is dropped when null.
            if (descriptionValue != null)
            {
                writer.WriteString(PropName_description, descriptionValue);
            }

            string? noteValue = value.Note;
            // Note is written only when set.
            if (noteValue != null)
            {
                writer.WriteString(PropName_note, noteValue);
            }

            string? comboNameValue = value.ComboName;
            // ComboName is written only when set.
            if (comboNameValue != null)
            {
                writer.WriteString(PropName_comboName, comboNameValue);
            }

            KitchenPizzaInfo? pizzaValue = value.Pizza;
            // A null pizza writes nothing, not a name followed by null.
            if (pizzaValue != null)
            {
                // The name must be written first, since the nested handler then writes a bare
                // value or object and needs a pending property.
                writer.WritePropertyName(PropName_pizza);
                // Calling the nested handler directly keeps the pizza on the same fast path
                // instead of going through the serializer.
                KitchenPizzaInfoSerializeHandler(writer, pizzaValue);
            }

            decimal? canceledQtyValue = value.CanceledQty;
            // HasValue false means the member is omitted; a zero value still counts as present and
            // is written.
            if (canceledQtyValue != null)
            {
                writer.WritePropertyName(PropName_canceledQty);
                // Passing the decimal? through JsonSerializer with the NullableDecimal type info
                // lets the options' converters and number handling shape the number.
                JsonSerializer.Serialize(writer, canceledQtyValue, NullableDecimal);
            }

            string? reasonValue = value.Reason;
            // Reason is written only when set.
            if (reasonValue != null)
            {
                writer.WriteString(PropName_reason, reasonValue);
            }

            // Closes the object; every non-null path writes exactly one start and one end.
            writer.WriteEndObject();
        }
    }
}
