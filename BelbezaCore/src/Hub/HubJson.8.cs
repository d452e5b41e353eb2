using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

// ------------------------------------------------------------------
//  JSON snapshot — identity-valued request/reply types for every
//  exchange with BelbezaDesk.Hub. These cross the Core.Hub.GetHubClient
//  public interface and are consumed by routes; naming every request/
//  reply (nothing crosses the boundary as anonymous or generic
//  dictionaries) is what makes the DTO contract part of this module's
//  identity instead of a shape convention implied by field names.
// ------------------------------------------------------------------
[JsonSourceGenerationOptions(JsonSerializerDefaults.Web,
  DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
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
public sealed partial class HubJson : JsonSerializerContext {
}

