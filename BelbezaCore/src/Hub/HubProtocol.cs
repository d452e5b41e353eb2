using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

[JsonSourceGenerationOptions(JsonSerializerDefaults.Web, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
[JsonSerializable(typeof(HubRoster))] [JsonSerializable(typeof(HubCashSnapshot))]
[JsonSerializable(typeof(HubHeartbeat))] [JsonSerializable(typeof(HubHeartbeatResult))] [JsonSerializable(typeof(HubInfoResult))] [JsonSerializable(typeof(HubLoginInput))] [JsonSerializable(typeof(HubLoginResult))]
[JsonSerializable(typeof(HubMe))] [JsonSerializable(typeof(HubPing))] [JsonSerializable(typeof(HubError))]
[JsonSerializable(typeof(HubBeaconMessage))]
[JsonSerializable(typeof(System.Text.Json.JsonElement))]
public sealed partial class HubJson : JsonSerializerContext { }
