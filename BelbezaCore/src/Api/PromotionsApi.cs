/*
 * Immutable record shapes for promotion data: per-product discount items, live campaigns grouped
 * under a signature, and summary rows carrying item counts, value ranges and sales totals.
 */
using System.Web;

namespace Belbeza.Core.Api;

public sealed record PromotionItemInput(string ProductId, string Kind, long Value);

public sealed record LivePromotion(string Id, string Name, string StartsAt, string EndsAt, IReadOnlyList<PromotionItemInput> Items, IReadOnlyList<int>? Weekdays = null);

public sealed record LivePromotions(string Signature, bool Unchanged, IReadOnlyList<LivePromotion> Campaigns);

/// <summary>
/// Weekdays is optional and becomes null when a caller leaves it out, while the discount total is a
/// whole number of cents held in a long.
/// </summary>
public sealed record PromotionRow(string Id, int Number, string Name, string StartsAt, string EndsAt, bool Paused, string Status, int ItemsCount, IReadOnlyList<string> Preview, IReadOnlyList<long> PercentRange, IReadOnlyList<long> AmountRange, int SalesCount, long DiscountGivenCents, IReadOnlyList<int>? Weekdays = null);
