using System.Globalization;
using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>Regras puras de mesas do cliente: número, rótulos e números digitados.</summary>
public static class Tables
{
    public const int MaxNumber = 9999;
    public const int MaxPeople = 99;
    /// <summary>Máximo em comandas se unindo em um número ao agrupar.</summary>
    public const int MergeMax = 500;
    /// <summary>Tamanho máximo do nome do cliente em mesa ou comanda.</summary>
    public const int CustomerNameMax = 60;
    /// <summary>Tamanho máximo da observação do item.</summary>
    public const int NoteMax = 140;
    public const int MaxPayments = 20;
    /// <summary>Taxa de atendimento default nova: 10,00%.</summary>
    public const int FeeDefaultBp = 1000;
    /// <summary>Teto da taxa de atendimento: 30,00%.</summary>
    public const int FeeMaxBp = 3000;
    public const int MaxLaunchItems = 50;
    /// <summary>Código de erro de mesa que virou comanda: cliente reabre por ele.</summary>
    public const string TableMerged = "table_merged";

    /// <summary>O lançamento agrupa na mesma linha? Só com produto agrupável, o
    /// mesmo produto e a linha sem observação.</summary>
    public static bool LaunchMerges(string productId, bool groupable, string rowProductId, string rowNote)
        => groupable && rowProductId == productId && rowNote.Length == 0;

    /// <summary>Lançamento com observação: agrupa só na mesma linha com a
    /// MESMA observação.</summary>
    public static bool LaunchMerges(string productId, bool groupable, string rowProductId, string rowNote, string note)
        => groupable && rowProductId == productId && rowNote.Trim() == (note ?? "").Trim();

    public static string W(string text, bool tabs)
    {
        ArgumentNullException.ThrowIfNull(text);
        return tabs
            ? text.Replace("Mesa", "Comanda", StringComparison.Ordinal)
                .Replace("mesa", "comanda", StringComparison.Ordinal)
            : text;
    }

    /// <summary>Corpo normalizado de um nome de cliente mesa/comanda: sem
    /// caracteres de controle, espaços internos colapsados em um só e corte em
    /// <see cref="CustomerNameMax"/>.</summary>
    public static string CustomerNameBody(string text)
    {
        var raw = string.Join(' ', new string((text ?? "")
            .Where(c => !char.IsControl(c) || char.IsWhiteSpace(c)).ToArray())
            .Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries));
        return raw.Length <= CustomerNameMax ? raw : raw[..CustomerNameMax].TrimEnd();
    }

    public static bool CustomerNameChanged(string current, string typed)
        => !string.Equals(CustomerNameBody(current), CustomerNameBody(typed), StringComparison.Ordinal);

    /// <summary>Situação "closed" é exibida como pré-conta.</summary>
    public static string DisplayStatus(string status)
        => status == "closed" ? "prebill" : status;

    /// <summary>"Aberta", "Pré-conta", "Paga", "Cancelada" ou "Juntada".</summary>
    public static string StatusLabel(string status) => DisplayStatus(status) switch
    {
        "open" => "Aberta",
        "prebill" => "Pré-conta",
        "paid" => "Paga",
        "canceled" => "Cancelada",
        "merged" => "Juntada",
        _ => status
    };

    /// <summary>Mesa em andamento: aberta, em pré-conta ou fechada.</summary>
    public static bool IsActive(string status) => status is "open" or "prebill" or "closed";

    /// <summary>Taxa de serviço em centavos: <paramref name="bp"/> centésimos de % sobre o total, arredondada.</summary>
    public static long ServiceCents(long itemsTotalCents, int bp)
    {
        if (itemsTotalCents <= 0) return 0;
        return (itemsTotalCents * bp + 5_000) / 10_000;
    }

    /// <summary>Taxa de atendimento ligada: chave ligada e percentual maior que zero.</summary>
    public static bool FeeEnabled(bool serviceEnabled, int serviceBp) => serviceEnabled && serviceBp > 0;

    /// <summary>Taxa ligada nos ajustes da loja.</summary>
    public static bool FeeEnabled(Api.TableSettings? settings) => settings != null && FeeEnabled(settings.ServiceEnabled, settings.ServiceBp);

    /// <summary>Taxa de atendimento ligada na conta?</summary>
    public static bool FeeEnabled(Api.TableAccount? account) => account != null && account.ServiceBp > 0;

    /// <summary>Quem pode alterar a taxa? Só o dono ou o administrador.</summary>
    public static bool CanEditServiceRate(string role) => role is "owner" or "admin";

    /// <summary>Percentual digitado ("10", "12,5%") em bp; vazio dá 0; inválido,
    /// negativo ou acima do teto dá null.</summary>
    public static int? ParseFeePercent(string text)
    {
        string raw = (text ?? "").Replace("%", "", StringComparison.Ordinal).Trim().Replace(',', '.');
        if (raw == "") return 0;
        if (!decimal.TryParse(raw, NumberStyles.Number, CultureInfo.InvariantCulture, out var pct)
            || pct < 0m) return null;
        int bp = (int)Math.Round(pct * 100m, MidpointRounding.AwayFromZero);
        return bp <= FeeMaxBp ? bp : null;
    }

    /// <summary>Settings com a taxa ajustada: bp limitado ao teto; ligar com 0
    /// usa a taxa default.</summary>
    public static Api.TableSettings WithFee(Api.TableSettings current, bool enabled, int serviceBp)
    {
        ArgumentNullException.ThrowIfNull(current);
        int bp = Math.Clamp(serviceBp, 0, FeeMaxBp);
        if (enabled && bp == 0) bp = FeeDefaultBp;
        return current with { ServiceEnabled = enabled, ServiceBp = bp };
    }

    /// <summary>Percentual exibível a partir de bp (1000 → "10%").</summary>
    public static string FeePercent(int serviceBp)
        => ((decimal)serviceBp / 100m).ToString("0.##", Money.PtBr) + "%";

    /// <summary>Divisão igual da conta: base/resto em centavos, resto nas
    /// primeiras partes. parts &lt; 1 → vazio.</summary>
    public static IReadOnlyList<long> SplitEqually(long totalCents, int parts)
    {
        if (parts < 1) return Array.Empty<long>();
        long baseCents = totalCents / parts;
        long rest = totalCents - baseCents * parts;
        return Enumerable.Range(0, parts).Select(i => baseCents + (i < rest ? 1 : 0)).ToList();
    }

    /// <summary>Minutos desde o instante ISO; inválido ou no futuro dá 0.</summary>
    public static int MinutesSince(string? iso, DateTimeOffset now)
    {
        if (iso is null || !DateTimeOffset.TryParse(iso, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal, out var parsed)) return 0;
        return (int)Math.Max(0, Math.Floor((now - parsed).TotalMinutes));
    }

    /// <summary>Duração de uma mesa: "38 min", "2 h" ou "2 h 05" (acima de 1 h).</summary>
    public static string Duration(int minutes)
        => minutes >= 60
            ? (minutes % 60 != 0 ? $"{minutes / 60} h {minutes % 60:00}" : $"{minutes / 60} h")
            : $"{minutes} min";

    /// <summary>Quebra da conta inteira; com <paramref name="items"/>, de um pedaço de quantidades.</summary>
    public static TablePayPreview Preview(Api.TableAccount account, IReadOnlyDictionary<string, long>? items,
        int coverPeople, long discountCents)
    {
        ArgumentNullException.ThrowIfNull(account);
        var open = account.Launches.Where(l => l.OpenQty > 1e-9).ToList();
        List<(TableLaunch l, long milli)> alloc = [];
        if (items is null) { foreach (var l in open) alloc.Add((l, Milli(l.OpenQty))); }
        else foreach (var (key, qty) in items)
        {
            long remaining = qty;
            foreach (var l in open.Where(l => l.Key == key))
            {
                if (remaining <= 0) break;
                long milli = Math.Min(remaining, Milli(l.OpenQty));
                if (milli > 0) { alloc.Add((l, milli)); remaining -= milli; }
            }
        }

        // Itens agrupados pela venda dona; o desconto gravado em cada lançamento
        // entra pela fração paga dele.
        long itens = alloc.GroupBy(a => SaleKey(a.l.Key)).Sum(g => SaleLineCents(g));
        long descontoItens = LaunchDiscountCents(alloc);
        long exentos = alloc.Where(a => a.l.ServiceExempt).GroupBy(a => SaleKey(a.l.Key)).Sum(g => SaleLineCents(g))
            - LaunchDiscountCents(alloc.Where(a => a.l.ServiceExempt));
        long desconto = Math.Clamp(discountCents, 0, Math.Max(0, itens - descontoItens));
        long sale = itens - descontoItens - desconto;
        long servico = account.ServiceEnabled ? ServiceCents(Math.Max(sale - exentos, 0), account.ServiceBp) : 0;
        int covers = items is not null &&
            alloc.Sum(a => a.milli) < open.Sum(l => Milli(l.OpenQty))
            ? Math.Clamp(coverPeople, 0, account.Due.CoverLeft)
            : account.Due.CoverLeft;
        long cover = covers * account.CoverCents;
        long gross = sale + servico + cover;                  // a esta parte
        long deposit = Math.Min((account.Deposits ?? []).Sum(d => Math.Max(0L, d.LeftCents)), Math.Max(0, gross));
        return new TablePayPreview(itens, desconto, servico, cover, covers, deposit, gross - deposit, descontoItens);
    }

    /// <summary>Parte do desconto proporcional aos <paramref name="milli"/> de
    /// um grupo de <paramref name="openMilli"/> (Int128: não estoura nem em
    /// contas de milhão).</summary>
    public static long DiscountShare(long discountCents, long openMilli, long milli)
    {
        if (discountCents <= 0 || openMilli <= 0) return 0;
        if (milli >= openMilli) return discountCents;
        long discount = (long)(((Int128)2 * discountCents * (openMilli - milli) + openMilli)
            / ((Int128)2 * openMilli));
        return discountCents - discount;
    }

    /// <summary>Total a pagar do grupo: valor em aberto menos desconto; sem grupo dá 0.</summary>
    public static long GroupDueCents(Api.TableGroup? g) => g is null ? 0 : g.OpenCents - g.DiscountCents;

    /// <summary>Chave da venda a que um lançamento pertence: a parte separada
    /// "item:123:x" volta para "item:123"; null dá vazio.</summary>
    public static string SaleKey(string key)
        => key is null ? "" : key.EndsWith(":x", StringComparison.Ordinal) ? key[..^2] : key;

    private static long Milli(double quantity) => (long)Math.Round(quantity * 1000, MidpointRounding.AwayFromZero);

    /// <summary>Números digitados na loja: inteiros grudados ('18') viram
    /// números de mesa; o resto vira rótulo de comanda ('A5', 'B4').</summary>
    public static (IReadOnlyList<int> Numbers, IReadOnlyList<string> Labels) ParseNumbers(string? text)
    {
        var numbers = new List<int>();
        var labels = new List<string>();
        foreach (var raw in (text ?? "").Split([' ', ',', ';', '\t', '\r', '\n'], StringSplitOptions.RemoveEmptyEntries))
        {
            if (raw.Length <= 4
                && raw.All(char.IsAsciiDigit)
                && int.TryParse(raw, CultureInfo.InvariantCulture, out int n)
                && n is >= 1 and <= MaxNumber)
            {
                if (!numbers.Contains(n)) numbers.Add(n);
            }
            else if (!labels.Contains(raw)) labels.Add(raw);
        }
        return (numbers, labels);
    }

    /// <summary>Resolve números digitados contra as mesas abertas: as
    /// existentes (exceto a própria) e a lista dos números livres.</summary>
    public static (IReadOnlyList<Api.TableSummary> Existing, IReadOnlyList<string> Free) ResolveNumbers(
        string? text, IEnumerable<Api.TableSummary> accounts, string? targetId)
    {
        var (numbers, labels) = ParseNumbers(text);
        var free = labels.ToList();
        var accountsList = accounts.ToList();
        var existing = new List<Api.TableSummary>();
        foreach (int n in numbers)
        {
            var hits = accountsList.Where(a => a.TableNumber == n && a.Id != targetId && IsActive(a.Status)).ToList();
            if (hits.Count == 0) free.Add(n.ToString(CultureInfo.InvariantCulture));
            foreach (var h in hits) if (!existing.Contains(h)) existing.Add(h);
        }
        return (existing, free);
    }

    public static string BusyNumber(int number, bool tabs)
        => W("A mesa " + number.ToString(CultureInfo.InvariantCulture) + " já está aberta. Escolha outro número.", tabs);

    public static string MergedText(int? number, int? intoNumber, bool tabs)
    {
        string subject = number is { } n ? (tabs ? "Comanda " : "Mesa ") + n : "Esta " + (tabs ? "Comanda" : "Mesa").ToLowerInvariant();
        string into = intoNumber is { } target ? (tabs ? "à comanda " : "à mesa ") + target : "a outra " + (tabs ? "Comanda" : "Mesa").ToLowerInvariant();
        return subject + " está juntada " + into + ".";
    }

    public static string Error(ApiException e, bool tabs, int number)
    {
        ArgumentNullException.ThrowIfNull(e);
        if (e.Code == TableMerged) return MergedText(e.TableNumber ?? number, e.IntoNumber, tabs);
        return Error(e, tabs);
    }

    /// <summary>Mensagem em português para exibir o erro <paramref name="e"/>;
    /// com <paramref name="tabs"/>, "mesa" vira "comanda". Código desconhecido
    /// cai na mensagem da exceção.</summary>
    public static string Error(ApiException e, bool tabs)
    {
        ArgumentNullException.ThrowIfNull(e);
        if (e.Code == "table_has_tabs")
            return "Esta mesa tem comandas vinculadas em aberto. Receba as comandas antes de encerrar ou cancelar a mesa.";
        if (e.Code == "tab_link_invalid")
            return "Não foi possível vincular: a mesa precisa estar aberta e a loja precisa ter os módulos Mesas e Comandas.";
        if (e.Code == "store_cash_closed")
            return ApiMessages.Of(e.Code, e.Status);
        if (e.StoreCashClosed) return ApiMessages.Of("cash_closed:store", e.Status);
        if (e.Code == "tab_number_fixed")
            return "O número da comanda não muda: ele vem da sequência.";
        if (e.Code == "tab_not_open")
            return "Essa comanda não está aberta. Transfira para uma comanda aberta.";
        if (e.Code == "feature_removed")
            return W( "", tabs);
        // 4.1: o cliente reabre pelo número, agora comanda.
        if (e.Code == TableMerged) return MergedText(e.TableNumber, e.IntoNumber, tabs);
        if (e.Code == "table_not_open")
            return e.TableNumber is { } t
                ? "Mesa " + t.ToString(CultureInfo.InvariantCulture) + " não está aberta."
                : "Essa mesa não está aberta.";
        return W(e.Code switch
        {
            "table_busy" => "Esta mesa já está aberta.",
            "table_locked" => "Mesa em pré-conta: bloqueada para lançamentos. Peça ao caixa para reabrir.",
            "table_finished" => "Esta mesa já foi encerrada.",
            "target_locked" =>
                "A mesa de destino está em pré-conta: reabra-a antes de transferir ou juntar itens nela.",
            "nothing_to_unmerge" =>
                "Não há itens dessa mesa para desagrupar (já foram pagos, cancelados ou transferidos).",
            "invalid_status" => "A situação da mesa mudou. Atualize.",
            "unlock_not_allowed" => "Seu usuário não pode reabrir mesas.",
            "cancel_not_allowed" => "Seu usuário não pode cancelar itens da mesa.",
            "transfer_not_allowed" => "Seu usuário não pode passar a mesa aberta.",
            "receive_not_allowed" => "Seu usuário não pode receber pagamentos das mesas.",
            "service_not_allowed" => "Seu usuário não pode retirar a taxa de serviço.",
            "item_paid" => "Este item já foi pago (total ou em parte): a taxa de serviço dele não muda mais.",
            "cover_already_charged" =>
                "Esses couverts já foram cobrados: a mesa não pode ficar com menos couverts que os já pagos.",
            "deposit_exceeds_due" =>
                "O adiantamento já recebido ficaria maior que o total da mesa. Essa mudança não pode ser feita.",
            "service_rate_admin_only" =>
                "Só o dono ou o administrador da loja liga, desliga ou muda a taxa de serviço.",
            "waiter_not_found" => "Garçom não encontrado.",
            "waiter_not_allowed" => "Você não pode lançar no nome de outro garçom.",
            "quantity_unavailable" =>
                "Quantidade maior que a disponível (alguém já pagou ou cancelou). Atualize a mesa.",
            "amount_above_due" => "O valor passa do que falta pagar.",
            "table_not_empty" => "Só dá para cancelar a mesa sem itens a pagar e sem pagamentos.",
            "table_not_paid" => "A mesa ainda tem valor a pagar.",
            "table_has_payments" => "Essa mesa já tem pagamentos: receba ou transfira os itens.",
            "table_limit" => "Limite de mesas abertas atingido.",
            "table_items_limit" => "Limite de lançamentos desta mesa atingido.",
            "nothing_to_pay" => "Nada a pagar nesta mesa.",
            "deposit_invalid" => "O adiantamento mudou. Atualize a mesa.",
            "cash_closed" => "Abra o seu caixa antes de receber.",
            "payment_mismatch" => "A soma das formas precisa ser igual ao valor a pagar.",
            "insufficient_payment" => "O valor recebido em dinheiro não cobre a parte do dinheiro.",
            "discount_not_allowed" => "O desconto passa do limite do seu perfil.",
            "discount_too_high" => "Desconto maior que o valor dos itens.",
            "item_not_open" => "Esse item não tem mais nada em aberto na mesa.",
            "retry" => "A mesa estava ocupada por outra operação agora. Tente de novo.",
            "hub_busy" => "O computador da loja está ocupado agora. Tente de novo em instantes.",
            "hub_internal" => "O computador da loja não conseguiu fazer isso agora. Tente de novo; as outras mesas continuam funcionando.",
            "price_required" => "Produto sem preço de venda no cadastro.",
            "combo_price_invalid" => "O preço do combo passa da soma dos produtos dele. Corrija o cadastro do combo.",
            "combo_empty" => "Combo sem produtos no cadastro.",
            "module_inactive" => "Ative o PDV na Loja APP para registrar vendas.",
            "zero_total_blocked" => "Esta loja não vende com o valor igual a R$ 0,00. Confira os preços ou o desconto (Ajustes › Vendas).",
            "reason_required" => "Informe o motivo.",
            "not_found" => "Mesa não encontrada (pode ter sido passada para outro garçom).",
            "offline" => "Sem internet: as mesas funcionam só online.",
            _ => e.Message
        }, tabs);
    }

    /// <summary>Valor bruto de uma venda (lançamentos da mesma chave) menos a
    /// promoção proporcional às quantidades pagas.</summary>
    internal static long SaleLineCents(IEnumerable<(TableLaunch l, long milli)> group)
    {
        var linhas = group.ToList();
        long promo = linhas.Sum(a => a.l.PromoCents == 0
            ? 0
            : (long)Math.Round(a.l.PromoCents * (a.milli / 1000.0) / a.l.Quantity,
                MidpointRounding.AwayFromZero));
        return Money.LineGrossCents(linhas.Sum(a => a.milli), linhas[0].l.UnitPriceCents) - promo;
    }

    /// <summary>Desconto gravado nos lançamentos, na fração paga de cada um.</summary>
    internal static long LaunchDiscountCents(IEnumerable<(TableLaunch l, long milli)> alloc)
        => alloc.GroupBy(a => a.l.Id)
            .Sum(g => DiscountShare(g.First().l.DiscountCents, Milli(g.First().l.OpenQty), g.Sum(a => a.milli)));
}
