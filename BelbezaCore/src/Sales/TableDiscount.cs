using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>As regras do desconto sobre itens da conta: quais itens entram, o valor digitado, a prévia e a frase de
/// pista do modal.</summary>
public static class TableDiscount
{
    /// <summary>O tipo do desconto: percentual sobre os itens escolhidos, ou valor em reais</summary>
    public const string Percent = "percent", Amount = "amount";

    /// <summary>O que se aplica do marcado: os itens em aberto dentro dos grupos marcados (null ou vazio = a conta toda),
    /// com os itens já pagos de fora; <paramref name="paidSkipped"/> diz se algum ficou de fora por isso</summary>
    public static IReadOnlyList<TableLaunch> Launches(IEnumerable<TableLaunch> launches, IEnumerable<TableGroup>? marked, out bool paidSkipped)
    {
        ArgumentNullException.ThrowIfNull(launches);
        var all = launches.ToList();
        var keys = marked is null ? null : marked.Select(g => g.Key).ToHashSet(StringComparer.Ordinal);
        var open = all.Where(l => (keys is null || keys.Count == 0 || keys.Contains(l.Key)) && l.OpenQty > 1e-9).ToList();
        paidSkipped = open.Any(l => l.PaidQty > 1e-9);
        return open.Where(l => l.PaidQty <= 1e-9).ToList();
    }

    /// <summary>Os itens já com desconto da conta, sem os já pagos</summary>
    public static IReadOnlyList<TableLaunch> WithDiscount(IEnumerable<TableLaunch>? launches) =>
        (launches ?? System.Array.Empty<TableLaunch>()).Where(l => l.DiscountCents > 0 && l.PaidQty <= 1e-9).ToList();

    /// <summary>O líquido dos itens em aberto do lançamento (qty aberto × unitário − promo proporcional), nunca negativo</summary>
    public static long OpenNet(TableLaunch l)
    {
        ArgumentNullException.ThrowIfNull(l);
        var open = (long)Math.Round(l.OpenQty * l.UnitPriceCents, MidpointRounding.AwayFromZero);
        var openPromo = l.PromoCents == 0 || l.Quantity <= 0 ? 0 : (long)Math.Round(l.PromoCents * l.OpenQty / l.Quantity, MidpointRounding.AwayFromZero);
        return Math.Max(open - openPromo, 0);
    }

    /// <summary>O campo digitado em centavos, ou em centésimos de porcento no percentual: null se vazio ou inválido</summary>
    public static long? Value(string? text, bool percent) =>
        string.IsNullOrWhiteSpace(text) ? null
        : percent ? Discounts.ParsePercentBp(text) is int bp ? bp : null
        : Money.MaskToCents(text);

    /// <summary>O valor em centavos que o desconto tiraria: o percentual sobre o líquido de cada item escolhido,
    /// arredondado; o valor em reais, limitado ao líquido total</summary>
    public static long Preview(IReadOnlyList<TableLaunch> chosen, bool percent, long value)
    {
        ArgumentNullException.ThrowIfNull(chosen);
        return percent
            ? chosen.Sum(l => (long)Math.Round((decimal)(OpenNet(l) * value) / 10000, MidpointRounding.AwayFromZero))
            : Math.Min(value, chosen.Sum(OpenNet));
    }

    /// <summary>A frase de pista do modal: o que o desconto tiraria e em quantos itens, ou o que falta para contar</summary>
    public static string Hint(IReadOnlyList<TableLaunch> chosen, bool percent, long? value, bool paidSkipped)
    {
        ArgumentNullException.ThrowIfNull(chosen);
        var paid = paidSkipped ? " Itens já pagos ficam de fora." : "";
        if (chosen.Count == 0) return "Nenhum item em aberto para dar desconto." + paid;
        var items = chosen.Count == 1 ? "1 item" : chosen.Count.ToString(CultureInfo.InvariantCulture) + " itens";
        if (value is not long v) return (percent ? "Digite o percentual (ex.: 10 ou 12,5)." : "Digite o valor do desconto em R$.") + " Vale para " + items + "." + paid;
        var base_ = chosen.Sum(OpenNet);
        return !percent && v > base_
            ? "O desconto passa do valor dos itens (" + Money.Brl(base_) + ")."
            : "Desconto de " + Money.Brl(Preview(chosen, percent, v)) + " em " + items + "." + paid;
    }
}
