/*
 * Immutable records describe the hub's login, identity, roster, cash, heartbeat, info, ping, error
 * and beacon messages, and HubJson is a source-generated System.Text.Json context registering each
 * of them. Its Web defaults give camelCase property names and case-insensitive matching on read,
 * and null values are left out when writing.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

public sealed record HubLoginInput(string DeviceName, string? Mac);

/// <summary>
/// Epoch is a string here, while HubHeartbeatResult carries Epoch as a long.
/// </summary>
public sealed record HubLoginResult(
    string AccessToken,
    long ExpiresAt,
    long Role,
    long UserId,
    string PlcNamespace,
    long? DeviceId,
    string Epoch);

public sealed record HubRoster(long UserId, string DeviceName, long ConnectionsCount, string LastSeenAtUtc);

public sealed record HubMe(long UserId, string Username, long Role, long? DeviceId, long ExpiresAt);

public sealed record HubCashSnapshot(string OpenedAtUtc, string? ClosedAtUtc, decimal Amount, string CurrencyCode);

public sealed record HubHeartbeat(string TlsSpkiSha256, IReadOnlyList<string> LanAddrs, int Port, string AppVersion);

public sealed record HubHeartbeatResult(long Epoch, long ServerTime);

/// <summary>
/// When serialized through HubJson, LanUrl, WanUrl, Port, TlsSpkiSha256 and ActiveUntil are omitted
/// while null.
/// </summary>
public sealed record HubInfoResult(
    string Status,
    string Cloud,
    string? LanUrl,
    string? WanUrl,
    int? Port,
    string? TlsSpkiSha256,
    DateTimeOffset? ActiveUntil,
    long ServerTime);

public sealed record HubPing(string Nonce);

/// <summary>
/// ServerTime and Until default to null, so an error created with only a message serializes as just
/// the error field.
/// </summary>
public sealed record HubError(string Error, long? ServerTime = null, DateTimeOffset? Until = null);

/// <summary>
/// Params stays an untyped JsonElement so its shape can differ per Type; JsonElement is also
/// registered with HubJson on its own.
/// </summary>
public sealed record HubBeaconMessage(string MsgId, string Type, JsonElement Params);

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
public sealed partial class HubJson : JsonSerializerContext
{
}
