using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Belbeza.Core.Sales;

/// <summary>
/// Quantas bolas de sorvete a taça comporta — e a escala de desenho de cada
/// uma delas.
/// </summary>
/// <remarks>
/// "4 bolas" mora no nome do tamanho. Sem a palavra bola, a largura segue o
/// volume do nome (<see cref="AcaiCup"/>): 200→0,70 · 500→0,86 · 1000→1,00;
/// sem volume, a posição do tamanho na lista.
/// </remarks>
public static partial class SorveteCup
{
    /// <summary>
    /// More scoops than the table covers draw at full size.
    /// </summary>
    private const double AboveScoops = 1.0;
    /// <summary>
    /// Below 200 ml the scale keeps falling by this much per ml: 100 ml gives 0.7 − 100 × 0.0006 =
    /// 0.64. Anything under about 167 ml ends at the 0.6 clamp.
    /// </summary>
    private const double BelowFirstPerMl = 0.0006;
    public const double Min = 0.6;
    public const double Max = 1.0;
    public const int MaxVariant = 4;

    /// <summary>
    /// A contagem que mora no nome: algarismo ou palavra seguida de bola.
    /// </summary>
    /// <remarks>
    /// Fronteira depois de bola/scoop, para não casar em prefixo de outra
    /// palavra (bolacha).
    /// </remarks>
    [GeneratedRegex(
        @"([0-9]+|uma|um|duas|dois|tr[eê]s|quatro|cinco)\s*(bolas?|scoops?)(?![A-Za-z0-9_])",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex ScoopsPattern();

    /// <summary>
    /// Keys have no accents; lookups pass through Plain first.
    /// </summary>
    private static readonly Dictionary<string, int> Words = new(StringComparer.Ordinal)
    {
        ["um"] = 1, ["uma"] = 1, ["dois"] = 2, ["duas"] = 2,
        ["tres"] = 3, ["quatro"] = 4, ["cinco"] = 5,
    };

    /// <summary>
    /// A palavra, sem acento — "três" acha "tres" em <see cref="Words"/>.
    /// </summary>
    private static string Plain(string w)
    {
        var s = new StringBuilder();
        foreach (var ch in w.Normalize(NormalizationForm.FormD))
            if (CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark)
                s.Append(ch);
        return s.ToString();
    }

    private static readonly (double Ml, double Scale)[] ByMl =
    [
        (200, 0.7), (500, 0.86), (1000, 1.0),
    ];

    private static readonly (double X, double Scale)[] ByScoops =
    [
        (1, 0.7), (2, 0.82), (3, 0.92), (4, 1.0),
    ];

    /// <summary>
    /// A contagem de bolas escrita no nome do tamanho; null quando o nome não
    /// diz.
    /// </summary>
    public static int? ScoopsInName(string? name)
    {
        var m = ScoopsPattern().Match(name ?? "");
        if (!m.Success) return null;
        // IgnoreCase lets "Duas" match, but the captured text keeps its case, so it is lowered
        // here before the lookup.
        var w = m.Groups[1].Value.ToLowerInvariant();
        if (w.All(char.IsAsciiDigit))
        {
            // "0 bolas" and digit runs too long for an int both give null.
            return int.TryParse(w, NumberStyles.None, CultureInfo.InvariantCulture, out var n) && n > 0
                ? n
                : null;
        }
        return Words.TryGetValue(Plain(w), out var k) ? k : null;
    }

    /// <summary>
    /// O que o nome do tamanho pede de taça (1 a 4 bolas); null quando o nome
    /// não diz ou pede mais do que cabe.
    /// </summary>
    public static int? Scoops(string? sizeName)
    {
        // A name asking for more than MaxVariant scoops gives null here, while Scale still draws
        // it at full size.
        int n = ScoopsInName(sizeName) ?? 0;
        return n < 1 || n > MaxVariant ? null : n;
    }

    /// <summary>
    /// O fator de escala da taça: o número de bolas no nome vence o volume
    /// em ml, que vence a posição na lista. Bolas e volume passam pela
    /// interpolação das tabelas, com clamp em 0,6..1,0.
    /// </summary>
    public static double Scale(string? sizeName, int index = -1, int count = 0)
    {
        int? scoops = ScoopsInName(sizeName);
        // A scoop count in the name wins over any volume in it.
        if (scoops is not null)
            return Math.Clamp(
                scoops.Value > ByScoops[^1].X
                    ? AboveScoops
                    : Interpolate(ByScoops, scoops.Value, _ => ByScoops[0].Scale),
                Min,
                Max);
        if (AcaiCup.SizeMl(sizeName) is { } ml)
            return Math.Clamp(Interpolate(ByMl, ml, x => ByMl[0].Scale - (ByMl[0].Ml - x) * BelowFirstPerMl), Min, Max);
        // Falls back to the size's position in the list: with 3 sizes, index 1 gives 0.7 + 0.3 × 1
        // / 2 = 0.85. A single size or an unknown index gives 1.0.
        return index < 0 || count <= 1 ? 1.0 : 0.7 + 0.3 * index / (count - 1);
    }

    private static double Interpolate(
        (double X, double Scale)[] table, double x, Func<double, double> below)
    {
        // An exact match on the first point returns its scale; anything lower is handed to the
        // caller's below rule.
        if (x <= table[0].X) return x == table[0].X ? table[0].Scale : below(x);
        if (x > table[^1].X) return table[^1].Scale;
        for (int i = 1; i < table.Length; i++)
        {
            if (x <= table[i].X)
            {
                var (x0, s0) = table[i - 1];
                var (x1, s1) = table[i];
                // Linear between the neighbouring points: 350 ml gives 0.7 + 0.16 × 150 / 300 =
                // 0.78.
                return s0 + (s1 - s0) * (x - x0) / (x1 - x0);
            }
        }
        return table[^1].Scale;
    }
}
