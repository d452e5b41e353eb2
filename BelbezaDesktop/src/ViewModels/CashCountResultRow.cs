using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// Uma linha da tabela de contagem do resumo de um caixa — uma modalidade que foi contada,
/// ou a linha de Total: o que o operador contou, o que o sistema esperava e a diferença, cada
/// coluna já formatada, e o tom da diferença para colorir. <see cref="IsTotal"/> marca a
/// linha de Total, que não é uma modalidade a mais.
/// </summary>
public sealed record CashCountResultRow(
    string Label, string Counted, string System, string Difference, string Tone, bool IsTotal)
{
    /// <summary>
    /// As linhas da tabela de uma lista de modalidades contadas (<c>CashSession.Counts</c>), já
    /// com a linha de Total no fim. Vazio quando não há contagem.
    /// </summary>
    public static IReadOnlyList<CashCountResultRow> Of(IReadOnlyList<CashCount>? counts)
    {
        // A null or empty list gives no rows at all, not even a Total row, so HasCounts is false.
        if (counts is not { Count: > 0 }) return Array.Empty<CashCountResultRow>();

        var rows = counts.Select(c => new CashCountResultRow(
            CashClose.Label(c.Method),
            Money.Brl(c.CountedCents),
            Money.Brl(c.SystemCents),
            CashClose.DifferenceText(c.DifferenceCents),
            CashClose.Tone(c.DifferenceCents),
            IsTotal: false)).ToList();

        // The Total sums signed differences, so per-method differences can offset each other. For
        // example, +500 cents in cash and −200 in card give a Total difference of +300.
        var difference = counts.Sum(c => c.DifferenceCents);
        rows.Add(new CashCountResultRow(
            Label: "Total",
            Counted: Money.Brl(counts.Sum(c => c.CountedCents)),
            System: Money.Brl(counts.Sum(c => c.SystemCents)),
            Difference: CashClose.DifferenceText(difference),
            Tone: CashClose.Tone(difference),
            IsTotal: true));

        return rows;
    }
}
