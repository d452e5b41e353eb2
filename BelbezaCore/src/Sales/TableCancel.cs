using System;
using System.Collections.Generic;
using System.Linq;
using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>
/// Reconciliação da seleção do cancelamento de item de mesa (lado Web).
/// As quantidades sabidas vêm de <see cref="TableGroup.OpenQty"/>/<see cref="TableLaunch.OpenQty"/>
/// da rodada <c>/detail</c>. Sem rodada (avulso/conta fechada),
/// o chamador envia ids com <c>null</c>.
/// </summary>
public static class TableCancel
{
    // Tolerância do ponto flutuante na severidade decimal.
    private const double Eps = 1e-9;

    /// <summary>Há linha aberta para cancelar (OpenQty positivo).</summary>
    public static bool Cancellable(TableGroup? g) => g != null && g.OpenQty > Eps;

    /// <summary>
    /// Lançamentos a cancelar, em ordem estável, LIMITADOS a <paramref name="quantities"/>:
    /// chave → quantidade sabida (null = todo o saldo aberto da chave). Por chave, itera do
    /// mais recente para o mais antigo e consome o quanto cada linha tem cancelável (saldo
    /// aberto), até completar a quantidade. Decimal, corte inclusive: item base de 2 un
    /// escolhido "1" → cancela/move METADE. Linhas de outra chave nunca entram.
    /// </summary>
    public static IReadOnlyList<TableMoveItem> Plan(
        IEnumerable<TableLaunch> launches, IReadOnlyDictionary<string, double?> quantities)
    {
        ArgumentNullException.ThrowIfNull(launches);
        ArgumentNullException.ThrowIfNull(quantities);
        var list = launches.ToList();
        var plan = new List<TableMoveItem>();
        // Each key is planned apart, and rows of other keys are never touched; a key with no live
        // rows adds nothing.
        foreach (var (key, quantity) in quantities)
        {
            // Only rows of this key with open balance count; reversing makes the newest launch
            // give up its quantity first.
            var live = list.Where(l => l.Key == key && l.OpenQty > Eps).Reverse().ToList();
            // A null quantity means the whole open balance of the key, so every live row is taken
            // in full.
            var remaining = quantity ?? live.Sum(l => l.OpenQty);
            foreach (var l in live)
            {
                // Stops once the requested quantity is met; a requested zero or negative quantity
                // adds nothing for the key.
                if (remaining <= Eps) break;
                // A row gives at most its open balance, so asking 3 from rows of 2 and 2 (newest
                // first) yields 2 then 1.
                var take = Math.Min(remaining, l.OpenQty);
                // Rounded to three decimals for the item sent, while the running remainder uses
                // the unrounded take.
                plan.Add(new TableMoveItem(l.Id, Math.Round(take, 3)));
                remaining -= take;
            }
        }
        return plan;
    }

    /// <summary>Quantidade inteira exibida na confirmação (ex.: 2,5 → 1; 0,5 → 1; 2,0 → 2).</summary>
    public static int Count(double quantity) => quantity <= Eps ? 0
        : Math.Abs(quantity - Math.Round(quantity)) < 1e-6 ? (int)Math.Round(quantity)
        : 1;

    public static string Question(int count) => $"Confirma o cancelamento de {count} {(count == 1 ? "item" : "itens")}?";
}

/// <summary>
/// Ajuste de quantidade por unidades inteiras (± unidade) na rodada, sobre <see cref="TableCancel"/>.
/// Mais unidade é SEMPRE entrega compensatória de quantidade NOVA (nunca rateio); menos
/// unidade é cancelamento. Composto mantém a checagem manual do fluxo.
/// </summary>
public static class TableQuantity
{
    private const double Eps = 1e-9;

    public const string AdjustReason = "Ajuste de quantidade";

    private static bool Whole(double q) => Math.Abs(q - Math.Round(q)) < 1e-6;

    /// <summary>
    /// Open balance here is quantity minus canceled and moved, figured from the launch itself
    /// rather than its OpenQty.
    /// </summary>
    private static List<TableLaunch> Live(IEnumerable<TableLaunch> launches, string key) =>
        launches.Where(l => l.Key == key && l.Quantity - l.CanceledQty - l.MovedQty > Eps)
            .Reverse()
            .ToList();

    /// <summary>Compensatório com o MESMO shape de entrega do botão manual: quantidade 1,
    /// observação espelhada da linha mais recente com saldo. Null quando o grupo é composto,
    /// não tem linha ou não é inteiro — o chamador cai no fluxo manual.</summary>
    public static TableLaunchItem? Plus(IEnumerable<TableLaunch> launches, TableGroup group)
    {
        ArgumentNullException.ThrowIfNull(launches);
        ArgumentNullException.ThrowIfNull(group);
        // Composed groups always return null and keep the manual check.
        if (group.Composed != null) return null;
        var lineLaunches = launches.Where(l => l.Key == group.Key).ToList();
        // Returns null on any fractional launch, so a line that was ever sold by weight or
        // fraction goes to the manual flow.
        if (lineLaunches.Count == 0 || !lineLaunches.All(l => Whole(l.Quantity))) return null;
        // Takes the newest row still holding balance; if none is left, falls back to the last
        // launch of the line.
        var anchor = Live(lineLaunches, group.Key).FirstOrDefault() ?? lineLaunches[^1];
        return new TableLaunchItem(group.ProductId, 1, anchor.Note is { Length: > 0 } n ? n : null);
    }

    /// <summary>Cancelamento de UMA unidade da linha, pelo MESMO caminho Plan
    /// da seleção manual.</summary>
    public static IReadOnlyList<TableMoveItem> Minus(IEnumerable<TableLaunch> launches, string key) =>
        TableCancel.Plan(launches, new Dictionary<string, double?> { { key, 1 } });

    /// <summary>Habilita −: exige permissão de cancelar itens e saldo aberto no grupo.</summary>
    public static bool CanMinus(TableGroup group, bool canCancelItems) =>
        canCancelItems && TableCancel.Cancellable(group);
}

/// <summary>
/// Grade de mesas (lado Web, <c>list-tables</c>): recorte do retorno do legado pelo(s)
/// filtro(s) escolhido(s) — servidor autoritativo, o app não exclui mesa por número nem
/// calcula estado. Chips filtram por status (Livres/Pendentes/Em
/// atendimento/Fechadas), faixa de números da área, toggle "Da minha sessão", número
/// por PREFIXO.
/// </summary>
public static class TableBoard
{
    public static IReadOnlyList<TableSummary> Filter(
        IEnumerable<TableSummary> accounts, string? status, TableArea? area, bool onlyMine, string? query)
    {
        ArgumentNullException.ThrowIfNull(accounts);
        // A blank or whitespace query filters nothing.
        var q = (query ?? "").Trim();
        // An empty or null status keeps every row; otherwise it compares with the display status,
        // not the raw one.
        return accounts
            .Where(a => string.IsNullOrEmpty(status) || Tables.DisplayStatus(a.Status) == status)
            .Where(a => area == null || (a.TableNumber >= area.FromNumber && a.TableNumber <= area.ToNumber))
            .Where(a => !onlyMine || a.Mine)
            .Where(a => q.Length == 0
                || a.TableNumber.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    .StartsWith(q, StringComparison.Ordinal))
            .OrderBy(a => a.TableNumber)
            .ToList();
    }
}

/// <summary>
/// Palavras do kind no mesmo molde de <see cref="Tables"/>: o chamador
/// escolhe <see cref="Mesas"/> ou <see cref="Comandas"/>; todas as frases passam pela camada do
/// domínio.
/// </summary>
public sealed class TableWords
{
    private TableWords(bool tabs) => IsTabs = tabs;

    /// <summary>
    /// Always returns one of the two shared instances, so callers may compare them by reference.
    /// </summary>
    public static TableWords Of(bool tabs) => tabs ? Comandas : Mesas;

    public static readonly TableWords Mesas = new(false);
    public static readonly TableWords Comandas = new(true);

    public bool IsTabs { get; }

    /// <summary>"Mesa" / "Comanda" (singular).</summary>
    public string One => IsTabs ? "Comanda" : "Mesa";

    /// <summary>"Mesas" / "Comandas" (plural).</summary>
    public string Many => IsTabs ? "Comandas" : "Mesas";

    /// <summary>Troca os nomes legados (Mesa/mesa/Mesas/mesas) do kind da instância.</summary>
    public string W(string text) => Tables.W(text, IsTabs);

    public string Error(ApiException e) => Tables.Error(e, IsTabs);

    public string Error(ApiException e, int number) => Tables.Error(e, IsTabs, number);

    public string BusyNumber(int number) => Tables.BusyNumber(number, IsTabs);
}
