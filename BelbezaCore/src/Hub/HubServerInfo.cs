/*
 * Reads a server's runtime role, transport profile and its reason, and its HTTP, HTTPS and socket
 * ports from JSON. The property names are fixed so that the keys must match exactly.
 */
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

public sealed record HubServerInfo(
    [property: JsonPropertyName("RuntimeRole")] string? RuntimeRole,
    [property: JsonPropertyName("TransportProfile")] string? TransportProfile,
    [property: JsonPropertyName("TransportProfileReason")] string? TransportProfileReason,
    [property: JsonPropertyName("HttpPort")] int HttpPort,
    [property: JsonPropertyName("HttpsPort")] int HttpsPort,
    [property: JsonPropertyName("SoketsPort")] int SoketsPort,
    [property: JsonPropertyName("SoketsTlsPort")] int SoketsTlsPort);
