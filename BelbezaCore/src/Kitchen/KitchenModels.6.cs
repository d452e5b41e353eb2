/*
 * Declares the data shapes for kitchen settings, sectors, reprint results and recent orders, with
 * each settings property bound to a fixed JSON name through System.Text.Json attributes.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Kitchen;

/// <summary>
/// Message is the only optional member and defaults to null when the constructor omits it.
/// </summary>
public readonly record struct KitchenSettings(
    [property: JsonPropertyName("pollMs")]       int PollMs,
    [property: JsonPropertyName("staleMaxSecs")] int StaleMaxSecs,
    [property: JsonPropertyName("recentDays")]   int RecentDays,
    [property: JsonPropertyName("minTicketSecs")] string MinTicketSecs,
    [property: JsonPropertyName("askOrderNumber")] bool AskOrderNumber,
    [property: JsonPropertyName("message")]       string? Message = null);

public sealed record KitchenSector(
    string Id,
    string Name,
    string Kind,
    int    Position,
    bool   Active);

public sealed record KitchenReprintResult(int Jobs);

public sealed record KitchenRecent(IReadOnlyList<KitchenOrder> Orders);
