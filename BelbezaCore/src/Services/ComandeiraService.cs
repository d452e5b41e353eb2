/*
 * Wraps the comandeira API calls for configuration and tickets. IssueAsync posts a new ticket and
 * retries only when the call fails offline or with the hub offline, waiting RetryDelays[attempt]
 * between tries. TicketAsync fetches one ticket by id as raw JSON and hands it to ParseTicket,
 * which reads either a wrapped or a bare ticket.
 */
using System;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Belbeza.Core.Api;

namespace Belbeza.Core.Services;

/* Client for the comandeira endpoints: configuration and tickets. */
public sealed class ComandeiraService(BelbezaApi api)
{
    /// <summary>Delays before each retry of a ticket issue that failed while offline.</summary>
    public static readonly TimeSpan[] RetryDelays =
    [
        TimeSpan.FromSeconds(1),
        TimeSpan.FromSeconds(3),
    ];

    public Task<ComandeiraConfig> ConfigAsync(CancellationToken ct = default) =>
        api.GetAsync("/comandeira/config", BelbezaJson.Default.ComandeiraConfig, ct);

    public async Task<ComandeiraTicket> IssueAsync(ComandeiraTicketInput input, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(input);
        // The loop has no exit condition; it ends by returning or by an exception. With two
        // delays: attempt 0 fails, wait 1s; attempt 1 fails, wait 3s; attempt 2's failure
        // propagates. Other errors propagate at once.
        for (var attempt = 0; ; attempt++)
        {
            try
            {
                var r = await api.PostAsync<ComandeiraTicketInput, ComandeiraTicketResult>(
                    "/comandeira/tickets", input,
                    BelbezaJson.Default.ComandeiraTicketInput, BelbezaJson.Default.ComandeiraTicketResult, ct).ConfigureAwait(false);
                // A success whose Ticket is null becomes an invalid_response error with status 0,
                // so callers never get a null ticket.
                return r.Ticket ?? throw new ApiException("invalid_response", "Resposta inesperada do servidor.", 0);
            }
            catch (ApiException ex) when ((ex.Offline || ex.HubOffline) && attempt < RetryDelays.Length)
            {
                // The wait observes ct, so cancelling during a pause ends the issue with
                // cancellation instead of another attempt.
                await Task.Delay(RetryDelays[attempt], ct).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// The id is escaped so characters such as slashes stay inside a single path segment.
    /// </summary>
    public async Task<ComandeiraTicket> TicketAsync(string id, CancellationToken ct = default) =>
        ParseTicket(await api.GetAsync(
            "/comandeira/tickets/" + Uri.EscapeDataString(id), BelbezaJson.Default.JsonElement, ct).ConfigureAwait(false));

    /* Accepts either an object carrying "ticket" or the ticket itself, and
       never returns null: an unreadable answer raises "invalid_response". */
    public static ComandeiraTicket ParseTicket(JsonElement json) =>
        JsonSerializer.Deserialize(
            json.ValueKind == JsonValueKind.Object
            && json.TryGetProperty("ticket", out var ticket)
            && ticket.ValueKind == JsonValueKind.Object
                ? ticket : json,
            BelbezaJson.Default.ComandeiraTicket)
        ?? throw new ApiException("invalid_response", "Resposta inesperada do servidor.", 0);
}
