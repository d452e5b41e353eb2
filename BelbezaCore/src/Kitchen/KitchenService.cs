/*
 * Defines the kitchen order-flow API, its lane states and the JSON-mapped transfer types. Every
 * KitchenService method ignores its arguments: action methods return an already completed task,
 * and query methods return newly built objects with default contents.
 */
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Belbeza.Core.Cache;
using Belbeza.Core.Hosting;
using Belbeza.Core.Network;
using Belbeza.Core.Sync;

namespace Belbeza.Core.Kitchen;

/// <summary>
/// No explicit values are set, so Pending is 0 and Pickup is 5, and reordering the members changes
/// their numbers.
/// </summary>
public enum KitchenLane
{
    Pending,
    InProgress,
    Done,
    Cancelled,
    OutOfStock,
    Pickup
}

public sealed class KitchenService
{
    /// <summary>
    /// Returns a new board whose Date is null, whatever date, sector or flag is passed.
    /// </summary>
    public Task<KitchenBoard> GetBoardAsync(DateOnly date, string? sectorId, bool includeFinalized, CancellationToken ct)
        => Task.FromResult(new KitchenBoard());

    public Task StartAsync(string orderId, string? itemId, CancellationToken ct) => Task.CompletedTask;
    public Task WorkOnAsync(string orderId, string? equipmentId, CancellationToken ct) => Task.CompletedTask;
    public Task ReadyAsync(string orderId, string? itemId, CancellationToken ct) => Task.CompletedTask;
    public Task OutOfStockAsync(string orderId, string itemId, CancellationToken ct) => Task.CompletedTask;
    public Task RetryItemAsync(string orderId, string itemId, CancellationToken ct) => Task.CompletedTask;
    public Task ViewerLeftAsync(string orderId, string itemId, CancellationToken ct) => Task.CompletedTask;
    public Task DeliveredAsync(string orderId, CancellationToken ct) => Task.CompletedTask;
    public Task CancelOrderAsync(string orderId, CancellationToken ct) => Task.CompletedTask;
    public Task CancelItemAsync(string orderId, string itemId, CancellationToken ct) => Task.CompletedTask;

    /// <summary>
    /// Ok is always false, because a new KitchenReprintResult keeps the default for the flag.
    /// </summary>
    public Task<KitchenReprintResult> ReprintTicketAsync(string orderId, string? equipmentId, CancellationToken ct)
        => Task.FromResult(new KitchenReprintResult());

    /// <summary>
    /// Always yields a new empty list, whatever the scope.
    /// </summary>
    public Task<System.Collections.Generic.List<KitchenRecent>> GetRecentAsync(string scope, CancellationToken ct)
        => Task.FromResult(new System.Collections.Generic.List<KitchenRecent>());
}

public sealed class KitchenBoard
{
    [JsonPropertyName("date")]
    public string? Date { get; set; }
}

public sealed class KitchenOrder
{
    /// <summary>
    /// Id defaults to an empty string instead of null, unlike the nullable ids in the other types.
    /// </summary>
    [JsonPropertyName("id")]
    public string Id { get; set; } = "";
}

public sealed class KitchenRecent
{
    [JsonPropertyName("id")]
    public string? Id { get; set; }
}

public sealed class KitchenReprintResult
{
    [JsonPropertyName("ok")]
    public bool Ok { get; set; }
}

public sealed class KitchenItemActionInput
{
    /// <summary>
    /// The item and order action inputs each carry only a nullable sector id under the JSON name
    /// "sectorId".
    /// </summary>
    [JsonPropertyName("sectorId")]
    public string? SectorId { get; set; }
}

public sealed class KitchenOrderActionInput
{
    [JsonPropertyName("sectorId")]
    public string? SectorId { get; set; }
}
