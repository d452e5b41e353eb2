using System.Collections.Generic;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub {
    /// <summary>
    /// The type of one entry in the hub's roster response.
    /// </summary>
    public sealed record HubRosterDevice(
        string Id,
        string Kind,
        string Name,
        string Status,
        bool Hub,
        bool Entitled,
        string PublicKey,
        string SecretHash,
        IReadOnlyList<string>? Modules);

    /// <summary>
    /// Source-generated `JsonSerializerContext` for the hub's CLIENT-side wire types (the roster + cash
    /// responses and the other hub messages). Bare `HubJson.Default` for compact output
    /// or `new HubJson(new JsonSerializerOptions(HubJson.Default.Options) { WriteIndented = true })`
    /// when the output is meant for a human.
    /// </summary>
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
    public sealed partial class HubJson : JsonSerializerContext { }
}
