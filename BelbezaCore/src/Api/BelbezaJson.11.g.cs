#nullable enable annotations

namespace Belbeza.Core.Api
{
    public sealed partial class BelbezaJson : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.Tables.TableTicketLine> TableTicketLine => _TableTicketLine ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.Tables.TableTicketLine>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.Tables.TableTicketLine));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.Tables.TableTicketLine> Create_TableTicketLine(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Api.Tables.TableTicketLine>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.Tables.TableTicketLine> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Belbeza.Core.Api.Tables.TableTicketLine> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Belbeza.Core.Api.Tables.TableTicketLine>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Belbeza.Core.Api.Tables.TableTicketLine((string)args[0], (double)args[1], (string?)args[2], (global::Belbeza.Core.Api.Tables.TablePizza?)args[3]),
                    PropertyMetadataInitializer = _ => TableTicketLinePropInit(options),
                    ConstructorParameterMetadataInitializer = TableTicketLineCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.Tables.TableTicketLine).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[] { typeof(string), typeof(double), typeof(string), typeof(global::Belbeza.Core.Api.Tables.TablePizza) }, null),
                    SerializeHandler = TableTicketLineSerializeHandler
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] TableTicketLinePropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[4];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.Tables.TableTicketLine),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.Tables.TableTicketLine)obj).Description,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Description",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.Tables.TableTicketLine).GetProperty("Description", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            var property0 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            properties[0] = property0;
            property0.IsGetNullable = false;
            property0.IsSetNullable = false;

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.Tables.TableTicketLine),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.Tables.TableTicketLine)obj).Quantity,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Quantity",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.Tables.TableTicketLine).GetProperty("Quantity", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null)
            };
            var property1 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<double>(options, info1);
            properties[1] = property1;

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.Tables.TableTicketLine),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.Tables.TableTicketLine)obj).Note,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Note",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.Tables.TableTicketLine).GetProperty("Note", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            var property2 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info2);
            properties[2] = property2;

            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Belbeza.Core.Api.Tables.TablePizza>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.Tables.TableTicketLine),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.Tables.TableTicketLine)obj).Pizza,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Pizza",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.Tables.TableTicketLine).GetProperty("Pizza", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::Belbeza.Core.Api.Tables.TablePizza), global::System.Array.Empty<global::System.Type>(), null)
            };
            var property3 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Belbeza.Core.Api.Tables.TablePizza>(options, info3);
            properties[3] = property3;

            return properties;
        }

        private void TableTicketLineSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Belbeza.Core.Api.Tables.TableTicketLine? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            {
                var typedValue = value.Description;
                if (typedValue != null)
                {
                    writer.WriteString(PropName_description, typedValue!);
                }
            }

            writer.WriteNumber(PropName_quantity, value.Quantity);

            {
                var typedValue = value.Note;
                if (typedValue != null)
                {
                    writer.WriteString(PropName_note, typedValue!);
                }
            }

            {
                var typedValue = value.Pizza;
                if (typedValue is not null)
                {
                    writer.WritePropertyName(PropName_pizza);
                    TablePizzaSerializeHandler(writer, typedValue!);
                }
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]? TableTicketLineCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {

            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "Description",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "Quantity",
                ParameterType = typeof(double),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "Note",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "Pizza",
                ParameterType = typeof(global::Belbeza.Core.Api.Tables.TablePizza),
                Position = 3,
                HasDefaultValue = true,
                DefaultValue = null,
                IsNullable = true,
            },
        };

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.TableUnmergeInput> TableUnmergeInput => _TableUnmergeInput ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.TableUnmergeInput>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.TableUnmergeInput));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.TableUnmergeInput> Create_TableUnmergeInput(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Api.TableUnmergeInput>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.TableUnmergeInput> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Belbeza.Core.Api.TableUnmergeInput> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Belbeza.Core.Api.TableUnmergeInput>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Belbeza.Core.Api.TableUnmergeInput((string)args[0]),
                    PropertyMetadataInitializer = _ => TableUnmergeInputPropInit(options),
                    ConstructorParameterMetadataInitializer = TableUnmergeInputCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableUnmergeInput).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[] { typeof(string) }, null),
                    SerializeHandler = TableUnmergeInputSerializeHandler
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] TableUnmergeInputPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Belbeza.Core.Api.TableUnmergeInput),
                Converter = null,
                Getter = static obj => ((global::Belbeza.Core.Api.TableUnmergeInput)obj).FromAccountId,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "FromAccountId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.TableUnmergeInput).GetProperty("FromAccountId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            var property0 = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            properties[0] = property0;
            property0.IsGetNullable = false;
            property0.IsSetNullable = false;

            return properties;
        }

        private void TableUnmergeInputSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Belbeza.Core.Api.TableUnmergeInput? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            {
                var typedValue = value.FromAccountId;
                if (typedValue != null)
                {
                    writer.WriteString(PropName_fromAccountId, typedValue!);
                }
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]? TableUnmergeInputCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {

            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "FromAccountId",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
        };

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.Tables.TableWaiter> TableWaiter => _TableWaiter ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.Tables.TableWaiter>)Options.GetTypeInfo(typeof(global::Belbeza.Core.Api.Tables.TableWaiter));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.Tables.TableWaiter> Create_TableWaiter(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Belbeza.Core.Api.Tables.TableWaiter>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Belbeza.Core.Api.Tables.TableWaiter> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Belbeza.Core.Api.Tables.TableWaiter> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Belbeza.Core.Api.Tables.TableWaiter>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Belbeza.Core.Api.Tables.TableWaiter((string)args[0], (string)args[1], (string)args[2], (string)args[3]),
                    PropertyMetadataInitializer = _ => TableWaiterPropInit(options),
                    ConstructorParameterMetadataInitializer = TableWaiterCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Belbeza.Core.Api.Tables.TableWaiter).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[] { typeof(string), typeof(string), typeof(string), typeof(string) }, null),
                    SerializeHandler = TableWaiterSerializeHandler
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
