using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using Belbeza.Core.Api;
using static Belbeza.Core.Sales.Tables;

namespace Belbeza.Core.Sales;

/// <summary>A conta/mesa/comanda que uma solicitação ou aviso vem de — "de Mesa 7" ou "de Comanda 3", conforme o origin_module.</summary>
public static class TableRequests
{
    public static string? OriginLabel(int? originNumber, string? originModule, bool tabs)
    {
        if (originNumber is not int n) return null;
        var m = originModule == "tabs" ? true : originModule == "tables" ? false : tabs;
        return $"de {(m ? "Comanda" : "Mesa")} {n.ToString(CultureInfo.InvariantCulture)}";
    }

    /// <summary>A linha de quem avisou: o garçom, seguido de onde veio — "Ana Paula · de Comanda 3".</summary>
    public static string WaiterWithOrigin(string waiter, int? originNumber, string? originModule, bool tabs)
    {
        var origin = OriginLabel(originNumber, originModule, tabs);
        return origin is null ? waiter : waiter + " · " + origin;
    }

    /// <summary>O estado de "Selecionar todas": marcadas todas → true; marcadas algumas → null (traço);
    /// marcadas nenhuma, ou nada para marcar → false.</summary>
    public static bool? AllState(IEnumerable<bool> marks)
    {
        ArgumentNullException.ThrowIfNull(marks);
        var all = marks.ToList();
        if (all.Count == 0 || all.All(m => !m)) return false;
        if (all.All(m => m)) return true;
        return null;
    }

    /// <summary>O que o seletor faz ao ser tocado no estado visto: de todas marcadas, desmarcar tudo; do traço ou
    /// de nenhuma, marcar todas.</summary>
    public static bool NextAll(bool? state) => state != true;

    /// <summary>Os item_ids que a taxa de serviço de um lançamento em lote toca: os item_ids de cada grupo escolhido ou,
    /// quando o grupo não os traz, os ids dos lançamentos dele com quantidade restante. Saem os lançamentos já pagos
    /// e os sem nada em aberto. item_ids distintos, na ordem vista.</summary>
    public static IReadOnlyList<string> FeeItemIds(IEnumerable<TableLaunch> launches, IEnumerable<TableGroup> groups)
    {
        ArgumentNullException.ThrowIfNull(launches);
        ArgumentNullException.ThrowIfNull(groups);
        var open = launches.ToList();
        var ids = new List<string>();
        foreach (var g in groups)
            ids.AddRange(g.ItemIds is { Count: > 0 } grifados ? grifados
                : open.Where(l => l.Key == g.Key && l.Quantity - l.CanceledQty - l.MovedQty > 1e-9).Select(l => l.Id));
        var byId = open.GroupBy(l => l.Id, StringComparer.Ordinal).ToDictionary(x => x.Key, x => x.First(), StringComparer.Ordinal);
        ids.RemoveAll(id => byId.TryGetValue(id, out var l) && (l.PaidQty > 1e-9 || l.OpenQty <= 1e-9));
        return ids.Distinct(StringComparer.Ordinal).ToList();
    }

    /// <summary>Se a ação de taxa sobre os selecionados é incluir: todos os selecionados dispensados da taxa → incluir;
    /// senão, retirar.</summary>
    public static bool FeeIncludeSelected(IEnumerable<TableGroup> selected)
    {
        ArgumentNullException.ThrowIfNull(selected);
        var gs = selected.ToList();
        return gs.Count > 0 && gs.All(g => g.ServiceExempt);
    }

    /// <summary>O rótulo da ação de taxa: com seleção, o que se faz com os selecionados; sem seleção, com a conta
    /// inteira</summary>
    public static string FeeActionText(bool hasSelection, bool includeSelected, bool accountFeeIncluded) =>
        !hasSelection
            ? (accountFeeIncluded ? "Retirar taxa" : "Incluir taxa")
            : (includeSelected ? "Incluir taxa nos selecionados" : "Retirar taxa dos selecionados");

    /// <summary>Quais estados de conta aceitam item novo (transferir para elas): as abertas.</summary>
    public static bool AcceptsItems(string status) => status == "open";

    /// <summary>A quem o número que o lançador digitou aponta: inválido, a própria conta, uma conta ativa com esse número
    /// (aberta ou não) ou número nenhum — conforme a numeração seja em sequência ou não</summary>
    public static TransferTarget TransferTo(string text, IEnumerable<TableSummary> accounts, string selfId, bool sequential)
    {
        ArgumentNullException.ThrowIfNull(accounts);
        var number = (text ?? "").Trim();
        if (number.Length is 0 or > 4 || !number.All(char.IsAsciiDigit))
            return new TransferTarget(TransferTargetKind.Invalid);
        var n = int.Parse(number, CultureInfo.InvariantCulture);
        if (n < 1 || n > Tables.MaxNumber)
            return new TransferTarget(TransferTargetKind.Invalid);
        var tab = accounts.Where(a => a.TableNumber == n && IsActive(a.Status)).ToList();
        if (tab.Any(a => a.Id == selfId)) return new TransferTarget(TransferTargetKind.Self, n);
        return tab.FirstOrDefault() is { } other ? new TransferTarget(AcceptsItems(other.Status) ? TransferTargetKind.Existing : TransferTargetKind.Locked, n, other.Id)
             : new TransferTarget(sequential ? TransferTargetKind.TabNotOpen : TransferTargetKind.New, n);
    }

    /// <summary>A razão de não poder transferir os itens para a conta de destino, na voz que o operador lê.
    /// Null quando a transferência cabe.</summary>
    public static string? TransferProblem(TableWords words, TransferTarget target)
    {
        ArgumentNullException.ThrowIfNull(words);
        ArgumentNullException.ThrowIfNull(target);
        var n = target.Number.ToString(CultureInfo.InvariantCulture);
        return target.Kind switch
        {
            TransferTargetKind.Invalid => words.W("Digite o número da mesa de destino (1 a 9999)."),
            TransferTargetKind.Self => words.W("É esta mesa. Digite outro número."),
            TransferTargetKind.Locked => words.W($"A mesa {n} está em pré-conta: reabra-a antes de transferir itens para ela."),
            TransferTargetKind.TabNotOpen => words.One + $" {n} não está aberta",
            _ => null
        };
    }

    /// <summary>Se o estabelecimento numera as contas à mão</summary>
    public static bool ManualNumbering(TableSettings? settings) => settings?.Numbering == "manual";

    /// <summary>Se a opção "Minhas" aparece: só para quem vê todas as contas, e não quando a praça está desligada</summary>
    public static bool ShowMine(TableSettings? settings, bool seesAll) => seesAll && settings?.PracaEnabled != false;

    /// <summary>A nota de uma conta fechada sem itens: "Mesa 5 fechada (sem itens)"</summary>
    public static string ClosedEmptyNotice(int number, bool tabs) =>
        (tabs ? "Comanda" : "Mesa") + " " + number.ToString(CultureInfo.InvariantCulture) + " fechada (sem itens)";

    /// <summary>A nota de uma conta paga: "Mesa 5 paga e encerrada"</summary>
    public static string PaidNotice(int number, bool tabs) =>
        (tabs ? "Comanda" : "Mesa") + " " + number.ToString(CultureInfo.InvariantCulture) + " paga e encerrada";

    /// <summary>A nota pelo resultado da baixa de uma conta que acabou de fechar: paga, fechada sem item, ou a que passou
    /// adiante por fusão e segue em outra. Null se a conta continua ativa</summary>
    public static string? ClosedNotice(TableAccount? account, bool tabs)
    {
        if (account is null || IsActive(account.Status)) return null;
        return account.Status switch
        {
            "paid" => PaidNotice(account.TableNumber, tabs),
            "canceled" => ClosedEmptyNotice(account.TableNumber, tabs),
            "merged" => Tables.MergedText(account.TableNumber, default, tabs),
            _ => null
        };
    }

    /// <summary>O número de mesa digitado: 1 a 4 dígitos ASCII, de 1 a 9999; null se não for isso</summary>
    public static int? LinkNumber(string? text)
    {
        var t = (text ?? "").Trim();
        return t.Length is >= 1 and <= 4 && t.All(char.IsAsciiDigit) && int.Parse(t, CultureInfo.InvariantCulture) is var n && n is >= 1 and <= Tables.MaxNumber
            ? n : null;
    }

    /// <summary>A opção de desagrupar: conta ativa que agrupou outras</summary>
    public static bool ShowUnmerge(TableAccount? account) => account is { MergedFrom.Count: > 0 } && IsActive(account.Status);

    /// <summary>O porquê de não poder desagrupar a conta. Null se a conta está aberta.</summary>
    public static string? UnmergeBlocked(TableAccount account, bool tabs)
    {
        ArgumentNullException.ThrowIfNull(account);
        if (account.Status != "open") return Tables.W("Espere a mesa fechar para mexer no agrupamento.", tabs);
        return null;
    }

    /// <summary>Se a conta foi fechada sem venda: marcada como fechada ou cancelada</summary>
    public static bool ClosedEmpty(TableAccount? account) => account is not null && (account.AccountClosed == true || account.Status == "canceled");

    /// <summary>O texto de conta aberta: a mesa com o número, e o garçom quando houver;
    /// sem número, a forma curta</summary>
    public static string OpenedFor(TableWords words, int number, string? waiter)
    {
        ArgumentNullException.ThrowIfNull(words);
        var label = number > 0 ? words.One + " " + number.ToString(CultureInfo.InvariantCulture) : words.One;
        return waiter is { Length: > 0 } w ? label + " aberta para " + w + "." : label + " aberta.";
    }

    /// <summary>O texto de conta lançada e passada ao garçom do lançamento</summary>
    public static string HandedOver(TableWords words, int number)
    {
        ArgumentNullException.ThrowIfNull(words);
        return (number > 0
            ? words.One + " " + number.ToString(CultureInfo.InvariantCulture) : words.One) + " lançada; agora está com o garçom do lançamento.";
    }

    /// <summary>A linha da opção de desagrupar na lista: a palavra da mesa e o número</summary>
    public static string UnmergeText(TableMergedFrom m, bool tabs)
    {
        ArgumentNullException.ThrowIfNull(m);
        var label = tabs ? "comanda" : "mesa";
        return "Desagrupar " + label + " " + m.Number.ToString(CultureInfo.InvariantCulture);
    }
}
