/*
 * Two immutable records carry one kitchen order line and its optional pizza details, with string
 * fields that drive computed flags; JsonIgnore keeps those flags out of serialized JSON.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Kitchen;

public sealed record KitchenItem(
    string Id,
    int Line,
    string SectorId,
    string? ProductId,
    string? Description,
    decimal Quantity,
    decimal CanceledQty,
    string? Note,
    KitchenPizzaInfo? Pizza,
    string? ComboName,
    int PrepMinutes,
    DateTimeOffset CreatedAt,
    DateTimeOffset? ReadyAt,
    string? ReadyByName,
    DateTimeOffset? CanceledAt,
    string Status)
{
    /// <summary>
    /// The match is exact and case-sensitive, so "Ready" or null reads as not ready.
    /// </summary>
    [JsonIgnore]
    public bool IsReady => Status == "ready";
    [JsonIgnore]
    public bool IsCanceled => Status == "canceled";
}

public sealed record KitchenPizzaInfo(
    string SizeName,
    IReadOnlyList<KitchenPizzaFlavor> Flavors,
    string? Crust,
    string? Dough,
    IReadOnlyList<KitchenPizzaChange> Extras,
    IReadOnlyList<KitchenPizzaChange> Removals,
    string? ComboName,
    string? Note,
    string? Line = null)
{
    /// <summary>
    /// Line defaults to null, leaving all three flags false unless a matching lowercase value is
    /// given.
    /// </summary>
    [JsonIgnore]
    public bool IsAcai => Line == "acai";
    [JsonIgnore]
    public bool IsSorvete => Line == "sorvete";
    [JsonIgnore]
    public bool IsBurger => Line == "burger";
}
