using System.Text.Json;
using System.Text.Json.Serialization;
namespace Belbeza.Core.Hub;
/// <summary>
/// <c>POST /api/auth/login</c> request body. Field names are the spec's lower-case names; null fields are
/// simply omitted from the JSON we send (they're optional).
/// </summary>
public sealed record HubLoginInput(string? Email, string? Password);

/// <summary>
/// The registry entry for a peer — what <c>POST /api/auth/login</c> and <c>GET /api/devices/&lt;deviceId&gt;</c>
/// return under the <c>hub</c> key of their envelope. Unknown fields are ignored (the spec warns they may grow);
/// <c>null</c> values mean "not set on that device" — e.g. a device the
/// hub has never seen an advertisement from has no <c>tlsSpkiSha256</c>.
/// </summary>
public sealed record HubInfo(string DeviceId, string DeviceName, string PublicKey, IReadOnlyList<string> LanAddrs,
    int? Port, string? TlsSpkiSha256, DateTimeOffset? LastSeenAt, long Epoch);
/// <summary>Response envelope for <c>POST /api/auth/login</c>: <c>{ deviceId, epoch, hub }</c>.</summary>
public sealed record HubLoginResult(string? DeviceId, long Epoch, HubInfo? Hub);

/// <summary>
/// The <c>200</c> shape for a same-epoch <c>POST /api/devices/&lt;deviceId&gt;/heartbeat</c>: just
/// <c>{ epoch, lastSeenAt }</c>. (<see cref="HubHeartbeat"/> is our *request* body.)
/// </summary>
public sealed record HubHeartbeatResult(long Epoch, DateTimeOffset? LastSeenAt);

/// <summary>The <c>hub</c> wrapper around a single registry entry: <c>{ hub: { …HubInfo } }</c>. Used for the
/// <c>409_epoch_mismatch</c> body and <c>GET /api/devices/&lt;deviceId&gt;</c>.</summary>
public sealed record HubInfoResult(HubInfo? Hub);

/// <summary>
/// <c>GET /api/me/devices</c>: the account roster —
/// <c>{ account: { id, email, displayName }, devices: [ …HubInfo ] }</c>.
/// </summary>
public sealed record HubRoster(HubMe? Account, IReadOnlyList<HubInfo> Devices);

/// <summary>The account part of <c>GET /api/me/devices</c> (<c>{id, email, displayName}</c>).</summary>
public sealed record HubMe(string? Id, string? Email, string? DisplayName);

/// <summary><c>{ pong: true, epoch }</c> — the <c>200</c> shape for <c>GET /api/devices/&lt;deviceId&gt;/ping</c>.</summary>
public sealed record HubPing(bool Pong, long Epoch);

/// <summary>One peer as carried by a beacon payload: <c>{ "d": "…display name…", "k": "…" }</c>.</summary>
public sealed record HubBeaconMessage([property: JsonPropertyName("d")] string? DisplayName,
    [property: JsonPropertyName("k")] string? PublicKey);

/// <summary>Parsed <c>{ error: { code, detail? } }</c> body (<c>detail</c> is absent unless a brute-force lock is active).</summary>
public sealed record HubError(string Code, string? Detail);

/// <summary>Source-generated serializer context for the hub wire shapes (Release-build trimming/AOT-safe).</summary>
[JsonSourceGenerationOptions(JsonSerializerDefaults.Web, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
[JsonSerializable(typeof(HubLoginInput))]
[JsonSerializable(typeof(HubInfoResult))]
[JsonSerializable(typeof(HubLoginResult))]
[JsonSerializable(typeof(HubHeartbeat))]
[JsonSerializable(typeof(HubHeartbeatResult))]
[JsonSerializable(typeof(HubCashSnapshot))]
[JsonSerializable(typeof(HubRoster))]
[JsonSerializable(typeof(HubMe))]
[JsonSerializable(typeof(HubPing))]
[JsonSerializable(typeof(HubError))]
[JsonSerializable(typeof(HubBeaconMessage))]
[JsonSerializable(typeof(JsonElement))]
public sealed partial class HubJson : JsonSerializerContext;
