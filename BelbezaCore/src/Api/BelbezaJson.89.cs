/*
 * Describes to System.Text.Json how to read and write TableStation, TableStationRoute and
 * TableSummary. Property initializers pair each member name with a getter and nullability flags.
 * Constructor-parameter tables tell the deserializer which parsed value goes to which constructor
 * slot, because every setter shown throws. Write handlers put each object straight onto a
 * Utf8JsonWriter. The public type-info properties cache what Options.GetTypeInfo returns, and the
 * Create_ methods build object metadata from the initializers unless a runtime converter takes
 * precedence.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Converters;
using System.Text.Json.Serialization.Metadata;
using Belbeza.Core.Api;
namespace Belbeza.Core.Api
{
#nullable disable annotations // nullable type annotations diagnostics in attributes and nested types ignored in source gen
    public sealed partial class BelbezaJson : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the four property descriptors for TableStation in the order Id, Name, Position,
        /// Routes. Each one is created with the caller's options, so converters and naming policy
        /// on those options apply to it.
        /// </summary>
        private static JsonPropertyInfo[] TableStationPropInit(JsonSerializerOptions options)
        {
            // The array length must equal the number of slots filled below; a slot left unfilled
            // would stay null.
            var properties = new JsonPropertyInfo[4];

            // The getter casts the boxed object to TableStation. The setter throws
            // InvalidOperationException because the property is init-only, so a deserialized value
            // can reach the instance only through the constructor described in
            // TableStationCtorParamInit. The attribute factory looks up the PropertyInfo by
            // reflection only when something asks for attributes.
            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.TableStation),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.TableStation)obj).Id,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Id",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableStation).GetProperty("Id", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            // CreatePropertyInfo combines these values with the options to produce the descriptor
            // the serializer actually uses.
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            // Marks Id as a non-nullable string for reading and writing. When the options respect
            // nullable annotations, a null Id is rejected instead of passing through silently.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            // Name is described the same way as Id: a read-only getter, a throwing setter and a
            // non-nullable string.
            var info1 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.TableStation),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.TableStation)obj).Name,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Name",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableStation).GetProperty("Name", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            // The descriptor goes into slot 1, so Name keeps its place between Id and Position.
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
            // As with Id, these flags make a null Name an error when the options enforce nullable
            // annotations.
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            // Position is an int, and NumberHandling = default leaves number formatting to the
            // options.
            var info2 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.TableStation),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.TableStation)obj).Position,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Position",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableStation).GetProperty("Position", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            // No nullability flags are set here because an int value can never be null.
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            // Routes leaves its nullability flags unset, which matches IsNullable = true for its
            // constructor parameter, so a null list is accepted in both directions.
            var info3 = new JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.TableStationRoute>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.TableStation),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.TableStation)obj).Routes,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Routes",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableStation).GetProperty("Routes", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.TableStationRoute>), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Once this slot is filled, all four entries of the array are in use.
            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);

            return properties;
        }

        /// <summary>
        /// Writes a TableStation directly to the writer without going through the property
        /// descriptors. PropName_id, PropName_name, PropName_position and PropName_routes supply
        /// the property names, so the output order is fixed: id, name, position, routes.
        /// </summary>
        private void TableStationSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Belbeza.Core.Api.TableStation value)
        {
            // A null instance becomes a JSON null literal instead of an empty object.
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            // Every branch below writes only between this start and the matching WriteEndObject,
            // so the object always closes properly.
            writer.WriteStartObject();
            // Each value is read once into a local, so the null check and the write use the same
            // value.
            var __v0 = value.Id;
            // A null Id is left out of the output entirely rather than written as null. For
            // example, Id null, Name "A", Position 3 and Routes null produce an object holding
            // only name and position.
            if (__v0 is not null)
            {
                writer.WriteString(PropName_id, __v0);
            }

            // Name follows the same rule: it is written only when it is not null.
            var __v1 = value.Name;
            if (__v1 is not null)
            {
                writer.WriteString(PropName_name, __v1);
            }

            // Position has no check and is always written, including when it is 0.
            writer.WriteNumber(PropName_position, value.Position);

            // A null Routes list drops the routes property; it does not produce an empty array.
            var __v3 = value.Routes;
            if (__v3 != null)
            {
                // The property name has to be written before the list handler, because that
                // handler writes only the array value.
                writer.WritePropertyName(PropName_routes);
                // IReadOnlyListTableStationRouteSerializeHandler writes the array, presumably one
                // object per route.
                IReadOnlyListTableStationRouteSerializeHandler(writer, __v3);
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Lists the constructor parameters of TableStation. Each Name is matched against the
        /// incoming JSON property names. Each Position is the index at which the parsed value lands
        /// in the args array given to the constructor creator. With HasDefaultValue false, a
        /// missing value receives the type's default unless the options require constructor
        /// parameters.
        /// </summary>
        private static JsonParameterInfoValues[] TableStationCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                // Id is non-nullable, which matches IsSetNullable = false on its property
                // descriptor.
                Name = "Id",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "Name",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "Position",
                ParameterType = typeof(int),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "Routes",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.TableStationRoute>),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true
            }
        };

        /// <summary>
        /// Obtém metadados de serialização de tipo para o tipo fornecido.
        /// </summary>
        public JsonTypeInfo<global::Belbeza.Core.Api.TableStationRoute> TableStationRoute
        {
            // Returns the metadata for TableStationRoute, fetching it on first access and reusing
            // it afterwards.
            get
            {
                // The ??= stores the first result in _TableStationRoute. Going through
                // Options.GetTypeInfo rather than calling Create_TableStationRoute directly lets
                // any resolver configured on the options take part.
                return _TableStationRoute ??= (JsonTypeInfo<global::Belbeza.Core.Api.TableStationRoute>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.TableStationRoute));
            }
        }

        /// <summary>
        /// Produces the TableStationRoute metadata for the given options. A runtime custom
        /// converter is preferred; otherwise object metadata is built from the initializers below.
        /// </summary>
        private JsonTypeInfo<global::Belbeza.Core.Api.TableStationRoute> Create_TableStationRoute(JsonSerializerOptions options)
        {
            // When the options hold a converter for TableStationRoute, this yields type info that
            // wraps that converter, and the object description is skipped.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Api.TableStationRoute>(options, out JsonTypeInfo<global::Belbeza.Core.Api.TableStationRoute> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::Belbeza.Core.Api.TableStationRoute>
                {
                    // ObjectCreator is null, so there is no parameterless path. Instances are
                    // built only by the three-argument constructor, with args[0..2] cast to string
                    // in the order TargetKind, TargetId, Name. That order must agree with the
                    // Position values in TableStationRouteCtorParamInit.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Belbeza.Core.Api.TableStationRoute((string)args[0], (string)args[1], (string)args[2]),
                    PropertyMetadataInitializer = _ => TableStationRoutePropInit(options),
                    ConstructorParameterMetadataInitializer = TableStationRouteCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableStationRoute).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new global::System.Type[] { typeof(string), typeof(string), typeof(string) }, null),
                    SerializeHandler = TableStationRouteSerializeHandler
                };

                // The object info links the lazy property initializer, the constructor table and
                // the write handler into one JsonTypeInfo.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Belbeza.Core.Api.TableStationRoute>(options, objectInfo);
                // A null NumberHandling leaves number handling to the options instead of
                // overriding it for this type.
                jsonTypeInfo.NumberHandling = null;
            }
            // Both branches set the originating resolver, so the returned info is always
            // attributed to this context.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds three property descriptors for TableStationRoute: TargetKind, TargetId and Name,
        /// all strings.
        /// </summary>
        private static JsonPropertyInfo[] TableStationRoutePropInit(JsonSerializerOptions options)
        {
            // The length of 3 matches the three slots filled below.
            var properties = new JsonPropertyInfo[3];

            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.TableStationRoute),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.TableStationRoute)obj).TargetKind,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "TargetKind",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableStationRoute).GetProperty("TargetKind", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Slot 0 holds TargetKind, the first property in metadata order.
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            // TargetKind is treated as non-nullable on both read and write.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            var info1 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.TableStationRoute),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.TableStationRoute)obj).TargetId,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "TargetId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableStationRoute).GetProperty("TargetId", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Slot 1 holds TargetId.
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
            // TargetId gets the same non-nullable treatment as TargetKind.
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            var info2 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.TableStationRoute),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.TableStationRoute)obj).Name,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Name",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableStationRoute).GetProperty("Name", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Slot 2 holds Name, the last of the three properties.
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);
            // Name is also non-nullable, so none of the three route strings is marked as accepting
            // null.
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;

            // The order of the returned array fixes the order in which properties appear in
            // metadata-driven output.
            return properties;
        }

        /// <summary>
        /// Writes a TableStationRoute as an object with targetKind, targetId and name, in that
        /// order.
        /// </summary>
        private void TableStationRouteSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Belbeza.Core.Api.TableStationRoute value)
        {
            // A null route becomes a JSON null, which lets the list handler write a null array
            // entry.
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            // Every member of this type is a string, so each one below is guarded against null.
            writer.WriteStartObject();
            var __v0 = value.TargetKind;
            // A null TargetKind is omitted rather than written as null.
            if (__v0 is not null)
            {
                writer.WriteString(PropName_targetKind, __v0);
            }

            var __v1 = value.TargetId;
            // The same omission applies to TargetId.
            if (__v1 is not null)
            {
                writer.WriteString(PropName_targetId, __v1);
            }

            var __v2 = value.Name;
            // The same omission applies to Name. A route whose three values are all null is
            // written as {}.
            if (__v2 is not null)
            {
                writer.WriteString(PropName_name, __v2);
            }

            // Closes the object opened above; nothing is written after it.
            writer.WriteEndObject();
        }

        /// <summary>
        /// Constructor table for TableStationRoute. Positions 0 to 2 must match the args indices
        /// used by the constructor creator in Create_TableStationRoute.
        /// </summary>
        private static JsonParameterInfoValues[] TableStationRouteCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                // TargetKind goes to args[0] and is flagged non-nullable, like its property
                // descriptor.
                Name = "TargetKind",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "TargetId",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "Name",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            }
        };

        /// <summary>
        /// Obtém metadados de serialização de tipo para o tipo fornecido.
        /// </summary>
        public JsonTypeInfo<global::Belbeza.Core.Api.TableSummary> TableSummary
        {
            // Returns the metadata for TableSummary and caches it after the first access.
            get
            {
                // The cached field is filled once; later reads return the same instance without
                // calling Options.GetTypeInfo again.
                return _TableSummary ??= (JsonTypeInfo<global::Belbeza.Core.Api.TableSummary>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.TableSummary));
            }
        }

        /// <summary>
        /// Same pattern as Create_TableStationRoute: a runtime converter wins, and otherwise object
        /// metadata is built around the 19-parameter constructor.
        /// </summary>
        private JsonTypeInfo<global::Belbeza.Core.Api.TableSummary> Create_TableSummary(JsonSerializerOptions options)
        {
            // A runtime custom converter for TableSummary bypasses all the object metadata below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Api.TableSummary>(options, out JsonTypeInfo<global::Belbeza.Core.Api.TableSummary> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::Belbeza.Core.Api.TableSummary>
                {
                    // Builds TableSummary by casting args[0..18] by position. Value-type slots
                    // unbox, so each slot must hold exactly the type listed, for example int at
                    // args[1] and args[2], double at args[10], long at args[11] and args[12], and
                    // int? at args[14]. If a position in TableSummaryCtorParamInit disagrees with
                    // these indices, the cast throws InvalidCastException.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Belbeza.Core.Api.TableSummary((string)args[0], (int)args[1], (int)args[2], (string)args[3], (string)args[4], (string)args[5], (int)args[6], (string)args[7], (string)args[8], (string)args[9], (double)args[10], (long)args[11], (long)args[12], (bool)args[13], (int?)args[14], (global::Belbeza.Core.Api.TableLink)args[15], (bool?)args[16], (global::System.Collections.Generic.IReadOnlyList<string>)args[17], (string)args[18]),
                    PropertyMetadataInitializer = _ => TableSummaryPropInit(options),
                    ConstructorParameterMetadataInitializer = TableSummaryCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableSummary).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new global::System.Type[] { typeof(string), typeof(int), typeof(int), typeof(string), typeof(string), typeof(string), typeof(int), typeof(string), typeof(string), typeof(string), typeof(double), typeof(long), typeof(long), typeof(bool), typeof(int?), typeof(global::Belbeza.Core.Api.TableLink), typeof(bool?), typeof(global::System.Collections.Generic.IReadOnlyList<string>), typeof(string) }, null),
                    SerializeHandler = TableSummarySerializeHandler
                };

                // Creates the TableSummary type info from the object description; its property
                // list stays uninitialized until first needed.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Belbeza.Core.Api.TableSummary>(options, objectInfo);
                // A null override means TableSummary follows the number handling set on the
                // options.
                jsonTypeInfo.NumberHandling = null;
            }
            // The originating resolver is assigned in both the converter branch and the metadata
            // branch.
            jsonTypeInfo.OriginatingResolver = this;
            // The caller receives either the converter-backed info or the metadata-built one.
            return jsonTypeInfo;
        }
    }
}
#nullable restore
