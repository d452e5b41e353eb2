using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>Catálogo de promoções ativas, indexado por produto: resolve, para uma linha do carrinho,
/// qual promoção dá o maior desconto agora. Determinístico (empate → a que acaba antes) e puro —
/// o tempo e as campanhas vêm de fora, então os testes não tocam disco/clock.</summary>
public sealed class PromotionBook
{
    /// <summary>Caderno vazio — nada se aplica.</summary>
    public static readonly PromotionBook Empty = new([]);

    /// <summary>
    /// Keyed by product id with ordinal comparison, so ids differing only in case or culture-equal
    /// forms are separate products.
    /// </summary>
    private readonly Dictionary<string, List<Entry>> _byProduct = new(StringComparer.Ordinal);

    public PromotionBook(IReadOnlyList<LivePromotion> campaigns)
    {
        ArgumentNullException.ThrowIfNull(campaigns);
        Campaigns = campaigns;

        foreach (var c in campaigns)
        {
            if (Promotions.ParseInstant(c.StartsAt) is not { } start
                || Promotions.ParseInstant(c.EndsAt) is not { } end)
            {
                // A campaign whose start or end fails to parse is skipped entirely, so none of its
                // items get an entry.
                continue; // janela ilegível: não se arrisca a aplicar
            }

            // Bit n stands for weekday n as returned by WeekdaySp; out-of-range weekday values are
            // dropped by the unsigned check, so negatives never set a bit.
            int days = Promotions.IsEveryDay(c.Weekdays)
                ? 0b1111111
                : c.Weekdays.Where(d => (uint)d <= 6).Aggregate(0, (m, d) => m | (1 << d));

            foreach (var item in c.Items)
            {
                if (!_byProduct.TryGetValue(item.ProductId, out var list))
                {
                    // The same product in several campaigns gets one entry per campaign in the
                    // shared list.
                    _byProduct[item.ProductId] = list = [];
                }

                list.Add(new(c.Id, c.Name, start, end, item.Kind, item.Value, days));
            }
        }
    }

    /// <summary>As campanhas do caderno, tal como recebidas.</summary>
    public IReadOnlyList<LivePromotion> Campaigns { get; }

    /// <summary>Nenhum produto tem promoção no caderno.</summary>
    public bool IsEmpty => _byProduct.Count == 0;

    /// <summary>Promoção com maior desconto p/ a linha (empate → a que acaba antes) — ou nada (produto sem caderno,
    /// fora de janela/dia, ou desconto zero).</summary>
    public PromoMatch? Best(string productId, long quantityMilli, long unitPriceCents, DateTimeOffset now)
    {
        if (!_byProduct.TryGetValue(productId, out var entries))
        {
            return null;
        }

        // The day bit must use the same numbering as the mask built in the constructor, or
        // campaigns apply on the wrong days.
        var day = 1 << Promotions.WeekdaySp(now);
        Entry? best = null;
        long bestDiscount = 0;
        foreach (var e in entries)
        {
            // Window is half-open: active from Start inclusive up to End exclusive.
            if (e.Start > now || e.End <= now || (e.Days & day) == 0)
            {
                continue;
            }

            long d = Promotions.LineDiscountCents(e.Kind, e.Value, quantityMilli, unitPriceCents);
            if (d <= 0)
            {
                continue;
            }

            // Strictly larger discount wins; on a tie the earlier End wins, and with equal End the
            // first entry in list order stays.
            if (best is null || d > bestDiscount || (d == bestDiscount && e.End < best.End))
            {
                best = e;
                bestDiscount = d;
            }
        }

        // The discount returned is the computed amount, so a caller never recomputes it.
        return best is null ? null : new(best.Id, best.Name, bestDiscount);
    }

    /// <summary>Uma entrada PLANA por (item × campanha): a janela e os dias já parseados — a consulta percorre pouco
    /// e não reparseia a cada linha.</summary>
    private sealed record Entry(string Id, string Name, DateTimeOffset Start, DateTimeOffset End, string Kind, long Value, int Days);
}
