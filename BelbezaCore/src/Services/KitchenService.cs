/*
 * Wraps the kitchen HTTP endpoints in two typed clients that both call through a shared
 * BelbezaApi. KitchenService builds paths under the /kitchen prefix and turns optional sector
 * lists and numbers into query strings or request bodies. The api helpers do its serializing with
 * KitchenJson's generated metadata. KitchenDeviceClient serializes its own bodies and sends them
 * with DeviceCallAsync under /api/device. It reads the raw response text with a private Parse that
 * throws ApiException when no object comes back. Neither class keeps state beyond the api passed
 * to its constructor.
 */
using System.Net.Http;
using System.Text.Json;
using Belbeza.Core.Api;
using Belbeza.Core.Kitchen;

namespace Belbeza.Core.Services;

/// <summary>
/// Back-office kitchen API: board, recent orders, item and order actions,
/// sectors, settings and printers.
/// </summary>
public sealed class KitchenService(BelbezaApi api)
{
    /// <summary>
    /// Route prefix joined to every KitchenService path, so changing it moves all back-office
    /// kitchen calls together.
    /// </summary>
    private const string B = "/kitchen";

    /// <summary>
    /// Joins ids with commas, for example ["a","b"] becomes "a,b"; a null or empty collection
    /// yields an empty string.
    /// </summary>
    private static string Csv(IReadOnlyCollection<string>? ids)
        => ids is { Count: > 0 } ? string.Join(',', ids) : "";

    /// <summary>
    /// A null or empty sector list passes null for that key rather than an empty string. The since
    /// value is formatted with the invariant culture so the query text does not depend on the
    /// device locale.
    /// </summary>
    public Task<KitchenBoard> BoardAsync(IReadOnlyCollection<string>? sectors, long? since, CancellationToken ct = default) =>
        api.GetAsync($"{B}/board" + BelbezaApi.Query(
                ("sectors", sectors is { Count: > 0 } ? Csv(sectors) : null),
                ("since", since.HasValue ? since.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : null)),
            KitchenJson.Default.KitchenBoard, ct);

    /// <summary>
    /// Same sector handling as BoardAsync. The limit is always sent and defaults to 20.
    /// </summary>
    public Task<KitchenRecent> RecentAsync(IReadOnlyCollection<string>? sectors, int limit = 20, CancellationToken ct = default) =>
        api.GetAsync($"{B}/recent" + BelbezaApi.Query(
                ("sectors", sectors is { Count: > 0 } ? Csv(sectors) : null),
                ("limit", limit.ToString(System.Globalization.CultureInfo.InvariantCulture))),
            KitchenJson.Default.KitchenRecent, ct);

    /// <summary>
    /// The id is placed into the path as given, with no escaping here.
    /// </summary>
    public Task<KitchenOrder> OrderAsync(string id, CancellationToken ct = default) =>
        api.GetAsync($"{B}/orders/{id}", KitchenJson.Default.KitchenOrder, ct);

    /// <summary>
    /// Marks one item of an order; eventId is carried in the body and may be null. The updated
    /// order is returned.
    /// </summary>
    public Task<KitchenOrder> ReadyAsync(string orderId, string itemId, string? eventId = null, CancellationToken ct = default) =>
        api.PostAsync($"{B}/orders/{orderId}/items/{itemId}/ready",
            new KitchenItemActionInput(eventId), KitchenJson.Default.KitchenItemActionInput,
            KitchenJson.Default.KitchenOrder, ct);

    /// <summary>
    /// Same request shape as ReadyAsync on the undo route, returning the updated order.
    /// </summary>
    public Task<KitchenOrder> UndoAsync(string orderId, string itemId, string? eventId = null, CancellationToken ct = default) =>
        api.PostAsync($"{B}/orders/{orderId}/items/{itemId}/undo",
            new KitchenItemActionInput(eventId), KitchenJson.Default.KitchenItemActionInput,
            KitchenJson.Default.KitchenOrder, ct);

    /// <summary>
    /// An empty sectorIds list is sent as null, the same as passing no list at all.
    /// </summary>
    public Task<KitchenOrder> DoneAsync(string orderId, IReadOnlyList<string>? sectorIds, string? eventId = null, CancellationToken ct = default) =>
        api.PostAsync($"{B}/orders/{orderId}/done",
            new KitchenOrderActionInput(sectorIds is { Count: > 0 } ? sectorIds : null, eventId),
            KitchenJson.Default.KitchenOrderActionInput, KitchenJson.Default.KitchenOrder, ct);

    public Task<KitchenOrder> ReopenAsync(string orderId, IReadOnlyList<string>? sectorIds, string? eventId = null, CancellationToken ct = default) =>
        api.PostAsync($"{B}/orders/{orderId}/reopen",
            new KitchenOrderActionInput(sectorIds is { Count: > 0 } ? sectorIds : null, eventId),
            KitchenJson.Default.KitchenOrderActionInput, KitchenJson.Default.KitchenOrder, ct);

    /// <summary>
    /// Uses the same body as DoneAsync and ReopenAsync but deserializes a reprint result instead of
    /// an order.
    /// </summary>
    public Task<KitchenReprintResult> ReprintAsync(string orderId, IReadOnlyList<string>? sectorIds, string? eventId = null, CancellationToken ct = default) =>
        api.PostAsync($"{B}/orders/{orderId}/reprint",
            new KitchenOrderActionInput(sectorIds is { Count: > 0 } ? sectorIds : null, eventId),
            KitchenJson.Default.KitchenOrderActionInput, KitchenJson.Default.KitchenReprintResult, ct);

    public Task<List<KitchenSector>> SectorsAsync(CancellationToken ct = default) =>
        api.GetAsync($"{B}/sectors", KitchenJson.Default.ListKitchenSector, ct);

    public Task<KitchenSettings> SettingsAsync(CancellationToken ct = default) =>
        api.GetAsync($"{B}/settings", KitchenJson.Default.KitchenSettings, ct);

    public Task<List<KitchenPrinter>> PrintersAsync(CancellationToken ct = default) =>
        api.GetAsync($"{B}/printers", KitchenJson.Default.ListKitchenPrinter, ct);

    /// <summary>
    /// The copies value stays null unless given. The server's full printer list is returned after
    /// the change.
    /// </summary>
    public Task<List<KitchenPrinter>> SetPrinterSectorsAsync(
        string printerId,
        IReadOnlyList<string> sectorIds,
        int? copies = null,
        CancellationToken ct = default) =>
        api.PutAsync($"{B}/printers/{printerId}/sectors",
            new KitchenPrinterSectorsInput(sectorIds, copies),
            KitchenJson.Default.KitchenPrinterSectorsInput,
            KitchenJson.Default.ListKitchenPrinter, ct);

    /// <summary>
    /// Sends the caller's update object as the body to the same sectors route that
    /// SetPrinterSectorsAsync uses.
    /// </summary>
    public Task<List<KitchenPrinter>> UpdatePrinterAsync(
        string printerId,
        KitchenPrinterUpdateInput input,
        CancellationToken ct = default) =>
        api.PutAsync($"{B}/printers/{printerId}/sectors",
            input,
            KitchenJson.Default.KitchenPrinterUpdateInput,
            KitchenJson.Default.ListKitchenPrinter, ct);

    public Task<List<KitchenPrinter>> AddNetworkPrinterAsync(
        KitchenNetworkPrinterInput input,
        CancellationToken ct = default) =>
        api.PostAsync($"{B}/printers/network",
            input,
            KitchenJson.Default.KitchenNetworkPrinterInput,
            KitchenJson.Default.ListKitchenPrinter, ct);

    /// <summary>
    /// The DELETE carries no body and is answered with the remaining printer list.
    /// </summary>
    public Task<List<KitchenPrinter>> RemovePrinterAsync(string printerId, CancellationToken ct = default) =>
        api.DeleteAsync($"{B}/printers/{printerId}",
            KitchenJson.Default.ListKitchenPrinter, ct);
}

/// <summary>
/// Device-side kitchen API: printer registration and print-job claim, ack and fail.
/// </summary>
public sealed class KitchenDeviceClient(BelbezaApi api) : IKitchenJobSource
{
    public async Task<KitchenDevicePrintersResult> PrintersAsync(
        IReadOnlyList<KitchenDevicePrinter> printers, CancellationToken ct = default)
    {
        // Device calls take an already serialized string, so each body is built with the generated
        // metadata before sending.
        var body = JsonSerializer.Serialize(
            new KitchenDevicePrintersInput(printers), KitchenJson.Default.KitchenDevicePrintersInput);
        // ConfigureAwait(false) keeps the continuation off any captured synchronization context.
        var res = await api.DeviceCallAsync(HttpMethod.Post, "/api/device/printers", body, ct: ct).ConfigureAwait(false);
        return Parse(res.Body, KitchenJson.Default.KitchenDevicePrintersResult);
    }

    /// <summary>
    /// The third claim field is always sent as null from here. Only the Jobs list of the parsed
    /// result is returned.
    /// </summary>
    public async Task<IReadOnlyList<KitchenPrintJob>> ClaimAsync(int max, int leaseSeconds, CancellationToken ct = default)
    {
        var body = JsonSerializer.Serialize(
            new KitchenClaimInput(max, leaseSeconds, null), KitchenJson.Default.KitchenClaimInput);
        var res = await api.DeviceCallAsync(HttpMethod.Post, "/api/device/kitchen/print-jobs/claim", body, ct: ct).ConfigureAwait(false);
        return Parse(res.Body, KitchenJson.Default.KitchenClaimResult).Jobs;
    }

    public async Task<string> AckAsync(string jobId, CancellationToken ct = default)
    {
        // Ack has no payload, so a literal empty JSON object is sent as the body.
        var res = await api.DeviceCallAsync(HttpMethod.Post, $"/api/device/kitchen/print-jobs/{jobId}/ack", "{}", ct: ct).ConfigureAwait(false);
        // Returns only the status string from the job-status response.
        return Parse(res.Body, KitchenJson.Default.KitchenJobStatus).Status;
    }

    public async Task<string> FailAsync(string jobId, string reason, CancellationToken ct = default)
    {
        var body = JsonSerializer.Serialize(
            new KitchenFailInput(reason), KitchenJson.Default.KitchenFailInput);
        var res = await api.DeviceCallAsync(HttpMethod.Post, $"/api/device/kitchen/print-jobs/{jobId}/fail", body, ct: ct).ConfigureAwait(false);
        // Like AckAsync, this returns only the job status string, here after sending the failure
        // reason.
        return Parse(res.Body, KitchenJson.Default.KitchenJobStatus).Status;
    }

    /// <summary>
    /// A null body and a body that deserializes to null both throw the same ApiException with code
    /// invalid_response and status 0. Malformed JSON surfaces as the serializer's own exception.
    /// </summary>
    private static T Parse<T>(string? text, System.Text.Json.Serialization.Metadata.JsonTypeInfo<T> info) =>
        text is null ? throw new ApiException("invalid_response", "Resposta inesperada do servidor.", 0) : JsonSerializer.Deserialize(text, info)
            ?? throw new ApiException("invalid_response", "Resposta inesperada do servidor.", 0);
}
