/*
 * Immutable records that carry hub firewall rule settings, the result of a firewall check, the
 * outcome of a login attempt and an established session.
 */
using Belbeza.Core;
using Microsoft.Data.Sqlite;

namespace Belbeza.Core.Hub;

public sealed record HubFirewallRule(
    string Name,
    bool Enabled,
    bool Allow,
    bool Inbound,
    int Protocol,
    string LocalPorts,
    string Program,
    int Profiles);

public sealed record HubFirewallCheck(
    HubFirewallState State,
    int CurrentProfiles,
    bool FirewallOn)
{
    /// <summary>Whether the hub still needs inbound firewall rules registered.</summary>
    public bool NeedsRules => State is HubFirewallState.Missing or HubFirewallState.ProfilesOnly;
}

public sealed record HubLoginOutcome(string? Error, string? Token = null, HubRosterMember? Member = null, DateTimeOffset? Until = null)
{
    /// <summary>
    /// Success depends only on Error being null, so Token, Member and Until may still be null when
    /// Ok is true.
    /// </summary>
    public bool Ok => Error is null;
}

public sealed record HubSession(string DeviceId, HubRosterMember Member, string Kind, DateTimeOffset CreatedAt, DateTimeOffset? ExpiresAt);
