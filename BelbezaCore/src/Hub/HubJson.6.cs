using System.Text.Json;
using System.Text.Json.Serialization;
using Belbeza.Core.Api;

namespace Belbeza.Core.Hub {
    [JsonSourceGenerationOptions(JsonSerializerDefaults.Web, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonSerializable(typeof(HubRoster))]
    [JsonSerializable(typeof(HubCashSnapshot))]
    [JsonSerializable(typeof(HubHeartbeat))]
    [JsonSerializable(typeof(HubHeartbeatResult))]
    [JsonSerializable(typeof(HubInfoResult))]
    [JsonSerializable(typeof(HubLoginInput))]
    [JsonSerializable(typeof(HubLoginResult))]
    [JsonSerializable(typeof(HubMe))]
    [JsonSerializable(typeof(HubPing))]
    [JsonSerializable(typeof(HubError))]
    [JsonSerializable(typeof(HubBeaconMessage))]
    [JsonSerializable(typeof(JsonElement))]
    public sealed partial class HubJson : JsonSerializerContext;
}
