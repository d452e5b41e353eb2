/*
 * Adapts a shared DeviceIdentity to IHubDeviceSigner by passing authorization, payload signing and
 * the hub clock offset straight through to that identity.
 */
using System.Security.Cryptography;
using System.Text.Json;
using Belbeza.Core.Api;
using Belbeza.Core.Data;
using Belbeza.Core.Security;

namespace Belbeza.Core.Hub.Client;

/// <summary>Ponte entre o <see cref="DeviceIdentity"/> compartilhado e o formato do hub-link.</summary>
public sealed class DeviceIdentitySigner : IHubDeviceSigner
{
    private readonly DeviceIdentity _identity;
    public DeviceIdentitySigner(DeviceIdentity identity) => _identity = identity;
    public string Authorization() => _identity.Authorization();
    public string Sign(string payload) => _identity.Sign(payload);
    /// <summary>
    /// No copy is kept: setting the offset here changes HubClockOffsetMs on the shared identity
    /// itself.
    /// </summary>
    public long ClockOffsetMs { get => _identity.HubClockOffsetMs; set => _identity.HubClockOffsetMs = value; }
}
