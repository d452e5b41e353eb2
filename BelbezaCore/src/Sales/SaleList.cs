using System.Globalization;
using System.Text.RegularExpressions;
using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>
/// Leitura e os totais da lista de vendas, numa página só.
/// </summary>
public static partial class SaleList
{
    public static readonly IReadOnlyList<string> Sorts =
        ["date", "number", "items", "subtotal", "discount", "service", "total"];

    public static readonly IReadOnlyList<string> Origins = ["pos", "web", "table", "tab"];

    /// <summary>
    /// O rótulo de uma origem.
    /// </summary>
    public static string OriginLabel(string origin) => origin switch
    {
        "table" => "Mesa",
        "tab" => "Comanda",
        "pos" => "PDV",
        "web" => "Painel",
        "counter" => "Balcão",
        _ => "",
    };

    /// <summary>
    /// A origem na coluna, com o número da conta quando a venda de mesa ou
    /// comanda o tem.
    /// </summary>
    public static string RowOrigin(SaleRow row)
    {
        ArgumentNullException.ThrowIfNull(row);
        // A counter sale is labelled Balcão whatever its origin says.
        if (row.Counter) return OriginLabel("counter");
        // Only table and tab sales carry the account number; an unknown origin gives an empty
        // label.
        if (row.Origin is ("table" or "tab")
            && row.AccountNumber is { } account)
            return OriginLabel(row.Origin) + " "
                + account.ToString(CultureInfo.InvariantCulture);
        return OriginLabel(row.Origin);
    }

    /// <summary>
    /// A palavra de uma venda feita sem internet. Venda provisória
    /// espera a nuvem para ganhar número; venda que já tem número diz só
    /// que foi feita sem internet.
    /// </summary>
    public static string OfflineTag(SaleRow row)
    {
        ArgumentNullException.ThrowIfNull(row);
        // Provisional is checked first, so a provisional sale never reads only "Feita sem
        // internet".
        if (row.Provisional) return "Sem internet · a enviar";
        if (row.Offline || row.OfflineAt is not null) return "Feita sem internet";
        return "";
    }

    /// <summary>A dica de passar o mouse da etiqueta de cima.</summary>
    public static string? OfflineTip(SaleRow row)
    {
        ArgumentNullException.ThrowIfNull(row);
        // The tip exists only when the tag is shown, so the two always agree.
        if (OfflineTag(row).Length == 0) return null;
        // An OfflineAt that does not parse drops the time from the tip. A parsed one is shown in
        // São Paulo time, not in the machine's zone.
        var at = row.OfflineAt is { } raw
            && DateTimeOffset.TryParse(
                raw, CultureInfo.InvariantCulture, DateTimeStyles.None, out var moment)
            ? " às " + TimeZoneInfo.ConvertTime(moment, Payments.SaoPaulo).ToString(
                "dd/MM HH:mm", CultureInfo.InvariantCulture)
            : "";
        return row.Provisional
            ? "Feita sem internet" + at + ". Está no computador da loja e vai "
                + "para a nuvem (com o número) quando a internet voltar."
            : "Feita sem internet" + at + ".";
    }

    /// <summary>
    /// A lista salva somada às vendas que só o computador da loja conhece.
    /// </summary>
    public static SalePage MergeOffline(SalePage? saved, SalePage hub, SaleListFilter filter)
    {
        ArgumentNullException.ThrowIfNull(hub);
        ArgumentNullException.ThrowIfNull(filter);
        // With no saved list the store computer's page is used whole, and Next is cleared so the
        // list is never paged further.
        if (saved is null) return hub with { Next = null };
        // Ids compare ordinally. A sale in both lists keeps its saved row, and only the others
        // count as extra.
        var known = saved.Rows.Select(r => r.Id).ToHashSet(StringComparer.Ordinal);
        var extra = hub.Rows.Where(r => !known.Contains(r.Id)).ToList();

        // Os totais da lista salva não contam as vendas que só o computador
        // da loja conhece: elas somam-se aqui, fora as canceladas.
        var merged = extra.Concat(saved.Rows);
        if (filter.Sort == "date")
            merged = filter.Dir == "asc"
                ? merged.OrderBy(r => Instant(r.CreatedAt))
                : merged.OrderByDescending(r => Instant(r.CreatedAt));
        // Without a saved summary the store computer's summary is taken as it stands, with nothing
        // added to it.
        var summary = saved.Summary is { } s
            ? s with
            {
                Count = s.Count + extra.Count(r => !r.Canceled),
                CanceledCount = s.CanceledCount + extra.Count(r => r.Canceled),
                TotalCents = s.TotalCents + extra.Where(r => !r.Canceled).Sum(r => r.TotalCents),
                SubtotalCents = s.SubtotalCents + extra.Where(r => !r.Canceled).Sum(r => r.SubtotalCents),
                DiscountCents = s.DiscountCents + extra.Where(r => !r.Canceled).Sum(r => r.DiscountCents),
                ServiceCents = s.ServiceCents + extra.Where(r => !r.Canceled).Sum(r => r.ServiceCents),
                CoverCents = s.CoverCents + extra.Where(r => !r.Canceled).Sum(r => r.CoverCents),
                PaidCents = s.Paid + extra.Where(r => !r.Canceled).Sum(r => r.Paid),
            }
            : hub.Summary;
        // Next is always null here: the merged list is a single page.
        return new SalePage(merged.ToList(), null, summary, Offline: true);
    }

    /// <summary>
    /// A date that does not parse sorts as the oldest possible instant instead of throwing.
    /// </summary>
    private static DateTimeOffset Instant(string iso) =>
        DateTimeOffset.TryParse(
            iso, CultureInfo.InvariantCulture, DateTimeStyles.None, out var moment)
            ? moment
            : DateTimeOffset.MinValue;

    /// <summary>O "sem internet" da lista, em palavras que o rosto mostra.</summary>
    public static string OfflineNote(
        bool fromHub, DateTimeOffset? savedAt, DateTimeOffset now) =>
        fromHub
            ? savedAt is { } at
                ? "Sem internet: a lista da nuvem de " + CashScreen.When(at, now)
                    + " mais as vendas que o computador da loja registrou (mesas, comandas "
                    + "e as feitas sem internet). O número das vendas novas sai quando a "
                    + "internet voltar."
                : "Sem internet: as vendas que o computador da loja conhece (mesas, "
                    + "comandas e as feitas sem internet). As outras aparecem quando a "
                    + "internet voltar."
            : savedAt is { } saved
                ? "Sem atualização desde " + CashScreen.When(saved, now)
                    + ": sem internet e sem conexão com o computador da loja. Esta é a "
                    + "última lista conhecida."
                : "Sem internet: as vendas aparecem quando a conexão voltar.";

    /// <summary>
    /// A chave da lista em cache: o usuário e o filtro.
    /// </summary>
    public static string CacheKey(string userId, SaleListFilter filter)
    {
        ArgumentNullException.ThrowIfNull(filter);
        // The key holds the whole filter query, so each user and filter combination gets its own
        // cache entry.
        return $"sales:{userId}:{filter.ToQuery()}";
    }

    /// <summary>
    /// Os garçons que aparecem no filtro: quem tem nome, sem o próprio
    /// usuário, um por UserId e em ordem alfabética.
    /// UserId em vez de nome: dois garçons com o mesmo nome não viram
    /// um na peneira, e o filtro é por UserId de qualquer jeito.
    /// </summary>
    public static IReadOnlyList<SaleWaiter> WaiterChoices(
        IEnumerable<SaleWaiter> waiters, string myUserId)
    {
        ArgumentNullException.ThrowIfNull(waiters);
        return waiters
            .Where(w => w.UserId.Length > 0 && w.UserId != myUserId
                && !string.IsNullOrWhiteSpace(w.Name))
            .DistinctBy(w => w.UserId)
            .OrderBy(w => w.Name, StringComparer.Create(Money.PtBr, ignoreCase: true))
            .ToList();
    }

    /// <summary>O rótulo de uma nota na lista; o estado cru, se for outro.</summary>
    public static string NfceLabel(string status) => status switch
    {
        "authorized" => "Autorizada",
        "pending" => "Pendente",
        "rejected" => "Rejeitada",
        "canceled" => "Cancelada",
        "voided" => "Inutilizada",
        _ => status,
    };

    /// <summary>
    /// Invariant yyyy-MM-dd keeps the date format independent of the machine's culture.
    /// </summary>
    private static string Day(DateOnly d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    /// <summary>
    /// O intervalo de dias de um período; o personalizado usa as datas
    /// dadas ou, sem elas, os últimos sete dias.
    /// </summary>
    public static (string From, string? To) Range(
        SalePeriod period, DateOnly today,
        DateOnly? customFrom = null, DateOnly? customTo = null) => period switch
    {
        SalePeriod.Today => (Day(today), null),
        SalePeriod.Yesterday => (Day(today.AddDays(-1)), Day(today.AddDays(-1))),
        SalePeriod.Week => (Day(today.AddDays(-6)), null),
        SalePeriod.Month => (Day(new DateOnly(today.Year, today.Month, 1)), null),
        // Intervalo invertido vira o certo: o campo do navegador pode;
        // o banco, não.
        _ => Custom(customFrom ?? today.AddDays(-6), customTo ?? today),
    };

    /// <summary>
    /// Swapping the ends keeps a reversed range valid: 20 to 10 becomes 10 to 20.
    /// </summary>
    private static (string From, string? To) Custom(DateOnly from, DateOnly to) =>
        from <= to ? (Day(from), Day(to)) : (Day(to), Day(from));

    /// <summary>
    /// O que o atendente digitou numa data: dia/mês, com ano ou sem (o
    /// atual); de dois ou quatro dígitos. Volta em <c>yyyy-MM-dd</c> ou
    /// <c>null</c> quando não é data que exista — 31/02 fica calado, não
    /// vira 03/03.
    /// </summary>
    public static string? ParseDateQuery(string? q, DateOnly today)
    {
        var match = DateQuery().Match((q ?? "").Trim());
        if (!match.Success) return null;

        // A two-digit year is read as 2000 plus the digits, so "25" means 2025. A missing year
        // takes today's year.
        int year = match.Groups[3].Success
            ? match.Groups[3].Value.Length == 2
                ? 2000 + int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture)
                : int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture)
            : today.Year;
        int month = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
        int day = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
        // The month and day are checked before DateOnly is built, whose constructor would throw.
        // So 31/02 returns null.
        if (month < 1 || month > 12 || day < 1
            || day > DateTime.DaysInMonth(year, month)) return null;
        return Day(new DateOnly(year, month, day));
    }

    /// <summary>
    /// The pattern is anchored, so text around the date fails. Single digits like 5/3 are accepted.
    /// </summary>
    [GeneratedRegex(@"^([0-9]{1,2})/([0-9]{1,2})(?:/([0-9]{2}|[0-9]{4}))?$")]
    private static partial Regex DateQuery();

    /// <summary>
    /// O cabeçalho inteiro clicável, como o painel: nova coluna troca o
    /// critério e traz decrescente; a mesma, inverte.
    /// </summary>
    public static (string Sort, string Dir) Toggle(
        string current, string dir, string clicked) =>
        current == clicked
            ? (clicked, dir == "desc" ? "asc" : "desc")
            : (clicked, "desc");

    /// <summary>
    /// O que uma venda cancelada muda nos totais do topo: sai da conta
    /// e entra na de canceladas — os totais descontam as canceladas,
    /// como no painel, e o quadro tem de continuar somando na tela.
    /// </summary>
    public static SaleListSummary Canceled(SaleListSummary s, SaleRow r) =>
        s with
        {
            Count = s.Count - 1,
            CanceledCount = s.CanceledCount + 1,
            TotalCents = s.TotalCents - r.TotalCents,
            SubtotalCents = s.SubtotalCents - r.SubtotalCents,
            DiscountCents = s.DiscountCents - r.DiscountCents,
            ServiceCents = s.ServiceCents - r.ServiceCents,
            CoverCents = s.CoverCents - r.CoverCents,
            PaidCents = s.Paid - r.Paid,
        };

    /// <summary>O resumo do rodapé do celular — o que o quadro de cima diz, numa frase.</summary>
    public static string SummaryText(SaleListSummary s) =>
        $"{s.Count} {(s.Count == 1 ? "venda concluída" : "vendas concluídas")} · "
        + Money.Brl(s.Paid)
        + (s.CanceledCount <= 0
            ? ""
            : $" · {s.CanceledCount} "
                + $"{(s.CanceledCount == 1 ? "cancelada" : "canceladas")}");
}
