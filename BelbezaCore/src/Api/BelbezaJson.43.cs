/*
 * Describes the PizzaComboSlot record to System.Text.Json inside the BelbezaJson context, and
 * writes it to JSON directly. PizzaComboSlotPropInit builds per-property metadata with getters for
 * all ten properties. Nine of those setters throw, so reading JSON fills a slot through the nine
 * constructor parameters described by PizzaComboSlotCtorParamInit. PizzaComboSlotSerializeHandler
 * writes a slot straight to a Utf8JsonWriter in a fixed member order, using the PropName_ fields
 * for names. The PizzaFlavor accessor resolves its type info from Options on first use and caches
 * it in _PizzaFlavor.
 */
#nullable disable annotations
#nullable enable warnings

namespace Belbeza.Core.Api
{
    public sealed partial class BelbezaJson : System.Text.Json.Serialization.JsonSerializerContext, System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Returns one JsonPropertyInfo per PizzaComboSlot property, indexed 0 to 9 in declaration
        /// order from Position to IsPizza. Each entry pairs a typed getter with either a throwing
        /// setter or no setter, so these descriptors never assign values. The first nine properties
        /// receive their values on read through the matching constructor parameters. IsPizza has no
        /// setter and no constructor parameter, so a JSON IsPizza member has nowhere to go when a
        /// slot is read.
        /// </summary>
        private static System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] PizzaComboSlotPropInit(System.Text.Json.JsonSerializerOptions options)
        {
            // The length of 10 must equal the number of infoN blocks below. Adding a property
            // without growing the array throws IndexOutOfRangeException at the new index; growing
            // it without filling the slot leaves a null entry.
            System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new System.Text.Json.Serialization.Metadata.JsonPropertyInfo[10];
            // Converter and NumberHandling are null here and in every block below, so
            // CreatePropertyInfo takes the int converter and number handling from the options
            // passed in, not from per-property settings.
            System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int> info0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.PizzaComboSlot),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.PizzaComboSlot)obj).Position,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Position",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PizzaComboSlot).GetProperty("Position", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(int), System.Array.Empty<System.Type>(), null)
            };
            // CreatePropertyInfo binds the values to these options; the slot index fixes the order
            // in which the serializer walks the properties.
            properties[0] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
            System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info1 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.PizzaComboSlot),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.PizzaComboSlot)obj).Kind,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Kind",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PizzaComboSlot).GetProperty("Kind", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(string), System.Array.Empty<System.Type>(), null)
            };
            // Kind is the only property here whose nullability flags are set after creation;
            // SizeId, ProductId and Description stay at the library defaults.
            properties[1] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);
            // With both flags false, options that respect nullable annotations reject a null Kind
            // when writing and a JSON null for Kind when reading; under other options the flags
            // have no effect.
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;
            System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info2 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.PizzaComboSlot),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.PizzaComboSlot)obj).SizeId,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "SizeId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PizzaComboSlot).GetProperty("SizeId", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(string), System.Array.Empty<System.Type>(), null)
            };
            properties[2] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);
            // For FlavorKinds the element handling for IReadOnlyList<string> comes from the
            // options, because no converter is given here.
            System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<string>> info3 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.PizzaComboSlot),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.PizzaComboSlot)obj).FlavorKinds,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "FlavorKinds",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PizzaComboSlot).GetProperty("FlavorKinds", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(global::System.Collections.Generic.IReadOnlyList<string>), System.Array.Empty<System.Type>(), null)
            };
            properties[3] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info3);
            System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info4 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.PizzaComboSlot),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.PizzaComboSlot)obj).ProductId,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ProductId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PizzaComboSlot).GetProperty("ProductId", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(string), System.Array.Empty<System.Type>(), null)
            };
            properties[4] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info4);
            System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int> info5 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.PizzaComboSlot),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.PizzaComboSlot)obj).Quantity,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Quantity",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PizzaComboSlot).GetProperty("Quantity", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(int), System.Array.Empty<System.Type>(), null)
            };
            properties[5] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info5);
            System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info6 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.PizzaComboSlot),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.PizzaComboSlot)obj).Description,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Description",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PizzaComboSlot).GetProperty("Description", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(string), System.Array.Empty<System.Type>(), null)
            };
            properties[6] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info6);
            // PriceCents is long?, so null and 0 stay distinct: a slot with no price and a slot
            // priced at zero cents serialize differently.
            System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long?> info7 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.PizzaComboSlot),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.PizzaComboSlot)obj).PriceCents,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "PriceCents",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PizzaComboSlot).GetProperty("PriceCents", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(long?), System.Array.Empty<System.Type>(), null)
            };
            properties[7] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info7);
            System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool> info8 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.PizzaComboSlot),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.PizzaComboSlot)obj).ProductActive,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ProductActive",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PizzaComboSlot).GetProperty("ProductActive", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(bool), System.Array.Empty<System.Type>(), null)
            };
            properties[8] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info8);
            // IsPizza is the one property with Setter null instead of a throwing lambda, which
            // marks it as read-only in the metadata rather than init-only.
            System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool> info9 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.PizzaComboSlot),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.PizzaComboSlot)obj).IsPizza,
                Setter = null,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IsPizza",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PizzaComboSlot).GetProperty("IsPizza", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(bool), System.Array.Empty<System.Type>(), null)
            };
            properties[9] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info9);
            return properties;
        }

        /// <summary>
        /// Writes a slot without going through the per-property metadata. Reference-typed members
        /// whose value is null (Kind, SizeId, FlavorKinds, ProductId, Description) and a null
        /// PriceCents are left out entirely, regardless of any ignore condition on the options.
        /// Position, Quantity, ProductActive and IsPizza are always written. For example, a slot
        /// with Position 2, Kind set, Quantity 1, ProductActive true and everything else null
        /// produces an object with five members: position, kind, quantity, productActive and
        /// isPizza.
        /// </summary>
        private void PizzaComboSlotSerializeHandler(System.Text.Json.Utf8JsonWriter writer, global::Belbeza.Core.Api.PizzaComboSlot? value)
        {
            // A null slot becomes a JSON null literal instead of an object, so callers serializing
            // a list with null entries still get valid JSON.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            // Every path past the null check reaches WriteEndObject below; an early return between
            // the two would leave the writer with an unclosed object.
            writer.WriteStartObject();
            writer.WriteNumber(PropName_position, value.Position);
            // Each property is read once into a local, so the getter runs once and the null test
            // and the write see the same value.
            string? __value_Kind = value.Kind;
            if (__value_Kind != null)
            {
                writer.WriteString(PropName_kind, __value_Kind);
            }

            string? __value_SizeId = value.SizeId;
            if (__value_SizeId != null)
            {
                writer.WriteString(PropName_sizeId, __value_SizeId);
            }

            global::System.Collections.Generic.IReadOnlyList<string>? __value_FlavorKinds = value.FlavorKinds;
            if (__value_FlavorKinds != null)
            {
                // The member name is written first, then IReadOnlyListStringSerializeHandler
                // writes the array value that belongs to it.
                writer.WritePropertyName(PropName_flavorKinds);
                IReadOnlyListStringSerializeHandler(writer, __value_FlavorKinds);
            }

            string? __value_ProductId = value.ProductId;
            if (__value_ProductId != null)
            {
                writer.WriteString(PropName_productId, __value_ProductId);
            }

            // Quantity is an int, so it has no null case and is written even when it is 0.
            writer.WriteNumber(PropName_quantity, value.Quantity);
            string? __value_Description = value.Description;
            if (__value_Description != null)
            {
                writer.WriteString(PropName_description, __value_Description);
            }

            long? __value_PriceCents = value.PriceCents;
            if (__value_PriceCents != null)
            {
                writer.WritePropertyName(PropName_priceCents);
                // The value is known to be non-null here, so serializing through the NullableInt64
                // type info emits a plain number, e.g. 1250 for a price of 1250 cents.
                System.Text.Json.JsonSerializer.Serialize(writer, __value_PriceCents, NullableInt64);
            }

            // Both booleans are always written; IsPizza is emitted on output even though reading
            // JSON cannot set it.
            writer.WriteBoolean(PropName_productActive, value.ProductActive);
            writer.WriteBoolean(PropName_isPizza, value.IsPizza);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the nine constructor parameters, in signature order, that the deserializer
        /// fills from matching JSON members before calling the constructor. IsPizza has no entry,
        /// so it is never taken from JSON. Position and Kind have no default; when either is
        /// missing, the options decide whether reading throws or falls back to 0 or null. The other
        /// seven use their declared defaults, notably Quantity 1 and ProductActive true, so a JSON
        /// object without those members yields a slot with quantity 1 that is active, not 0 and
        /// false.
        /// </summary>
        private static System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] PizzaComboSlotCtorParamInit() => [
            new()
            {
                // Each Position value must match the parameter's index in the real constructor
                // signature; a mismatch passes values to the wrong arguments or fails when the
                // constructor is bound.
                Name = "Position",
                ParameterType = typeof(int),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "Kind",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "SizeId",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = true,
                DefaultValue = null,
                IsNullable = true
            },
            new()
            {
                Name = "FlavorKinds",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<string>),
                Position = 3,
                HasDefaultValue = true,
                DefaultValue = null,
                IsNullable = true
            },
            new()
            {
                Name = "ProductId",
                ParameterType = typeof(string),
                Position = 4,
                HasDefaultValue = true,
                DefaultValue = null,
                IsNullable = true
            },
            new()
            {
                Name = "Quantity",
                ParameterType = typeof(int),
                Position = 5,
                HasDefaultValue = true,
                DefaultValue = 1,
                IsNullable = false
            },
            new()
            {
                Name = "Description",
                ParameterType = typeof(string),
                Position = 6,
                HasDefaultValue = true,
                DefaultValue = null,
                IsNullable = true
            },
            new()
            {
                Name = "PriceCents",
                ParameterType = typeof(long?),
                Position = 7,
                HasDefaultValue = true,
                DefaultValue = null,
                IsNullable = true
            },
            new()
            {
                Name = "ProductActive",
                ParameterType = typeof(bool),
                Position = 8,
                HasDefaultValue = true,
                DefaultValue = true,
                IsNullable = false
            }];

        /// <summary>
        /// The <see cref="System.Text.Json.Serialization.Metadata.JsonTypeInfo{T}"/> for <see cref="global::Belbeza.Core.Api.PizzaFlavor" />.
        /// </summary>
        public System.Text.Json.Serialization.Metadata.JsonTypeInfo<PizzaFlavor> PizzaFlavor => _PizzaFlavor ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<PizzaFlavor>)Options.GetTypeInfo(typeof(PizzaFlavor));
    }
}
