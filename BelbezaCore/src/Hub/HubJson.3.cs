using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

/// <summary>
/// Source-generated <c>JsonSerializerContext</c> covering every wire object on the hub interface.
/// You must use this context (or a context that includes it) for ALL hub communication.
///
/// Types referenced from DTO fields are discovered from the root types listed here.
///
/// Web defaults (camelCase properties, case-insensitive reading) with ignore-null-output semantics.
/// </summary>
[JsonSourceGenerationOptions(
    JsonSerializerDefaults.Web,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]

// Hub interface DTOs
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
[JsonSerializable(typeof(System.Text.Json.JsonElement))]

public sealed partial class HubJson : JsonSerializerContext;
