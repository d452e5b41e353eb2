/*
 * Holds one device's ping fields: epoch, time, handshake and reauth wishes, last error.
 */
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

public sealed record HubPingControl(
    string DeviceId,
    long Epoch,
    long Time,
    bool HandshakeWanted,
    bool ReauthWanted,
    string? LastError = null);
