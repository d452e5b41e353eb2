#pragma warning disable CS8618, CS0618

namespace Belbeza.Core.Api;

public sealed partial class BelbezaJson : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
{
    /// <summary>
    /// Writes a Party as one JSON object. Members are written in declaration order from id through
    /// registryImportedAt, and the names come from the shared PropName_ fields rather than from
    /// literals.
    /// </summary>
    private void PartySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Belbeza.Core.Api.Party? value)
    {
        if (value is null)
        {
            // A null Party becomes the JSON null literal. Returning before WriteStartObject keeps
            // the writer's start and end calls balanced.
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        // Id is typed as non-nullable but is still null-checked, so a null Id leaves the member
        // out instead of writing null. The same holds for Kind, Document, Name and Status.
        string __value_Id = value.Id;
        if (__value_Id != null)
        {
            writer.WriteString(PropName_id, __value_Id);
        }

        string __value_Kind = value.Kind;
        if (__value_Kind != null)
        {
            writer.WriteString(PropName_kind, __value_Kind);
        }

        string __value_Document = value.Document;
        if (__value_Document != null)
        {
            writer.WriteString(PropName_document, __value_Document);
        }

        string __value_Name = value.Name;
        if (__value_Name != null)
        {
            writer.WriteString(PropName_name, __value_Name);
        }

        string? __value_TradeName = value.TradeName;
        if (__value_TradeName != null)
        {
            writer.WriteString(PropName_tradeName, __value_TradeName);
        }

        // Only a null list is skipped. An empty Phones list still writes the property name and
        // hands off to the list handler, so its output differs from a missing list.
        global::System.Collections.Generic.IReadOnlyList<string>? __value_Phones = value.Phones;
        if (__value_Phones != null)
        {
            // The property name has to be written first, because the list handler writes only the
            // value that follows it.
            writer.WritePropertyName(PropName_phones);
            IReadOnlyListStringSerializeHandler(writer, __value_Phones);
        }

        string? __value_Whatsapp = value.Whatsapp;
        if (__value_Whatsapp != null)
        {
            writer.WriteString(PropName_whatsapp, __value_Whatsapp);
        }

        string? __value_Email = value.Email;
        if (__value_Email != null)
        {
            writer.WriteString(PropName_email, __value_Email);
        }

        string? __value_PostalCode = value.PostalCode;
        if (__value_PostalCode != null)
        {
            writer.WriteString(PropName_postalCode, __value_PostalCode);
        }

        string? __value_Street = value.Street;
        if (__value_Street != null)
        {
            writer.WriteString(PropName_street, __value_Street);
        }

        string? __value_Number = value.Number;
        if (__value_Number != null)
        {
            writer.WriteString(PropName_number, __value_Number);
        }

        string? __value_Complement = value.Complement;
        if (__value_Complement != null)
        {
            writer.WriteString(PropName_complement, __value_Complement);
        }

        string? __value_District = value.District;
        if (__value_District != null)
        {
            writer.WriteString(PropName_district, __value_District);
        }

        string? __value_City = value.City;
        if (__value_City != null)
        {
            writer.WriteString(PropName_city, __value_City);
        }

        string? __value_State = value.State;
        if (__value_State != null)
        {
            writer.WriteString(PropName_state, __value_State);
        }

        string? __value_Reference = value.Reference;
        if (__value_Reference != null)
        {
            writer.WriteString(PropName_reference, __value_Reference);
        }

        // Contacts follows the same pattern as Phones: null is skipped, while an empty list is
        // still emitted through IReadOnlyListPartyContactSerializeHandler.
        global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.PartyContact>? __value_Contacts = value.Contacts;
        if (__value_Contacts != null)
        {
            writer.WritePropertyName(PropName_contacts);
            IReadOnlyListPartyContactSerializeHandler(writer, __value_Contacts);
        }

        string __value_Status = value.Status;
        if (__value_Status != null)
        {
            writer.WriteString(PropName_status, __value_Status);
        }

        // Version is a value type, so it has no null check and is always written. For example, a
        // Party with Version 0 still gets a version member with the number 0.
        int __value_Version = value.Version;
        writer.WriteNumber(PropName_version, __value_Version);

        // RegistryImportedAt is a plain string here and is written as is. No date formatting
        // happens on this path.
        string? __value_RegistryImportedAt = value.RegistryImportedAt;
        if (__value_RegistryImportedAt != null)
        {
            writer.WriteString(PropName_registryImportedAt, __value_RegistryImportedAt);
        }

        // Every path that passes the null check reaches this call, so each object opened above is
        // closed.
        writer.WriteEndObject();
    }

    /// <summary>
    /// Describes Party's constructor parameters for deserialization, twenty entries at positions 0
    /// through 19. Id, Kind, Document, Name, Status and Version are marked non-nullable. No entry
    /// declares a default value.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] PartyCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new()
        {
            // Position has to match the argument index that the constructor creator reads. If the
            // constructor's parameters are reordered and this table is not, JSON values land in
            // the wrong arguments.
            Name = "Id",
            ParameterType = typeof(string),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = false,
        },
        new()
        {
            Name = "Kind",
            ParameterType = typeof(string),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = false,
        },
        new()
        {
            Name = "Document",
            ParameterType = typeof(string),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = false,
        },
        new()
        {
            Name = "Name",
            ParameterType = typeof(string),
            Position = 3,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = false,
        },
        new()
        {
            Name = "TradeName",
            ParameterType = typeof(string),
            Position = 4,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = true,
        },
        new()
        {
            Name = "Phones",
            ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<string>),
            Position = 5,
            HasDefaultValue = false,
            DefaultValue = default(global::System.Collections.Generic.IReadOnlyList<string>),
            IsNullable = true,
        },
        new()
        {
            Name = "Whatsapp",
            ParameterType = typeof(string),
            Position = 6,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = true,
        },
        new()
        {
            Name = "Email",
            ParameterType = typeof(string),
            Position = 7,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = true,
        },
        new()
        {
            Name = "PostalCode",
            ParameterType = typeof(string),
            Position = 8,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = true,
        },
        new()
        {
            Name = "Street",
            ParameterType = typeof(string),
            Position = 9,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = true,
        },
        new()
        {
            Name = "Number",
            ParameterType = typeof(string),
            Position = 10,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = true,
        },
        new()
        {
            Name = "Complement",
            ParameterType = typeof(string),
            Position = 11,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = true,
        },
        new()
        {
            Name = "District",
            ParameterType = typeof(string),
            Position = 12,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = true,
        },
        new()
        {
            Name = "City",
            ParameterType = typeof(string),
            Position = 13,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = true,
        },
        new()
        {
            Name = "State",
            ParameterType = typeof(string),
            Position = 14,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = true,
        },
        new()
        {
            Name = "Reference",
            ParameterType = typeof(string),
            Position = 15,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = true,
        },
        new()
        {
            Name = "Contacts",
            ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.PartyContact>),
            Position = 16,
            HasDefaultValue = false,
            DefaultValue = default(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.PartyContact>),
            IsNullable = true,
        },
        new()
        {
            Name = "Status",
            ParameterType = typeof(string),
            Position = 17,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = false,
        },
        new()
        {
            Name = "Version",
            ParameterType = typeof(int),
            Position = 18,
            HasDefaultValue = false,
            DefaultValue = default(int),
            IsNullable = false,
        },
        new()
        {
            Name = "RegistryImportedAt",
            ParameterType = typeof(string),
            Position = 19,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = true,
        },
    };

    /// <summary>
    /// The first access fetches the PartyContact type info from Options and stores it in
    /// _PartyContact, and later accesses reuse it. Because ??= is not atomic, two threads racing on
    /// the first access can each call GetTypeInfo, and the later assignment wins. The cast assumes
    /// Options returns the generic JsonTypeInfo for PartyContact.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.PartyContact> PartyContact
        => _PartyContact ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.PartyContact>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.PartyContact));

    /// <summary>
    /// Builds PartyContact type info against the given options. If
    /// TryGetTypeInfoForRuntimeCustomConverter supplies an info, it is used as is and the metadata
    /// below is skipped. In both cases the result is tagged with this resolver.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.PartyContact> Create_PartyContact(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Api.PartyContact>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.PartyContact> jsonTypeInfo))
        {
            var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Belbeza.Core.Api.PartyContact>
            {
                // With no parameterless creator, instances can only be built by the parameterized
                // creator. It reads args[0] as Name, args[1] as Role and args[2] as Phone,
                // matching positions 0 to 2 in PartyContactCtorParamInit.
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new Belbeza.Core.Api.PartyContact((string)args[0], (string?)args[1], (string?)args[2]),
                PropertyMetadataInitializer = _ => PartyContactPropInit(options),
                ConstructorParameterMetadataInitializer = PartyContactCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PartyContact).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[]{typeof(string), typeof(string), typeof(string)}, null),
                SerializeHandler = PartyContactSerializeHandler
            };

            // Combines the object values with the options into a typed JsonTypeInfo. The property
            // and constructor-parameter initializers are passed as delegates rather than being
            // called at this point.
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Belbeza.Core.Api.PartyContact>(options, objectInfo);
            // A null NumberHandling on a type info means the options' number-handling setting
            // applies to this type.
            jsonTypeInfo.NumberHandling = null;
        }

        // Marks this context as the resolver that produced the info. This runs on the
        // custom-converter path as well.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Returns property metadata for PartyContact in the order Name, Role, Phone, which matches the
    /// parameter order used by the constructor creator. Each getter casts the boxed object back to
    /// PartyContact.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] PartyContactPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[3];

        var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            // Every setter in this method throws InvalidOperationException, so deserialized values
            // must reach the object through the constructor parameters, not through property
            // assignment.
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Api.PartyContact),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Api.PartyContact)obj).Name,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Name",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PartyContact).GetProperty("Name", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };
        // Uses the same options that were given to Create_PartyContact, so each property's
        // converter is resolved against those options.
        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
        // Name is flagged non-nullable for both reading and writing. This lets the serializer
        // reject a null Name when the options are set to respect nullable annotations.
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        // Role is a nullable string, so unlike Name it gets no nullability flags.
        var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string?>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Api.PartyContact),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Api.PartyContact)obj).Role,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Role",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PartyContact).GetProperty("Role", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };
        // Phone below is built the same way and is also left without nullability flags.
        properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string?>(options, info1);

        var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string?>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Belbeza.Core.Api.PartyContact),
            Converter = null,
            Getter = static obj => ((global::Belbeza.Core.Api.PartyContact)obj).Phone,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Phone",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PartyContact).GetProperty("Phone", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string?>(options, info2);

        // The array holds exactly three entries, indexed 0 to 2, and must stay in step with the
        // parameter table below.
        return properties;
    }

    /// <summary>
    /// Writes a PartyContact as a JSON object with name, role and phone in that order. A null
    /// contact becomes JSON null, and any null member is left out.
    /// </summary>
    private void PartyContactSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Belbeza.Core.Api.PartyContact? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        // Name is typed non-nullable but is still checked, so a null Name leaves the member out
        // rather than writing null.
        string __value_Name = value.Name;
        if (__value_Name != null)
        {
            writer.WriteString(PropName_name, __value_Name);
        }

        string? __value_Role = value.Role;
        if (__value_Role != null)
        {
            writer.WriteString(PropName_role, __value_Role);
        }

        string? __value_Phone = value.Phone;
        if (__value_Phone != null)
        {
            writer.WriteString(PropName_phone, __value_Phone);
        }

        // Closes the object opened above. The early return for a null contact never opens one.
        writer.WriteEndObject();
    }

    /// <summary>
    /// Describes PartyContact's three constructor parameters. Only Name is marked non-nullable, and
    /// none declares a default value.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] PartyContactCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new()
        {
            Name = "Name",
            ParameterType = typeof(string),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = false,
        },
        new()
        {
            Name = "Role",
            ParameterType = typeof(string),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = true,
        },
        new()
        {
            Name = "Phone",
            ParameterType = typeof(string),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = default(string),
            IsNullable = true,
        },
    };

    /// <summary>
    /// Caches the PartyInput type info in _PartyInput the same way PartyContact does. The first
    /// access fetches it through Options and later accesses reuse the stored value.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.PartyInput> PartyInput
        => _PartyInput ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.PartyInput>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.PartyInput));

    /// <summary>
    /// Builds PartyInput type info in the same order of steps as Create_PartyContact. A runtime
    /// custom converter takes precedence, and otherwise object metadata is built and tagged with
    /// this resolver.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.PartyInput> Create_PartyInput(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Api.PartyInput>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.PartyInput> jsonTypeInfo))
        {
            var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Belbeza.Core.Api.PartyInput>
            {
                // The creator reads eighteen arguments in order. args[0] to [2] are strings, [3]
                // is the phone list, [4] to [13] are ten nullable strings, [14] is the contact
                // list, [15] is a nullable string, [16] is a bool and [17] is a nullable int. The
                // bool cast unboxes, so args[16] has to hold a boxed bool, while the int? cast
                // also accepts null.
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new Belbeza.Core.Api.PartyInput((string)args[0], (string)args[1], (string)args[2], (global::System.Collections.Generic.IReadOnlyList<string>?)args[3], (string?)args[4], (string?)args[5], (string?)args[6], (string?)args[7], (string?)args[8], (string?)args[9], (string?)args[10], (string?)args[11], (string?)args[12], (string?)args[13], (global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.PartyContact>?)args[14], (string?)args[15], (bool)args[16], (int?)args[17]),
                PropertyMetadataInitializer = _ => PartyInputPropInit(options),
                ConstructorParameterMetadataInitializer = PartyInputCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.PartyInput).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[]{typeof(string), typeof(string), typeof(string), typeof(global::System.Collections.Generic.IReadOnlyList<string>), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(global::System.Collections.Generic.IReadOnlyList<global::Belbeza.Core.Api.PartyContact>), typeof(string), typeof(bool), typeof(int?)}, null),
                SerializeHandler = PartyInputSerializeHandler
            };

            // Creates the typed PartyInput info from the options and the values above. The
            // initializer delegates are kept to run later instead of being called here.
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Belbeza.Core.Api.PartyInput>(options, objectInfo);
            // Leaves PartyInput on the options' number-handling setting, which also covers the
            // nullable int argument.
            jsonTypeInfo.NumberHandling = null;
        }

        // Tags the PartyInput info with this context, whichever branch produced it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
#pragma warning restore CS8618, CS0618
