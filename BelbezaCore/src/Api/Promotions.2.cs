/*
 * Immutable promotion models that are filled only through their constructors. There is a Promotion
 * with its items, schedule and weekday filter, a PromotionPage of promotions with a total and
 * PromotionCounts, and LivePromotions pairing counts with a page. PromotionInput carries the
 * editable fields. Each type has get-only properties and one public constructor, so
 * System.Text.Json builds them by matching JSON names to constructor parameters.
 * Promotion.WeekdaysDisplay turns the weekday list into a short label.
 */
namespace Belbeza.Core.Api;

/// <summary>
/// Counts appears both here and inside Page; the two are separate values and nothing keeps them
/// equal.
/// </summary>
public sealed class LivePromotions(PromotionCounts counts, PromotionPage page)
{
    public PromotionCounts Counts { get; } = counts;
    public PromotionPage Page { get; } = page;
}

public sealed class PromotionPage
{
    public PromotionPage(
        IReadOnlyList<Promotion> items,
        int total,
        PromotionCounts counts
    )
    {
        Items = items;
        Total = total;
        Counts = counts;
    }

    public PromotionCounts Counts { get; }

    public IReadOnlyList<Promotion> Items { get; }

    public int Total { get; }
}

public sealed class Promotion
{
    /// <summary>
    /// The weekdays parameter defaults to null, so a payload without a weekdays field yields null,
    /// which the display treats as every day.
    /// </summary>
    public Promotion(
        string id,
        int number,
        string name,
        string startsAt,
        string endsAt,
        bool paused,
        string status,
        int itemsCount,
        IReadOnlyList<string>? preview,
        IReadOnlyList<long>? percentRange,
        IReadOnlyList<long>? amountRange,
        int salesCount,
        long discountGivenCents,
        int version,
        IReadOnlyList<PromotionItem> items,
        string? createdAt,
        string? updatedAt,
        string? createdByName,
        IReadOnlyList<int>? weekdays = null
    )
    {
        Id = id;
        Number = number;
        Name = name;
        StartsAt = startsAt;
        EndsAt = endsAt;
        Paused = paused;
        Status = status;
        ItemsCount = itemsCount;
        Preview = preview;
        PercentRange = percentRange;
        AmountRange = amountRange;
        SalesCount = salesCount;
        DiscountGivenCents = discountGivenCents;
        Version = version;
        Items = items;
        CreatedAt = createdAt;
        UpdatedAt = updatedAt;
        CreatedByName = createdByName;
        Weekdays = weekdays;
    }

    public IReadOnlyList<long>? AmountRange { get; }

    public string? CreatedAt { get; }

    public string? CreatedByName { get; }

    public long DiscountGivenCents { get; }

    public string? EndsAt { get; }

    public string? Id { get; }

    public IReadOnlyList<PromotionItem> Items { get; }

    public int ItemsCount { get; }

    public string? Name { get; }

    public int Number { get; }

    public bool Paused { get; }

    public IReadOnlyList<long>? PercentRange { get; }

    public IReadOnlyList<string>? Preview { get; }

    public int SalesCount { get; }

    public string? StartsAt { get; }

    public string? Status { get; }

    public string? UpdatedAt { get; }

    /// <summary>
    /// Dias da semana em que vale (0=dom … 6=sáb).
    /// Ausente/vazio/com todos os 7 = sempre vale.
    /// </summary>
    public IReadOnlyList<int>? Weekdays { get; }

    public int Version { get; }

    /// <summary>
    /// Null, empty and exactly seven entries all give "Sempre". Otherwise the days are sorted,
    /// values outside 0–6 are skipped, and the names are joined with " · ". For example, [5, 1, 3]
    /// gives "seg · qua · sex". Seven entries give "Sempre" even if some repeat.
    /// </summary>
    public string WeekdaysDisplay
    {
        get
        {
            if (Weekdays is not { Count: > 0 })
                return "Sempre";
            if (Weekdays.Count == 7)
                return "Sempre";
            string[] names = ["dom", "seg", "ter", "qua", "qui", "sex", "sáb"];
            var list = new List<string>();
            // Duplicates are not removed, so [1, 1] yields "seg · seg".
            foreach (var wd in Weekdays.Order())
            {
                if (wd is >= 0 and <= 6)
                    list.Add(names[wd]);
            }

            // If every value was out of range, the list is empty and the label falls back to
            // "Sempre".
            return list.Count == 0 ? "Sempre" : string.Join(" · ", list);
        }
    }
}

public sealed class PromotionInput
{
    public PromotionInput(
        string? name,
        string? startsAt,
        string? endsAt,
        bool paused,
        IReadOnlyList<int>? weekdays,
        IReadOnlyList<PromotionItem> items
    )
    {
        Name = name;
        StartsAt = startsAt;
        EndsAt = endsAt;
        Paused = paused;
        Weekdays = weekdays;
        Items = items;
    }

    public string? EndsAt { get; }

    public IReadOnlyList<PromotionItem> Items { get; }

    public string? Name { get; }

    public bool Paused { get; }

    public string? StartsAt { get; }

    /// <summary>0=dom … 6=sáb; null = sempre (todos os dias).</summary>
    public IReadOnlyList<int>? Weekdays { get; }
}

/// <summary>
/// The constructor takes all, active, scheduled, paused, ended in that order. JSON binds by
/// parameter name, but direct calls must follow this positional order.
/// </summary>
public sealed class PromotionCounts(int all, int active, int scheduled, int paused, int ended)
{
    public int Active { get; } = active;
    public int All { get; } = all;
    public int Ended { get; } = ended;
    public int Paused { get; } = paused;
    public int Scheduled { get; } = scheduled;
}
