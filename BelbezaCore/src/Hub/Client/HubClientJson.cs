using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub.Client;

[JsonSourceGenerationOptions(JsonSerializerDefaults.Web, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
[JsonSerializable(typeof(HubClientCache))]
internal sealed partial class HubClientJson : JsonSerializerContext;
