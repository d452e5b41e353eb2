using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

[JsonSourceGenerationOptions(JsonSerializerDefaults.Web,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
[JsonSerializable(typeof(HubCashSnapshot))]
[JsonSerializable(typeof(HubLoginResult))]
[JsonSerializable(typeof(HubMe))]
[JsonSerializable(typeof(HubPing))]
[JsonSerializable(typeof(HubError))]
[JsonSerializable(typeof(System.Text.Json.JsonElement))]
[JsonSerializable(typeof(JsonElement))]
public sealed partial class HubJson : JsonSerializerContext;
