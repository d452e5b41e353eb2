namespace Belbeza.Core.Sales;
using Belbeza.Core.Api;

// Resolução do caixa da tela, INDEPENDENTE do transporte: a telinha fala pelas mesmas chamadas com
// ou sem hub, então a regra que decide COMO deu para ler é toda AQUI.
public static class CashScreen
{
    // Cache do crachá, POR usuário logado: cada login enxerga só o próprio caixa.
    public static string CacheKey(string userId) => "cash:" + userId;

    // Cache do HISTÓRICO por usuário.
    public static string HistoryKey(string userId) => "cash-history:" + userId;

    // v1: o cache salvo e o histórico do hub são modos do MESMO extrato. Mescla os dois: no mesmo
    // id vale o do hub; o resto do cache entra, tudo do mais recente ao mais antigo.
    public static CashSessionPage MergeHistory(CashSessionPage saved, CashSessionPage hub)
    {
        // saved may be null, hub may not; with equal ids the hub row replaces the saved one.
        ArgumentNullException.ThrowIfNull(hub);
        var ids = hub.Rows.Select(r => r.Id).ToHashSet(StringComparer.Ordinal);
        // Unparseable OpenedAt sorts as MinValue, i.e. last; parsing uses invariant culture so the
        // order does not depend on the machine locale.
        var rows = hub.Rows.Concat((saved?.Rows ?? []).Where(r => !ids.Contains(r.Id)))
            .OrderByDescending(r => DateTimeOffset.TryParse(r.OpenedAt, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out var t) ? t : DateTimeOffset.MinValue).ToList();
        // The merged page is always marked complete with no cursor, so no further paging is
        // attempted.
        return new CashSessionPage(rows, null, true);
    }

    // Soma das formas, com guarda nula — totais de linhas que podem ser null.
    public static long TotalReceived(IEnumerable<CashMethodTotal>? byMethod) =>
        (byMethod ?? []).Sum(m => m.AmountCents);

    // «Total R$ x,xx» do fechamento; vazio quando o extrato não tem o fim apurado.
    public static string TotalText(long? cents) =>
        cents is long c ? $"Total {Money.Brl(c)}" : "";

    // Horário de um momento em São Paulo: só a hora quando é de hoje, data+hora fora disso.
    // Puro — recebe o «agora» para o embarcador, a prévia e os testes pregarem o relógio.
    public static string When(DateTimeOffset at, DateTimeOffset now)
    {
        // "Today" is compared in São Paulo local dates, so a UTC midnight near the end of the day
        // does not split the same local day.
        var local = TimeZoneInfo.ConvertTime(at, Payments.SaoPaulo);
        var nowLocal = TimeZoneInfo.ConvertTime(now, Payments.SaoPaulo);
        return local.ToString(local.Date == nowLocal.Date ? "HH:mm" : "dd/MM HH:mm",
            System.Globalization.CultureInfo.InvariantCulture);
    }

    // Aviso de caixa pelo computador da loja: com a hora do espelho da nuvem quando ela é legível,
    // sem ela caso contrário.
    public static string HubNote(string? baselineAt, DateTimeOffset now)
    {
        // A null or unreadable baseline falls back to the text without a time rather than failing.
        if (baselineAt == null || !DateTimeOffset.TryParse(baselineAt,
                System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var at))
            return "Sem internet: o caixa está pelo computador da loja. Abrir, suprimento, sangria e fechar funcionam; a conferência final sai quando a internet voltar.";
        return "Sem internet: o caixa está pelo computador da loja. Os valores são os da nuvem até " + When(at, now) +
               " mais o que foi lançado na loja depois; a conferência final sai quando a internet voltar.";
    }

    // Sem atualização desde [when]: o caixa fica só leitura — sem espelho válido de hoje.
    public static string StaleNote(DateTimeOffset savedAt, DateTimeOffset now) =>
        "Sem atualização desde " + When(savedAt, now) + ": sem internet e sem conexão com o computador da loja. Estes são os últimos valores conhecidos; abrir, lançar e fechar voltam quando a conexão voltar.";

    // Vendas guardadas neste computador (sem número ainda): count e total da agenda pendente
    // que entram no caixa quando forem enviadas. Erro permanente não conta (não entra em lugar
    // nenhum); storeMode lista a agenda da loja inteira; fora dele só as do operador e as sem operador.
    public static (int Count, long TotalCents) Queued(
        IEnumerable<Belbeza.Core.Data.OutboxSale> outbox, string userId, bool storeMode)
    {
        ArgumentNullException.ThrowIfNull(outbox);
        // Sales with any error are left out entirely; outside store mode, sales with no operator
        // still count for every user.
        var pending = outbox.Where(s => s.Error == null
            && (storeMode || s.Operator == null || s.Operator == userId)).ToList();
        return (pending.Count, pending.Sum(s => s.TotalCents));
    }

    // Uma linha guardada conta como «1 venda guardada», várias como «N vendas guardadas».
    // Sem nenhuma: null — quem chama não mostra a linha.
    public static string? QueuedNote(int count, long totalCents) => count switch
    {
        0 => null,
        1 => "+ 1 venda guardada neste computador (" + Money.Brl(totalCents) + "): entra no caixa quando for enviada.",
        _ => $"+ {count} vendas guardadas neste computador ({Money.Brl(totalCents)}): entram no caixa quando forem enviadas.",
    };
}
