
/*
 * Immutable records describing promotions: a full Promotion with its item lines and sales totals,
 * a shorter row built from it by ToRow, and counts per status.
 */
namespace Belbeza.Core.Api;

public sealed record PromotionItem(
    string ProductId, string Kind, long Value,
    string Code, string Description, long? PriceCents,
    string ProductStatus);

public sealed record Promotion(
    string Id, int Number, string Name,
    string? StartsAt, string? EndsAt, bool Paused,
    string Status, int ItemsCount,
    IReadOnlyList<string> Preview,
    IReadOnlyList<long> PercentRange, IReadOnlyList<long> AmountRange,
    int SalesCount, long DiscountGivenCents, int Version,
    IReadOnlyList<PromotionItem> Items,
    string CreatedAt, string? UpdatedAt, string? CreatedByName,
    IReadOnlyList<int>? Weekdays = null)
{
    /// <summary>
    /// Copies the summary fields in order, leaving out Version, Items and the creation and update
    /// details; Weekdays passes through and may be null.
    /// </summary>
    public PromotionRow ToRow() => new(
        Id, Number, Name, StartsAt, EndsAt, Paused, Status,
        ItemsCount, Preview, PercentRange, AmountRange,
        SalesCount, DiscountGivenCents, Weekdays);
}

public sealed record PromotionCounts(
    int All, int Active, int Scheduled, int Paused, int Ended);
