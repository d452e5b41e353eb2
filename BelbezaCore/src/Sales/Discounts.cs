using System.Globalization;
using System.Text.RegularExpressions;

namespace Belbeza.Core.Sales;

/// Contabilização dos descontos de venda do PDV — núcleo puro.
///
/// Spread reparte o desconto pelos totais dos itens ARREDONDANDO para baixo e
/// joga o resto, um centavo por vez, nos itens de maior total: a soma das
/// parcelas bate o valor exatamente.
public static partial class Discounts
{
    /// Número digitado do item do cupom — "#" opcional, 1 a 4 dígitos ASCII, entre
    /// 1 e count. Não aceita "+1", "٤", "１" nem "0".
    public static int? ParseItemNumber(string? text, int count)
    {
        // The second Trim lets "# 3" through; char.IsAsciiDigit below rejects "+1", full-width and
        // Arabic-Indic digits that int.Parse would otherwise accept.
        var s = (text ?? "").Trim().TrimStart('#').Trim();
        // Four digits at most keeps int.Parse far from overflow; empty input and any non-ASCII
        // digit give null.
        if (s.Length is > 4 or 0 || !s.All(char.IsAsciiDigit)) return default;
        var n = int.Parse(s, CultureInfo.InvariantCulture);
        // Zero and anything past count fall out here, so count 0 rejects every number.
        return n >= 1 && n <= count ? n : null;
    }

    /// Mensagem de orientação quando o número não serve; null quando serve.
    public static string? ItemNumberError(string? text, int count)
    {
        // Same trimming as ParseItemNumber, so an input that is only "#" or spaces gets the "type
        // the number" message, not the range one.
        var s = (text ?? "").Trim().TrimStart('#').Trim();
        return s.Length == 0
            ? "Digite o número do item no cupom."
            : ParseItemNumber(s, count) is not null
                ? null
                : count == 0 ? "O cupom não tem itens."
                : count == 1 ? "Não há item com esse número: o cupom tem só o item 1."
                : $"Não há item com esse número: os itens vão de 1 a {count}.";
    }

    /// Percentual digitado → basis points exatos, sem ponto flutuante (10,5 → 1050).
    /// Acima de 100 não existe.
    public static int? ParsePercentBp(string? text)
    {
        // A dot is read as the decimal comma, so "10.5%" and "10,5" both give 1050; the regex then
        // refuses thousand separators.
        var s = (text ?? "").Trim().TrimEnd('%').Trim().Replace('.', ',');
        var m = PercentRegex().Match(s);
        if (!m.Success) return default;
        // Decimals are right-padded: "10,5" is 10*100 + 50 = 1050, and "10," with an empty group
        // is 1000.
        var bp = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) * 100
               + int.Parse(m.Groups[2].Value.PadRight(2, '0'), CultureInfo.InvariantCulture);
        // Up to three integer digits pass the regex, so 100,01 through 999,99 are turned away
        // here.
        return bp <= 10000 ? bp : null;
    }

    /// Máscara de percentual enquanto digita — dígitos, UMA vírgula, dois decimais,
    /// no máximo seis caracteres: "5" → "5", "5,5" → "5,5", "5,55" → "5,55", "5,556" → "5,55".
    public static string MaskPercent(string input)
    {
        var s = new string((input ?? "").Replace('.', ',')
            .Where(c => char.IsAsciiDigit(c) || c == ',').ToArray());
        var comma = s.IndexOf(',', StringComparison.Ordinal);
        // Only the first comma is kept; later ones are dropped, so "5,5,5" becomes "5,55".
        if (comma >= 0) s = s[..(comma + 1)] + s[(comma + 1)..].Replace(",", "", StringComparison.Ordinal);
        // Cuts the decimals to two digits without rounding.
        if (comma >= 0 && s.Length - comma - 1 > 2) s = s[..(comma + 3)];
        // Six characters fit "100,00"; the integer part is not otherwise limited, so "1234567" is
        // cut to "123456".
        return s.Length > 6 ? s[..6] : s;
    }

    /// Desconto da venda em centavos, a partir do digitado — em reais (R$) ou em
    /// percentual do total. Vazio é zero; nulo quando o percentual não é válido.
    public static long? SaleDiscountCents(string? text, bool percent, long totalCents)
    {
        if (string.IsNullOrWhiteSpace(text)) return 0;
        // A money text with no digits counts as zero discount, not as invalid; only a bad
        // percentage returns null.
        if (!percent) return Money.MaskToCents(text) ?? 0;
        var bp = ParsePercentBp(text);
        // Rounds half up in basis points: 1999 cents at 1050 bp is (2098950 + 5000) / 10000 = 210.
        // A negative total is treated as zero.
        return bp is null ? null : (long)(((Int128)Math.Max(totalCents, 0) * bp.Value + 5000) / 10000);
    }

    /// Teto da alçada, em centavos inteiros, sem ponto flutuante.
    public static bool WithinPolicy(long manualCents, long subtotalCents, int maxPct) =>
        manualCents <= 0 || (Int128)manualCents * 100 <= (Int128)subtotalCents * maxPct;

    /// Reparte amount entre weights: inteiros, arredonda para baixo e distribui o
    /// resto uma unidade por parcela, dos maiores pesos para os menores. Cada
    /// parcela fica <= o próprio peso e a soma bate amount exatamente. null quando
    /// amount estiver fora de 0..total.
    public static long[]? Allocate(long amount, IReadOnlyList<long> weights)
    {
        ArgumentNullException.ThrowIfNull(weights);
        // Sum is checked long arithmetic, so weights whose total overflows throw instead of
        // wrapping.
        var total = weights.Sum();
        if (amount < 0 || amount > total) return null;
        // Total zero with amount zero is the only zero-total case that gets here, since amount >
        // total already returned null.
        if (amount == 0 || total == 0) return new long[weights.Count];
        // Int128 keeps amount*w from overflowing; each floor share is at most w because amount <=
        // total.
        var share = weights.Select(w => (long)((Int128)amount * w / total)).ToArray();
        var rest = amount - share.Sum();
        // Ties go to the lower index, so equal weights get the leftover cents in list order and
        // the result is deterministic.
        var order = weights.Select((w, i) => (w, i)).OrderByDescending(x => x.w).ThenBy(x => x.i).ToList();
        // Repeats passes while rest remains; since amount <= total some parcel always has room, so
        // the loop ends.
        while (rest > 0)
        {
            foreach (var (w, i) in order)
            {
                if (rest == 0) break;
                if (share[i] < w) { share[i]++; rest--; }
            }
        }
        return share;
    }

    /// Reparte valor contra os itens pelo total de cada um.
    public static IReadOnlyList<CartLine> Spread(IReadOnlyList<CartLine> lines, long amount)
    {
        ArgumentNullException.ThrowIfNull(lines);
        // Zero or negative amounts leave the lines untouched, as does an amount above the sum of
        // totals.
        if (amount <= 0) return lines;
        var share = Allocate(amount, lines.Select(l => l.TotalCents).ToList());
        return share is null
            ? lines
            : lines.Select((l, i) => share[i] == 0 ? l : l with { DiscountCents = l.DiscountCents + share[i] }).ToList();
    }

    [GeneratedRegex(@"^([0-9]{1,3})(?:,([0-9]{0,2}))?$")]
    private static partial Regex PercentRegex();
}
