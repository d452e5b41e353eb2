using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Belbeza.Core.Api;

namespace Belbeza.Core.Hub;

/// <summary>
/// The cloud surface the Central talks to.
/// </summary>
public interface IHubCloud
{
    Task<HubInfo> InfoAsync(CancellationToken ct = default);
    Task<HubHeartbeatResult> HeartbeatAsync(HubHeartbeat body, CancellationToken ct = default);
    /// <summary>The hub's current roster; <paramref name="knownVersion"/> turns
    /// repeat calls into a cheap 304.</summary>
    Task<HubRosterFetch> RosterAsync(string? knownVersion, CancellationToken ct = default);

    // ========== tables-v1 ==========
    /// <summary>Snapshot of the module's tables.</summary>
    Task<string> TablesSnapshotAsync(string moduleId, CancellationToken ct = default);

    /// <summary>This hub's own outbox, in order.</summary>
    Task<HubReplayResult> ReplayAsync(HubReplayRequest body, CancellationToken ct = default)
        => throw new ApiException("not_available", "A nuvem ainda não recebe o registro da central.", 404);

    /// <summary>The cloud's changes since <paramref name="since"/>.</summary>
    Task<string> TablesChangesAsync(string moduleId, long since, CancellationToken ct = default)
        => throw new ApiException("not_available", "A nuvem ainda não envia as mudanças das mesas.", 404);

    // ========== kitchen ==========
    /// <summary>Fila da cozinha deste hub.</summary>
    Task<string> KitchenChangesAsync(long since, CancellationToken ct = default)
        => throw new ApiException("not_available", "A nuvem ainda não envia a Cozinha.", 404);
    /// <summary>Confirma a impressão de um job.</summary>
    Task KitchenAckAsync(string jobId, CancellationToken ct = default)
        => throw new ApiException("not_available", "A nuvem ainda não recebe a confirmação da impressão.", 404);

    // ========== cash ==========
    /// <summary>Cash mirror for the hub. <paramref name="knownVersion"/> turns
    /// repeat calls into a 304.</summary>
    Task<HubCashFetch> CashAsync(string? knownVersion, CancellationToken ct = default)
        => throw new ApiException("not_available", "A nuvem ainda não envia a base do caixa.", 404);
}

