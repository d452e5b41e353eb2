/*
 * Exposes the cloud's device hub endpoints as typed calls, each sending one request through the
 * injected api's DeviceCallAsync and either deserializing the body with source-generated JSON
 * metadata or returning it as raw text. Most paths sit under the shared Base prefix; the kitchen
 * ack is the one exception. Roster and cash pulls are conditional: a known version goes out
 * quoted, and a not-modified reply short-circuits the body. Whenever a body is required but
 * absent, the call throws an ApiException coded "invalid_response" with status 0.
 */
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Belbeza.Core.Api;

namespace Belbeza.Core.Hub;

/// <summary>
/// Talks to the cloud through an injected <see cref="BelbezaApi"/>, which
/// handles device authentication.
/// </summary>
public sealed class HubCloudClient : IHubCloud
{
    private readonly BelbezaApi api;
    private const string Base = "/api/device/hub";

    public HubCloudClient(BelbezaApi api)
    {
        this.api = api;
    }

    public async Task<HubInfo> InfoAsync(CancellationToken ct = default)
    {
        var r = await api.DeviceCallAsync(HttpMethod.Get, $"{Base}/info", null, null, ct).ConfigureAwait(false);
        return Parse(r.Body, HubJson.Default.HubInfoResult).Hub;
    }

    public async Task<HubHeartbeatResult> HeartbeatAsync(HubHeartbeat body, CancellationToken ct = default)
    {
        var json = JsonSerializer.Serialize(body, HubJson.Default.HubHeartbeat);
        var r = await api.DeviceCallAsync(HttpMethod.Put, $"{Base}/heartbeat", json, null, ct).ConfigureAwait(false);
        return Parse(r.Body, HubJson.Default.HubHeartbeatResult);
    }

    public async Task<HubRosterFetch> RosterAsync(string? knownVersion, CancellationToken ct = default)
    {
        var r = await api.DeviceCallAsync(
            HttpMethod.Get, $"{Base}/roster", null,
            knownVersion is null ? null : $"\"{knownVersion}\"",
            ct).ConfigureAwait(false);
        // Quotes are stripped so versions round-trip in bare form: knownVersion v7 is sent as
        // "v7", and a reply ETag of "v7" comes back as v7.
        var etag = r.ETag?.Trim('"');
        // A 304 reply carries no body, so the result is flagged unchanged with a null body, and
        // the version falls back to knownVersion if the server sent no ETag.
        if (r.Status == (int)System.Net.HttpStatusCode.NotModified)
            return new HubRosterFetch(true, etag ?? knownVersion, null);
        // Any status other than 304 is treated as fresh content and must have a body, otherwise
        // the call throws.
        return new HubRosterFetch(
            false, etag,
            r.Body ?? throw new ApiException("invalid_response", "Resposta inesperada do servidor.", 0));
    }

    /// <summary>
    /// Cash-mirror pull, same ETag shape as <see cref="RosterAsync"/>.
    /// </summary>
    public async Task<HubCashFetch> CashAsync(string? knownVersion, CancellationToken ct = default)
    {
        var r = await api.DeviceCallAsync(
            HttpMethod.Get, $"{Base}/cash", null,
            knownVersion is null ? null : $"\"{knownVersion}\"",
            ct).ConfigureAwait(false);
        var etag = r.ETag?.Trim('"');
        if (r.Status == (int)System.Net.HttpStatusCode.NotModified)
            return new HubCashFetch(true, etag ?? knownVersion, null);
        return new HubCashFetch(
            false, etag,
            r.Body ?? throw new ApiException("invalid_response", "Resposta inesperada do servidor.", 0));
    }

    public async Task<string> TablesSnapshotAsync(string moduleId, CancellationToken ct = default)
    {
        // Only "tables" and "tabs" pass, and the check throws before any request is made; moduleId
        // is placed into the query string without escaping.
        if (moduleId != "tables" && moduleId != "tabs") throw new ArgumentOutOfRangeException(nameof(moduleId));
        var r = await api.DeviceCallAsync(
            HttpMethod.Get, $"{Base}/tables/snapshot?module={moduleId}", null, null, ct).ConfigureAwait(false);
        return r.Body ?? throw new ApiException("invalid_response", "Resposta inesperada do servidor.", 0);
    }

    public async Task<HubReplayResult> ReplayAsync(HubReplayRequest body, CancellationToken ct = default)
    {
        var json = JsonSerializer.Serialize(body, HubReplayJson.Default.HubReplayRequest);
        var r = await api.DeviceCallAsync(HttpMethod.Post, $"{Base}/replay", json, null, ct).ConfigureAwait(false);
        return Parse(r.Body, HubReplayJson.Default.HubReplayResult);
    }

    public async Task<string> TablesChangesAsync(string moduleId, long since, CancellationToken ct = default)
    {
        if (moduleId != "tables" && moduleId != "tabs") throw new ArgumentOutOfRangeException(nameof(moduleId));
        // since is formatted with the invariant culture, so 1234567 is always sent as plain digits
        // with no group separators.
        var r = await api.DeviceCallAsync(
            HttpMethod.Get, $"{Base}/tables/changes?module={moduleId}&since={since.ToString(System.Globalization.CultureInfo.InvariantCulture)}", null, null, ct).ConfigureAwait(false);
        return r.Body ?? throw new ApiException("invalid_response", "Resposta inesperada do servidor.", 0);
    }

    public async Task<string> KitchenChangesAsync(long since, CancellationToken ct = default)
    {
        var r = await api.DeviceCallAsync(
            HttpMethod.Get, $"{Base}/kitchen/changes?since={since.ToString(System.Globalization.CultureInfo.InvariantCulture)}", null, null, ct).ConfigureAwait(false);
        return r.Body ?? throw new ApiException("invalid_response", "Resposta inesperada do servidor.", 0);
    }

    public async Task KitchenAckAsync(string jobId, CancellationToken ct = default)
    {
        // This path lies outside Base, and the call sends an empty JSON object as its body. The
        // response is discarded, and jobId is inserted into the path exactly as given.
        await api.DeviceCallAsync(HttpMethod.Post, $"/api/device/kitchen/print-jobs/{jobId}/ack", "{}",
            null, ct).ConfigureAwait(false);
    }

    /// <summary>
    /// A null body and a body that deserializes to null, such as the JSON literal null, both end in
    /// the same ApiException, so callers never receive null.
    /// </summary>
    private static T Parse<T>(string? text, JsonTypeInfo<T> info) =>
        (text is null ? default : JsonSerializer.Deserialize(text, info))
        ?? throw new ApiException("invalid_response", "Resposta inesperada do servidor.", 0);
}
