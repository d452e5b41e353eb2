/*
 * Settings records for the API host and the identity it works with. AuthTicket ties a company and
 * user, optionally under a MasterId, to a profile and an expiry. ApiOptions carries the host's
 * listening and bridge settings.
 */
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http.Features;
using Belbeza.Core.Data;
using System.Net.Http.Headers;

namespace Belbeza.Core.Api;

public sealed class AuthTicket
{
    public long? MasterId { get; init; }
    public long CompanyId { get; init; }
    public long UserId { get; init; }
    public string Profile { get; init; } = "operator";
    public DateTimeOffset ExpiresAt { get; init; }
}

public sealed class ApiOptions
{
    /// <summary>
    /// Port defaults to 7842 and BridgeTimeoutSeconds to 30 when not set, while BridgePort defaults
    /// to 0.
    /// </summary>
    public int Port { get; init; } = 7842;
    public bool Realm { get; init; }
    public string? DataDir { get; init; }
    public int BridgePort { get; init; }
    public int BridgeTimeoutSeconds { get; init; } = 30;
    public CancellationToken StopToken { get; init; }
    public Action? OnStop { get; init; }
}
