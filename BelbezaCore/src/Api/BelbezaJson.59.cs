/*
 * Supplies System.Text.Json metadata for PurchaseItemInput, PurchaseItemPreview and PurchasePage,
 * with warning suppressions for the nullable and trimming diagnostics this code would otherwise
 * raise. For each type the metadata includes property descriptors, constructor-parameter
 * descriptors and a handler that writes the object straight to a Utf8JsonWriter. Public
 * JsonTypeInfo getters resolve through Options.GetTypeInfo once and cache the result in a backing
 * field. The Create_ methods build the object metadata unless the options supply a custom
 * converter. Reads go through the parameterized constructor because every property setter throws.
 */
#pragma warning disable CS0219, CS8601, CS8602, CS8604, CS8618, IL3050, IL2026

namespace Belbeza.Core.Api
{
    using global::System;
    using global::System.Buffers;
    using global::System.Collections.Generic;
    using global::System.Reflection;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;

    public sealed partial class BelbezaJson : JsonSerializerContext
    {
        /// <summary>
        /// Builds the four property descriptors in the order ProductId, Quantity, UnitCostCents,
        /// DiscountCents, the same order as the constructor parameter positions 0 to 3. It is
        /// called with the options the type info is being built for, so each descriptor is bound to
        /// those options.
        /// </summary>
        private static JsonPropertyInfo[] PurchaseItemInputPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[4];

            // The setter only throws because the property is init-only; on read, the value reaches
            // the object through the constructor parameter of the same name, so this setter is
            // never the path that fills it.
            JsonPropertyInfoValues<string> info0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.PurchaseItemInput),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.PurchaseItemInput)obj).ProductId,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ProductId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PurchaseItemInput).GetProperty("ProductId", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(string), types: [], modifiers: null),
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            // ProductId is declared as a non-nullable string. When the options respect nullable
            // annotations, a null value on write or a JSON null on read raises a JsonException
            // instead of passing through.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            // Quantity is a double, so fractional amounts such as 1.5 are kept. As a value type it
            // needs no nullability flags.
            JsonPropertyInfoValues<double> info1 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.PurchaseItemInput),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.PurchaseItemInput)obj).Quantity,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Quantity",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PurchaseItemInput).GetProperty("Quantity", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(double), types: [], modifiers: null),
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            // Money is carried as whole cents in a long, so 12.50 travels as 1250 with no
            // floating-point rounding.
            JsonPropertyInfoValues<long> info2 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.PurchaseItemInput),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.PurchaseItemInput)obj).UnitCostCents,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "UnitCostCents",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PurchaseItemInput).GetProperty("UnitCostCents", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(long), types: [], modifiers: null),
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            JsonPropertyInfoValues<long> info3 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.PurchaseItemInput),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.PurchaseItemInput)obj).DiscountCents,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "DiscountCents",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PurchaseItemInput).GetProperty("DiscountCents", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(long), types: [], modifiers: null),
            };

            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);

            return properties;
        }

        /// <summary>
        /// Writes the object directly without going through the property descriptors. The encoded
        /// names come from shared PropName_ fields; PropName_quantity is reused by the preview
        /// handler. For ProductId "A1", Quantity 2, UnitCostCents 150 and DiscountCents 0, it
        /// writes four members in that order.
        /// </summary>
        private void PurchaseItemInputSerializeHandler(Utf8JsonWriter writer, global::Belbeza.Core.Api.PurchaseItemInput? value)
        {
            // A null instance becomes the JSON literal null rather than an empty object.
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            string? productIdValue = value.ProductId;
            // A null ProductId leaves its member out entirely, so the object then has only the
            // three numeric members.
            if (productIdValue is not null)
            {
                writer.WriteString(PropName_productId, productIdValue);
            }

            // Numeric members are always written, including zeros, so a discount of 0 still
            // appears in the output.
            writer.WriteNumber(PropName_quantity, value.Quantity);
            writer.WriteNumber(PropName_unitCostCents, value.UnitCostCents);
            writer.WriteNumber(PropName_discountCents, value.DiscountCents);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the constructor parameters, which are matched to JSON members by name; the
        /// serializer does this matching case-insensitively. None has a default, so unless the
        /// options require constructor parameters, a missing member yields null for ProductId or 0
        /// for the numbers.
        /// </summary>
        private static JsonParameterInfoValues[] PurchaseItemInputCtorParamInit() => [
            new()
            {
                Name = "ProductId",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Quantity",
                ParameterType = typeof(double),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "UnitCostCents",
                ParameterType = typeof(long),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "DiscountCents",
                ParameterType = typeof(long),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
        ];

        /// <summary>
        /// Resolves the type info through the options on first access and keeps it in the backing
        /// field. There is no locking, so concurrent first calls may each resolve it, and whichever
        /// assignment runs last is kept.
        /// </summary>
        public JsonTypeInfo<global::Belbeza.Core.Api.PurchaseItemPreview> PurchaseItemPreview
        {
            get => _PurchaseItemPreview ?? (_PurchaseItemPreview = (JsonTypeInfo<global::Belbeza.Core.Api.PurchaseItemPreview>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.PurchaseItemPreview)));
        }

        /// <summary>
        /// If the options hold a converter for PurchaseItemPreview, the type info from that
        /// converter is used as it is. Otherwise object metadata is built from the constructor,
        /// property and parameter initializers below. OriginatingResolver is set on both paths so
        /// the info is tied to this context.
        /// </summary>
        private JsonTypeInfo<global::Belbeza.Core.Api.PurchaseItemPreview> Create_PurchaseItemPreview(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Api.PurchaseItemPreview>(options, out JsonTypeInfo<global::Belbeza.Core.Api.PurchaseItemPreview> objectInfo))
            {
                // Property and parameter metadata are supplied as delegates, so they are built
                // only when the serializer first needs them.
                JsonObjectInfoValues<global::Belbeza.Core.Api.PurchaseItemPreview> objectInfo0 = new()
                {
                    ObjectWithParameterizedConstructorCreator = new Func<object[], global::Belbeza.Core.Api.PurchaseItemPreview>(static args => new global::Belbeza.Core.Api.PurchaseItemPreview((string)args[0], (double)args[1])),
                    PropertyMetadataInitializer = _ => PurchaseItemPreviewPropInit(options),
                    ConstructorParameterMetadataInitializer = PurchaseItemPreviewCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PurchaseItemPreview).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, [typeof(string), typeof(double)], modifiers: null),
                    SerializeHandler = PurchaseItemPreviewSerializeHandler
                };

                objectInfo = JsonMetadataServices.CreateObjectInfo<global::Belbeza.Core.Api.PurchaseItemPreview>(options, objectInfo0);
                // A default value leaves number handling without a type-level override, so the
                // setting in the options applies.
                objectInfo.NumberHandling = default;
            }

            objectInfo.OriginatingResolver = this;
            return objectInfo;
        }

        /// <summary>
        /// Builds the Description and Quantity descriptors in constructor-position order;
        /// Description carries the same non-nullable flags as ProductId above.
        /// </summary>
        private static JsonPropertyInfo[] PurchaseItemPreviewPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[2];

            JsonPropertyInfoValues<string> info0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.PurchaseItemPreview),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.PurchaseItemPreview)obj).Description,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Description",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PurchaseItemPreview).GetProperty("Description", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(string), types: [], modifiers: null),
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            JsonPropertyInfoValues<double> info1 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.PurchaseItemPreview),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.PurchaseItemPreview)obj).Quantity,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Quantity",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PurchaseItemPreview).GetProperty("Quantity", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(double), types: [], modifiers: null),
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            return properties;
        }

        /// <summary>
        /// Writes the same way as the PurchaseItemInput handler: null becomes the JSON null
        /// literal, and a null Description is omitted, leaving only Quantity.
        /// </summary>
        private void PurchaseItemPreviewSerializeHandler(Utf8JsonWriter writer, global::Belbeza.Core.Api.PurchaseItemPreview? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            string? descriptionValue = value.Description;
            if (descriptionValue is not null)
            {
                writer.WriteString(PropName_description, descriptionValue);
            }

            writer.WriteNumber(PropName_quantity, value.Quantity);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Gives Description position 0 and Quantity position 1, the indices the preview's
        /// constructor delegate reads from the args array.
        /// </summary>
        private static JsonParameterInfoValues[] PurchaseItemPreviewCtorParamInit() => [
            new()
            {
                Name = "Description",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Quantity",
                ParameterType = typeof(double),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
        ];

        /// <summary>
        /// Cached in the same lazy way as the PurchaseItemPreview getter.
        /// </summary>
        public JsonTypeInfo<global::Belbeza.Core.Api.PurchasePage> PurchasePage
        {
            get => _PurchasePage ?? (_PurchasePage = (JsonTypeInfo<global::Belbeza.Core.Api.PurchasePage>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.PurchasePage)));
        }

        /// <summary>
        /// Follows the same converter-or-metadata path as Create_PurchaseItemPreview, but with a
        /// three-argument constructor of a row list, a string and a SaleSummary. The rows and
        /// summary are nested objects, so their own type infos handle them.
        /// </summary>
        private JsonTypeInfo<global::Belbeza.Core.Api.PurchasePage> Create_PurchasePage(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Api.PurchasePage>(options, out JsonTypeInfo<global::Belbeza.Core.Api.PurchasePage> objectInfo))
            {
                JsonObjectInfoValues<global::Belbeza.Core.Api.PurchasePage> objectInfo0 = new()
                {
                    ObjectWithParameterizedConstructorCreator = new Func<object[], global::Belbeza.Core.Api.PurchasePage>(static args => new global::Belbeza.Core.Api.PurchasePage((global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.PurchaseRow>)args[0], (string)args[1], (global::Belbeza.Core.Api.SaleSummary)args[2])),
                    PropertyMetadataInitializer = _ => PurchasePagePropInit(options),
                    ConstructorParameterMetadataInitializer = PurchasePageCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PurchasePage).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, [typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.PurchaseRow>), typeof(string), typeof(global::Belbeza.Core.Api.SaleSummary)], modifiers: null),
                    SerializeHandler = PurchasePageSerializeHandler
                };

                objectInfo = JsonMetadataServices.CreateObjectInfo<global::Belbeza.Core.Api.PurchasePage>(options, objectInfo0);
                objectInfo.NumberHandling = default;
            }

            // Stamping the resolver here, after either branch, covers converter-backed info as
            // well as the info built above.
            objectInfo.OriginatingResolver = this;
            return objectInfo;
        }
    }
}
