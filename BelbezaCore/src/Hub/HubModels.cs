/*
 * Defines the immutable message records exchanged with the hub, along with a source-generated
 * System.Text.Json context, HubJson, that serializes them. The messages cover login, identity,
 * ping and heartbeat, roster and cash snapshots, info, beacon and error replies. Records whose
 * parameters carry JsonPropertyName keep PascalCase wire names. The unattributed ones (login
 * input, password hash, ping, me) take the camelCase naming of the context's Web defaults when
 * written through HubJson. The context also drops null properties on write, so optional fields are
 * simply absent, and heartbeats nest a roster and a cash snapshot that reuse the same company,
 * device, member, session and settings records.
 */
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

/// <summary>
/// With no JsonPropertyName attributes, these properties travel through HubJson as name, deviceId,
/// password and type, and Web defaults read them back case-insensitively.
/// </summary>
public sealed record HubLoginInput(
    string Name,
    string DeviceId,
    string Password,
    HubLoginType Type);

/// <summary>
/// Reaches the wire only nested inside HubLoginResult.Hash, and without its own name attributes it
/// is written camelCase (hash, failedCount, lockedUntil) even though the enclosing result uses
/// PascalCase names.
/// </summary>
public sealed record HubPasswordHash(
    string Hash,
    int FailedCount,
    DateTimeOffset? LockedUntil);

/// <summary>
/// Hash is nullable, and when null it is left out of the written JSON rather than sent as null, so
/// a reader must treat a missing Hash the same as no hash.
/// </summary>
public sealed record HubLoginResult(
    [property: JsonPropertyName("Success")] bool Success,
    [property: JsonPropertyName("Message")] string Message,
    [property: JsonPropertyName("ErrorCode")] string ErrorCode,
    [property: JsonPropertyName("Hash")] HubPasswordHash? Hash);

/// <summary>
/// Features defaults to null, so a ping built without it serializes with no features member at all.
/// </summary>
public sealed record HubPing(
    string DeviceId,
    long Epoch,
    long Time,
    IReadOnlyList<string>? Features = null);

/// <summary>
/// HasSession and IsLogAudit are plain bools and are always written, while every string field is
/// nullable and disappears from the payload when null.
/// </summary>
public sealed record HubMe(
    string DeviceId,
    bool HasSession,
    bool IsLogAudit,
    string? MemberName,
    string? CompanyDatabaseId,
    string? CompanyName,
    string? AuditName,
    string? PhoneNumber,
    string? Email,
    string? BillingSettingsJson,
    string? UserRole);

/// <summary>
/// GeneratedAt is non-nullable, so a roster read without it gets DateTimeOffset's default instead
/// of null, whereas every list and nested object may be absent.
/// </summary>
public sealed record HubRoster(
    [property: JsonPropertyName("Version")] string? Version,
    [property: JsonPropertyName("GeneratedAt")] DateTimeOffset GeneratedAt,
    [property: JsonPropertyName("Company")] HubRosterCompany? Company,
    [property: JsonPropertyName("Devices")] IReadOnlyList<HubRosterDevice>? Devices,
    [property: JsonPropertyName("Members")] IReadOnlyList<HubRosterMember>? Members,
    [property: JsonPropertyName("CashSessions")] IReadOnlyList<HubRosterCashSession>? CashSessions,
    [property: JsonPropertyName("Settings")] HubRosterCashSettings? Settings);

/// <summary>
/// Shared by HubRoster and HubCashSnapshot; both fields may be null and are then omitted.
/// </summary>
public sealed record HubRosterCompany(
    [property: JsonPropertyName("DatabaseId")] string? DatabaseId,
    [property: JsonPropertyName("Name")] string? Name);

/// <summary>
/// IdtToneSent is a nullable bool, so three states survive the wire: true, false, or absent when
/// null.
/// </summary>
public sealed record HubRosterDevice(
    [property: JsonPropertyName("Guid")] string? Guid,
    [property: JsonPropertyName("Name")] string? Name,
    [property: JsonPropertyName("Status")] string? Status,
    [property: JsonPropertyName("IdtToneSent")] bool? IdtToneSent);

/// <summary>
/// Role and Status are free-form strings, and nothing in the record limits their values.
/// </summary>
public sealed record HubRosterMember(
    [property: JsonPropertyName("Name")] string? Name,
    [property: JsonPropertyName("Role")] string? Role,
    [property: JsonPropertyName("Status")] string? Status);

/// <summary>
/// The two denomination members are optional parameters defaulting to null, so a session built from
/// the four identifiers alone serializes without any denomination data.
/// </summary>
public sealed record HubRosterCashSession(
    [property: JsonPropertyName("SessionId")] string? SessionId,
    [property: JsonPropertyName("DeviceId")] string? DeviceId,
    [property: JsonPropertyName("OpenedBy")] string? OpenedBy,
    [property: JsonPropertyName("Status")] string? Status,
    [property: JsonPropertyName("CloseDenominationsAtClose")] HubRosterCashCloseDenominations? CloseDenominationsAtClose = null,
    [property: JsonPropertyName("OpeningDenominations")] HubRosterCashOpeningDenominations? OpeningDenominations = null);

/// <summary>
/// Every flag is bool? and every list nullable, so an unset setting (omitted on write) stays
/// distinguishable from an explicit false or empty list.
/// </summary>
public sealed record HubRosterCashSettings(
    [property: JsonPropertyName("CashManagementEnabled")] bool? CashManagementEnabled,
    [property: JsonPropertyName("CashAllowedMemberRoles")] IReadOnlyList<string>? CashAllowedMemberRoles,
    [property: JsonPropertyName("CashAllowedDeviceKinds")] IReadOnlyList<string>? CashAllowedDeviceKinds,
    [property: JsonPropertyName("CashCloseAllowedMemberRoles")] IReadOnlyList<string>? CashCloseAllowedMemberRoles,
    [property: JsonPropertyName("CashCloseAllowedDeviceKinds")] IReadOnlyList<string>? CashCloseAllowedDeviceKinds,
    [property: JsonPropertyName("CashPostponeAllowedMemberRoles")] IReadOnlyList<string>? CashPostponeAllowedMemberRoles,
    [property: JsonPropertyName("CashPostponeAllowedDeviceKinds")] IReadOnlyList<string>? CashPostponeAllowedDeviceKinds,
    [property: JsonPropertyName("CashAllowOpenWithoutLinkedDevice")] bool? CashAllowOpenWithoutLinkedDevice,
    [property: JsonPropertyName("CashAllowOpenWithoutLinkedMember")] bool? CashAllowOpenWithoutLinkedMember,
    [property: JsonPropertyName("CashOpenReason")] string? CashOpenReason,
    [property: JsonPropertyName("CashCloseReason")] string? CashCloseReason);

/// <summary>
/// Carries the same roster fields as HubRoster, but here GeneratedAt is nullable. It adds a Success
/// flag, a billing collecting session with its opening time, and Warnings and Errors as single
/// strings rather than lists.
/// </summary>
public sealed record HubCashSnapshot(
    [property: JsonPropertyName("Success")] bool Success,
    [property: JsonPropertyName("Version")] string? Version,
    [property: JsonPropertyName("GeneratedAt")] DateTimeOffset? GeneratedAt,
    [property: JsonPropertyName("Company")] HubRosterCompany? Company,
    [property: JsonPropertyName("Devices")] IReadOnlyList<HubRosterDevice>? Devices,
    [property: JsonPropertyName("Members")] IReadOnlyList<HubRosterMember>? Members,
    [property: JsonPropertyName("CashSessions")] IReadOnlyList<HubRosterCashSession>? CashSessions,
    [property: JsonPropertyName("Settings")] HubRosterCashSettings? Settings,
    [property: JsonPropertyName("BillingCollectingSession")] HubRosterCashSession? BillingCollectingSession,
    [property: JsonPropertyName("BillingCollectingSessionOpenedAt")] DateTimeOffset? BillingCollectingSessionOpenedAt,
    [property: JsonPropertyName("Warnings")] string? Warnings,
    [property: JsonPropertyName("Errors")] string? Errors);

/// <summary>
/// Roster and CashSnapshot are both optional and drop out of the payload when null, while Epoch and
/// Time are always written.
/// </summary>
public sealed record HubHeartbeat(
    [property: JsonPropertyName("DeviceId")] string? DeviceId,
    [property: JsonPropertyName("Epoch")] long Epoch,
    [property: JsonPropertyName("Time")] long Time,
    [property: JsonPropertyName("Roster")] HubRoster? Roster,
    [property: JsonPropertyName("CashSnapshot")] HubCashSnapshot? CashSnapshot);

/// <summary>
/// Returns the epoch and time values under the wire names StoredEpoch and StoredTime, distinct from
/// the Epoch and Time names the heartbeat itself uses.
/// </summary>
public sealed record HubHeartbeatResult(
    [property: JsonPropertyName("Success")] bool Success,
    [property: JsonPropertyName("DeviceId")] string? DeviceId,
    [property: JsonPropertyName("StoredEpoch")] long StoredEpoch,
    [property: JsonPropertyName("StoredTime")] long StoredTime);

/// <summary>
/// ServerTimeUnix is a non-nullable long, so it is always written, as 0 when never set, while
/// Server is omitted when null.
/// </summary>
public sealed record HubInfoResult(
    [property: JsonPropertyName("Success")] bool Success,
    [property: JsonPropertyName("HubDeviceName")] string? HubDeviceName,
    [property: JsonPropertyName("HubDeviceId")] string? HubDeviceId,
    [property: JsonPropertyName("ServerTimeUnix")] long ServerTimeUnix,
    [property: JsonPropertyName("Server")] HubServerInfo? Server);

/// <summary>
/// One record covers several beacon kinds, so almost every member is nullable and only the set ones
/// appear on the wire. Message holds raw JSON as a JsonElement, and its default has ValueKind
/// Undefined, so readers should check ValueKind before using it.
/// </summary>
public sealed record HubBeaconMessage(
    [property: JsonPropertyName("Kind")] string? Kind,
    [property: JsonPropertyName("Success")] bool? Success,
    [property: JsonPropertyName("Name")] string? Name,
    [property: JsonPropertyName("Guid")] string? Guid,
    [property: JsonPropertyName("Port")] int? Port,
    [property: JsonPropertyName("IpV4")] string? IpV4,
    [property: JsonPropertyName("IpV6")] string? IpV6,
    [property: JsonPropertyName("Error")] string? Error,
    [property: JsonPropertyName("DeviceName")] string? DeviceName,
    [property: JsonPropertyName("DeviceId")] string? DeviceId,
    [property: JsonPropertyName("ServerTimeUnix")] long? ServerTimeUnix,
    [property: JsonPropertyName("RuntimeRole")] string? RuntimeRole,
    [property: JsonPropertyName("TransportProfile")] string? TransportProfile,
    [property: JsonPropertyName("TransportProfileReason")] string? TransportProfileReason,
    [property: JsonPropertyName("HttpPort")] int? HttpPort,
    [property: JsonPropertyName("HttpsPort")] int? HttpsPort,
    [property: JsonPropertyName("SoketsPort")] int? SoketsPort,
    [property: JsonPropertyName("SoketsTlsPort")] int? SoketsTlsPort,
    [property: JsonPropertyName("MessageKind")] string? MessageKind,
    [property: JsonPropertyName("Message")] JsonElement Message = default);

/// <summary>
/// Error reply whose Guid, Error and Success are all declared non-nullable.
/// </summary>
[PaperClip]
public sealed record HubError(
    [property: JsonPropertyName("Guid")] string Guid,
    [property: JsonPropertyName("Error")] string Error,
    [property: JsonPropertyName("Success")] bool Success);

[JsonSourceGenerationOptions(
    JsonSerializerDefaults.Web,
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
public sealed partial class HubJson : JsonSerializerContext;
