/*
 * Supplies System.Text.Json metadata and a direct writer for HubRoster, and builds the contract
 * for HubRosterCashSession, as part of the HubJson serializer context. HubRosterPropInit describes
 * eight HubRoster properties. Seven of them have setters that refuse writes and the last has none,
 * so reading rebuilds a roster only through the seven constructor parameters listed by
 * HubRosterCtorParamInit. HubRosterSerializeHandler writes the same properties in the same order
 * straight to a Utf8JsonWriter, handing the nested company, lists and cash settings to their own
 * handlers. The HubRosterCashSession property resolves and caches its type info through Options.
 * Create_HubRosterCashSession builds that type's contract unless a runtime converter takes over,
 * then marks this context as its origin.
 */
#pragma warning disable CS0162, CS0219, CS8600, CS8601, CS8602, CS8603, CS8604, CS8618, CS8625, CS8762 // Unreachable/unused/nullable code in partial methods and default implementations

using System.Text.Json.Serialization;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Text.Json;

namespace Belbeza.Core.Hub
{
    /// <summary>
    /// Provides a collection of JSON serialization functionality for the hub object.
    /// </summary>
#nullable disable warnings
    public sealed partial class HubJson : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the property table for HubRoster, one entry per serialized member in slots 0 to
        /// 7. The slot order is the order the properties are reported, and it matches the order
        /// HubRosterSerializeHandler writes them. The options argument is passed into each
        /// CreatePropertyInfo call so every entry is bound to the caller's serializer
        /// configuration.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] HubRosterPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The length must equal the number of entries filled below, eight here, or an
            // assignment further down would fall outside the array.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[8];

            // Version is exposed through its getter only. The setter throws because the property
            // is init-only, so on deserialization its value has to arrive through the constructor
            // parameter named Version at position 0.
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.HubRoster),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.HubRoster)obj).Version,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Version",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.HubRoster).GetProperty("Version", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            // CreatePropertyInfo combines this descriptor with the options to produce the runtime
            // property metadata kept in slot 0.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            // Marking both directions non-nullable lets the serializer reject a null Version when
            // the options are set to respect nullable annotations. Without these flags, null would
            // be accepted either way.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            // GeneratedAt is a DateTimeOffset, a value type that cannot be null, so unlike the
            // reference-typed entries it gets no nullability flags after creation.
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.DateTimeOffset>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.HubRoster),
                Converter = null!,
                Getter = static obj => ((global::Belbeza.Core.Hub.HubRoster)obj).GeneratedAt,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "GeneratedAt",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.HubRoster).GetProperty("GeneratedAt", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(global::System.DateTimeOffset), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.DateTimeOffset>(options, info1);

            // Company holds a nested HubRosterCompany object whose own contract handles its
            // contents. This entry only supplies the getter and the init-only guard.
            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Belbeza.Core.Hub.HubRosterCompany>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.HubRoster),
                Converter = null!,
                Getter = static obj => ((global::Belbeza.Core.Hub.HubRoster)obj).Company,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Company",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.HubRoster).GetProperty("Company", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(global::Belbeza.Core.Hub.HubRosterCompany), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Belbeza.Core.Hub.HubRosterCompany>(options, info2);
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;

            // Devices, Members and CashSessions (slots 3 to 5) follow the same pattern with
            // IReadOnlyList types. The declared list type is what the serializer uses to pick
            // their collection contracts.
            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Hub.HubRosterDevice>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.HubRoster),
                Converter = null!,
                Getter = static obj => ((global::Belbeza.Core.Hub.HubRoster)obj).Devices,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Devices",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.HubRoster).GetProperty("Devices", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Hub.HubRosterDevice>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Hub.HubRosterDevice>>(options, info3);
            properties[3].IsGetNullable = false;
            properties[3].IsSetNullable = false;

            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Hub.HubRosterMember>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.HubRoster),
                Converter = null!,
                Getter = static obj => ((global::Belbeza.Core.Hub.HubRoster)obj).Members,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Members",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.HubRoster).GetProperty("Members", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Hub.HubRosterMember>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Hub.HubRosterMember>>(options, info4);
            properties[4].IsGetNullable = false;
            properties[4].IsSetNullable = false;

            var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Hub.HubRosterCashSession>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.HubRoster),
                Converter = null!,
                Getter = static obj => ((global::Belbeza.Core.Hub.HubRoster)obj).CashSessions,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "CashSessions",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.HubRoster).GetProperty("CashSessions", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Hub.HubRosterCashSession>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Hub.HubRosterCashSession>>(options, info5);
            properties[5].IsGetNullable = false;
            properties[5].IsSetNullable = false;

            // CashSettings is declared nullable, so slot 6 gets no non-nullable flags and null is
            // accepted in both directions. Its constructor parameter is also the only one with a
            // default.
            var info6 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Belbeza.Core.Hub.HubRosterCashSettings?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.HubRoster),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.HubRoster)obj).CashSettings,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "CashSettings",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.HubRoster).GetProperty("CashSettings", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(global::Belbeza.Core.Hub.HubRosterCashSettings), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Belbeza.Core.Hub.HubRosterCashSettings>(options, info6);

            // StoreCash has no setter at all, rather than a throwing one, and it is not among the
            // HubRosterCtorParamInit parameters. It is therefore written on output but never
            // assigned when a roster is read back.
            var info7 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Hub.HubRoster),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Hub.HubRoster)obj).StoreCash,
                Setter = null,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "StoreCash",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.HubRoster).GetProperty("StoreCash", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(bool), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[7] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info7);

            return properties;
        }

        /// <summary>
        /// Writes a HubRoster straight to the writer, emitting members in the same order as
        /// HubRosterPropInit. Reference-typed members that are null are left out of the object
        /// entirely rather than written as JSON null, while GeneratedAt and StoreCash are written
        /// every time. For example, a roster with Version set, Company, all three lists and
        /// CashSettings null, and StoreCash false produces an object with just three entries:
        /// Version, GeneratedAt and StoreCash false.
        /// </summary>
        private void HubRosterSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Belbeza.Core.Hub.HubRoster? value)
        {
            // A null roster becomes a bare JSON null with no braces, so the output is still a
            // single valid JSON value.
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            {
                // Each getter is read once into a local, so the null check and the write see the
                // same value.
                var __value_Version = value.Version;
                if (__value_Version != null)
                {
                    writer.WriteString(PropName_version, __value_Version);
                }
            }
            // The DateTimeOffset overload of WriteString emits an ISO 8601 text value that
            // includes the offset.
            writer.WriteString(PropName_generatedAt, value.GeneratedAt);
            {
                var __value_Company = value.Company;
                if (__value_Company != null)
                {
                    // The property name has to be written here, before delegating, because the
                    // nested handler writes only the value.
                    writer.WritePropertyName(PropName_company);
                    HubRosterCompanySerializeHandler(writer, __value_Company);
                }
            }
            {
                var __value_Devices = value.Devices;
                if (__value_Devices != null)
                {
                    writer.WritePropertyName(PropName_devices);
                    // Only null is skipped, so an empty list still reaches the list handler.
                    IReadOnlyListHubRosterDeviceSerializeHandler(writer, __value_Devices);
                }
            }
            {
                var __value_Members = value.Members;
                if (__value_Members != null)
                {
                    writer.WritePropertyName(PropName_members);
                    IReadOnlyListHubRosterMemberSerializeHandler(writer, __value_Members);
                }
            }
            {
                var __value_CashSessions = value.CashSessions;
                if (__value_CashSessions != null)
                {
                    writer.WritePropertyName(PropName_cashSessions);
                    IReadOnlyListHubRosterCashSessionSerializeHandler(writer, __value_CashSessions);
                }
            }
            // Unlike the blocks above, CashSettings is read twice through its getter. The check
            // and the write agree only if the getter returns the same object both times.
            if (value.CashSettings != null)
            {
                writer.WritePropertyName(PropName_cashSettings);
                HubRosterCashSettingsSerializeHandler(writer, value.CashSettings);
            }
            // StoreCash is always written, even though reading a roster back never assigns it.
            writer.WriteBoolean(PropName_storeCash, value.StoreCash);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the seven constructor parameters used to rebuild a HubRoster. Position is the
        /// parameter's index in the argument array and must follow the order the HubRoster
        /// constructor takes its arguments. Name pairs each parameter with the property of the same
        /// name. Only CashSettings is nullable with a default of null, so JSON that omits it still
        /// binds with CashSettings set to null. The other six declare no default value.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] HubRosterCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Version",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "GeneratedAt",
                ParameterType = typeof(global::System.DateTimeOffset),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "Company",
                ParameterType = typeof(global::Belbeza.Core.Hub.HubRosterCompany),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "Devices",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Hub.HubRosterDevice>),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "Members",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Hub.HubRosterMember>),
                Position = 4,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "CashSessions",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Hub.HubRosterCashSession>),
                Position = 5,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "CashSettings",
                ParameterType = typeof(global::Belbeza.Core.Hub.HubRosterCashSettings),
                Position = 6,
                HasDefaultValue = true,
                DefaultValue = null,
                IsNullable = true
            },
        };
        /// <summary>
        /// Defines a source generated <see cref="global::Belbeza.Core.Hub.HubRosterCashSession"/> serialization contract.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Hub.HubRosterCashSession> HubRosterCashSession
        {
            // Looks up the contract once through Options, so any resolver configured there is
            // consulted, and keeps it in _HubRosterCashSession. Two threads hitting the first
            // access together may both look it up, and the later assignment wins. The cast holds
            // because the lookup asks for exactly this type.
            get => _HubRosterCashSession ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Hub.HubRosterCashSession>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Hub.HubRosterCashSession));
        }

        /// <summary>
        /// Builds the HubRosterCashSession contract for the given options. The result comes either
        /// from a runtime converter or from the object metadata assembled below.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Hub.HubRosterCashSession> Create_HubRosterCashSession(global::System.Text.Json.JsonSerializerOptions options)
        {
            // If the options carry a converter for this type added at runtime, the type info built
            // around that converter is used as is, and the object metadata below is never
            // assembled.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Hub.HubRosterCashSession>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Hub.HubRosterCashSession> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Belbeza.Core.Hub.HubRosterCashSession>
                {
                    // ObjectCreator is null because instances are only made through the
                    // eight-argument constructor. On reading, the serializer fills an argument
                    // array by position and passes it to the lambda below. Its casts depend on the
                    // slot order deviceId, round, entryType, label, timestamp, affectCash, note,
                    // userName, which must match HubRosterCashSessionCtorParamInit. Only note and
                    // userName are cast to nullable strings.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Belbeza.Core.Hub.HubRosterCashSession(deviceId: (string)args[0]!, round: (int)args[1]!, entryType: (string)args[2]!, label: (string)args[3]!, timestamp: (global::System.DateTimeOffset)args[4]!, affectCash: (bool)args[5]!, note: (string?)args[6], userName: (string?)args[7]),
                    PropertyMetadataInitializer = _ => HubRosterCashSessionPropInit(options),
                    ConstructorParameterMetadataInitializer = HubRosterCashSessionCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Hub.HubRosterCashSession).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, new global::System.Type[] { typeof(string), typeof(int), typeof(string), typeof(string), typeof(global::System.DateTimeOffset), typeof(bool), typeof(string), typeof(string) }, modifiers: null),
                    SerializeHandler = HubRosterCashSessionSerializeHandler
                };

                // Turns the creator, the property initializer and the parameter initializer into
                // the final type info. The initializers are stored as delegates, so
                // HubRosterCashSessionPropInit runs only when the serializer asks for property
                // metadata.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Belbeza.Core.Hub.HubRosterCashSession>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            // This runs for both branches, so the returned info names this context as its source
            // even when it came from a runtime converter.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
