using System;
using System.Collections.Generic;
using System.Text;

namespace Belbeza.Core.Hub;

/// <summary>
/// Snapshot of the authoritative roster the Hub distributes to its satellite Hubs. It carries a
/// monotonic <see cref="Version"/>. <see cref="Devices"/> is the device set known for this Hub;
/// <see cref="Members"/> is the Hub's own authenticator credentials.
/// </summary>
public sealed record HubRoster(
    string Version,
    DateTimeOffset GeneratedAt,
    HubRosterCompany Company,
    IReadOnlyList<HubRosterDevice> Devices,
    IReadOnlyList<HubRosterMember> Members,
    // The Hub's cash sessions awaiting re-adoption by a terminal.
    IReadOnlyList<HubRosterCashSession> CashSessions,
    HubRosterCashSettings CashSettings = null)
{
    /// <summary>
    /// Whether this Hub keeps its own cash box: device-open (one box per device, <c>false</c>) vs
    /// store-wide shift (<c>true</c>). Read from the <c>CashSettings</c> roster segment. Defaults to
    /// device-open when no override is set.
    /// </summary>
    public bool StoreCash => CashSettings is { UsersOpenCash: false };

    /// <summary>The name of the roster device <paramref name="deviceId"/>, or null when it is not in the roster.</summary>
    public string? Host(string deviceId) => Devices.FirstOrDefault(d => d.Id == deviceId)?.Name;

    /// <summary>
    /// Overrides the record's generated member printing: ToString shows only Version and the
    /// Devices and Members counts, so credential entries in Members never reach logs.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        // Devices and Members are dereferenced without a null check, so ToString throws if either
        // list is null.
        builder.Append("Version = ").Append(Version)
            .Append(", Devices = ").Append(Devices.Count)
            .Append(", Members = ").Append(Members.Count);
        // Returning true tells the generated ToString that members were written, so it keeps the
        // separating space before the closing brace.
        return true;
    }
}

/// <summary>
/// The house identity: a live Hub can name itself and report its identifiers — TlsSpkiSha256,
/// Port and LanAddrs — while Epoch is the per-Hub monotonic generation.
/// </summary>
/// <param name="DeviceId">This Hub's logical coordinate.</param>
/// <param name="DeviceName">The house's display name; null before it is named.</param>
/// <param name="PublicKey">The house URL's public-key segment; null/empty on a Hub without it.</param>
/// <param name="LanAddrs">Captured LAN addresses; null iff none.</param>
/// <param name="Port">The Hub's port; null iff unknown.</param>
/// <param name="TlsSpkiSha256">This Hub's SPKI-pin digest: hex of SHA-256 over the SPKI of its TLS
/// cert's public key. Null until the cert exists.</param>
/// <param name="LastSeenAt">This Hub's last observed contact; null before the first one.</param>
/// <param name="Epoch">Per-Hub monotonic generation.</param>
public sealed record HubInfo(
    string DeviceId,
    string DeviceName,
    string PublicKey,
    IReadOnlyList<string> LanAddrs,
    int? Port,
    string TlsSpkiSha256,
    DateTimeOffset? LastSeenAt,
    long Epoch);

/// <summary>
/// The v1 Hub-pull identity answer — <c>{"hub":{…}}</c>: the house identity, or a null
/// <see cref="Hub"/> while unnamed.
/// </summary>
/// <param name="Hub">This Hub's identity; <c>null</c> when unset.</param>
public sealed record HubInfoResult(HubInfo Hub);

/// <summary>
/// The v1 Hub-pull merge POST body (<c>POST /api/v1/hub/heartbeat</c>). Deliberately no known-Hub
/// field: the Hub is identified from the client certificate.
/// </summary>
public sealed record HubHeartbeat(
    string TlsSpkiSha256,
    IReadOnlyList<string> LanAddrs,
    int Port,
    string AppVersion);

/// <param name="Epoch">Unix-ms epoch stamp.</param>
/// <param name="ServerTime">Server Unix-ms.</param>
public sealed record HubHeartbeatResult(long Epoch, long ServerTime);

/// <param name="Email">The account email.</param>
/// <param name="Password">The password itself, never a hash.</param>
public sealed record HubLoginInput(
    string Email,
    string Password)
{
    /// <summary>
    /// Replaces the compiler-generated ToString body so the record's text form, and any log that
    /// prints it, shows the email but never the password.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Email = ").Append(Email);
        // A null password prints as nothing and any other value, including an empty one, as a
        // fixed mask, so the output never reveals the password's length or content.
        builder.Append(", Password = ").Append(Password is null ? "" : "***");
        return true;
    }
}
