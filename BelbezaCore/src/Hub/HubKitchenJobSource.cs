/*
 * Serves kitchen print jobs to one device by calling the hub engine directly with that device's
 * id. Each public method serializes its input with the KitchenJson context and sends it as a POST
 * through CallAsync to a device kitchen print-jobs path. It then deserializes the JSON reply, and
 * a missing reply field falls back to a fixed default. CallAsync turns any non-2xx status into an
 * ApiException, so callers only see parsed results or that exception.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

using Belbeza.Core.Api;
using Belbeza.Core.Kitchen;

namespace Belbeza.Core.Hub;

/// <summary>IKitchenJobSource directo contra el HubTablesEngine, atado a un device.</summary>
public sealed class HubKitchenJobSource : IKitchenJobSource
{
    /// <summary>
    /// Shared by every call. Requests are handled as if they came from _deviceId.
    /// </summary>
    private readonly HubTablesEngine _engine;
    private readonly string _deviceId;

    public HubKitchenJobSource(HubTablesEngine engine, string deviceId)
    {
        _engine = engine;
        _deviceId = deviceId;
    }

    /// <summary>
    /// POST device-facing a través del engine. Un 2xx es éxito; otro status trae su error.
    /// </summary>
    private async Task<string> CallAsync(string path, string body, CancellationToken ct)
    {
        var rsp = await _engine.HandleDeviceAsync(_deviceId, true, "POST", path, Encoding.UTF8.GetBytes(body), ct).ConfigureAwait(false);
        // Any status from 200 to 299 returns the body as-is, without looking at its content.
        if (rsp.Status is >= 200 and < 300)
            return rsp.Json;
        // Cuerpo JSON de Belbeza: { "error": "<code>" }.
        var code = $"http_{rsp.Status}";
        try
        {
            using var doc = JsonDocument.Parse(rsp.Json);
            code = doc.RootElement.TryGetProperty("error", out var e) ? e.GetString() ?? code : code;
        }
        catch (JsonException) { }
        throw new ApiException(code, ApiMessages.Of(code, rsp.Status), rsp.Status);
    }

    public async Task<IReadOnlyList<KitchenPrintJob>> ClaimAsync(int max, int leaseSeconds, CancellationToken ct = default)
    {
        var raw = await CallAsync("/api/device/kitchen/print-jobs/claim",
            JsonSerializer.Serialize(new KitchenClaimInput(max, leaseSeconds, null), KitchenJson.Default.KitchenClaimInput), ct).ConfigureAwait(false);
        var parsed = JsonSerializer.Deserialize(raw, KitchenJson.Default.KitchenClaimResult);
        // A JSON body of "null" deserializes to null, which yields an empty job list instead of a
        // null reference.
        return (parsed ?? new KitchenClaimResult(System.Array.Empty<KitchenPrintJob>())).Jobs;
    }

    public async Task<string> AckAsync(string jobId, CancellationToken ct = default)
    {
        var raw = await CallAsync($"/api/device/kitchen/print-jobs/{jobId}/ack", "{}", ct).ConfigureAwait(false);
        // Used when the reply is null or has no status.
        return JsonSerializer.Deserialize(raw, KitchenJson.Default.KitchenJobStatus)?.Status ?? "printed";
    }

    public async Task<string> FailAsync(string jobId, string reason, CancellationToken ct = default)
    {
        var raw = await CallAsync($"/api/device/kitchen/print-jobs/{jobId}/fail",
            JsonSerializer.Serialize(new KitchenFailInput(reason), KitchenJson.Default.KitchenFailInput), ct).ConfigureAwait(false);
        // The fallback here differs from AckAsync's. A failed job whose reply lacks a status is
        // reported as "pending".
        return JsonSerializer.Deserialize(raw, KitchenJson.Default.KitchenJobStatus)?.Status ?? "pending";
    }
}
