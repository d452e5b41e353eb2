using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

// ════════════════════════════════════════════════════════════════════
//  Contexto de serialización (source gen) de los contratos del Hub:
//  nombres camelCase (JsonSerializerDefaults.Web) y sin nulos al escribir.
// ════════════════════════════════════════════════════════════════════
[JsonSourceGenerationOptions(JsonSerializerDefaults.Web, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
[JsonSerializable(typeof(HubBeaconMessage))]
[JsonSerializable(typeof(HubCashSnapshot))]
[JsonSerializable(typeof(HubHeartbeat))]
[JsonSerializable(typeof(HubHeartbeatResult))]
[JsonSerializable(typeof(HubInfoResult))]
[JsonSerializable(typeof(HubLoginInput))]
[JsonSerializable(typeof(HubLoginResult))]
[JsonSerializable(typeof(HubMe))]
[JsonSerializable(typeof(HubPing))]
[JsonSerializable(typeof(HubRoster))]
[JsonSerializable(typeof(HubError))]
[JsonSerializable(typeof(System.Text.Json.JsonElement))]
public sealed partial class HubJson : JsonSerializerContext;
