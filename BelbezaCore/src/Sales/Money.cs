using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Belbeza.Core.Sales;

/// Dinheiro e número de operação do PDV — toda aritmética em inteiros: centavos
/// e milésimos, nunca ponto flutuante (0,1+0,2 ≠ 0,3 é bug).
/// Máscara ao digitar, decimal com vírgula, mil com ponto.
public static partial class Money
{
    /// <summary>
    /// Used for the R$ symbol and "." grouping; invariant culture is used wherever digits must not
    /// vary.
    /// </summary>
    public static readonly CultureInfo PtBr = CultureInfo.GetCultureInfo("pt-BR");

    /// Teto de itens e de formas de pagamento por venda.
    public const int SaleMaxItems = 200;
    public const int SaleMaxPayments = 5;

    /// Teto da quantidade de uma linha: 99999 em milésimos.
    public const long SaleMaxQuantityMilli = 99999000;

    /// <summary>
    /// decimal division is exact, so cents never go through binary floating point.
    /// </summary>
    public static string Brl(long cents) => ((decimal)cents / 100).ToString("C2", PtBr);

    /// Bruto da linha: arredonda quantidade*unitário (milésimos × centavos) no
    /// último centavo, meio para cima — a regra do cupom. Int128: o produto pode
    /// passar dos 64 bits.
    public static long LineGrossCents(long quantityMilli, long unitPriceCents)
        => (long)(((Int128)quantityMilli * unitPriceCents + 500) / 1000);

    /// Máscara enquanto digita — "134440" → "1.344,40", cresce à esquerda, 11 dígitos.
    public static string MaskMoney(string? input)
    {
        // Leading zeros are dropped before the 11-digit cut, so "000150" counts as 150 cents.
        var s = new string((input ?? "").Where(char.IsAsciiDigit).ToArray()).TrimStart('0');
        if (s.Length > 11) s = s[..11];
        if (s.Length == 0) return "";
        var n = long.Parse(s, CultureInfo.InvariantCulture);
        // 134440 → 1344 with pt-BR grouping "1.344" plus ",40".
        return (n / 100).ToString("#,0", PtBr) + "," + (n % 100).ToString("00", CultureInfo.InvariantCulture);
    }

    /// Máscara reversa de MaskMoney — os dígitos do texto são os centavos, no
    /// máximo os 15 últimos; null quando não há dígito nenhum.
    public static long? MaskToCents(string? masked)
    {
        var d = new string((masked ?? "").Where(char.IsAsciiDigit).ToArray());
        // Only the last 15 digits are kept so long.Parse cannot overflow; 15 digits are far above
        // what MaskMoney produces.
        return d.Length == 0 ? null : long.Parse(d.Length > 15 ? d[^15..] : d, CultureInfo.InvariantCulture);
    }

    /// Centavos → máscara de dinheiro; vazio quando nulo.
    public static string CentsToMask(long? cents)
        => cents is { } v ? MaskMoney(v.ToString(CultureInfo.InvariantCulture)) : "";

    /// "#00001" — a interface humana; o número cru vai aos dados.
    public static string SaleNumber(int n) => "#" + n.ToString("00000", CultureInfo.InvariantCulture);
    public static string CashNumber(int n) => "CX" + n.ToString("0000", CultureInfo.InvariantCulture);

    /// Quantidade em milésimos para exibição — até 3 casas, vírgula; 2000 vira "2".
    public static string FormatQuantity(long milli)
    {
        var inteiro = milli / 1000;
        // 1500 → "500" trimmed to "5", giving "1,5"; 2000 gives empty decimals and just "2".
        var dec = (milli % 1000).ToString("000", CultureInfo.InvariantCulture).TrimEnd('0');
        return dec.Length == 0 ? inteiro.ToString(CultureInfo.InvariantCulture)
            : $"{inteiro},{dec}";
    }

    /// "2", "0,5", "1,2" → milésimos; nulo se menor que 0,001 ou acima do teto.
    [GeneratedRegex(@"^[0-9]{1,5}(\.[0-9]{1,3})?$")]
    private static partial Regex QuantityRegex();

    public static long? ParseQuantity(string? text)
    {
        // Dots are removed first as thousand separators and the comma becomes the decimal point,
        // so "1.5" reads as 15, not 1,5.
        var n = (text ?? "").Trim().Replace(".", "", StringComparison.Ordinal).Replace(',', '.');
        if (!QuantityRegex().IsMatch(n)) return default;
        // decimal keeps the conversion exact; at most three decimals means the ×1000 is always
        // whole.
        var milli = (long)(decimal.Parse(n, CultureInfo.InvariantCulture) * 1000);
        return milli is >= 1 and <= SaleMaxQuantityMilli ? milli : null;
    }

    /// EAN/GTIN-8/12/13/14 por dígito verificador — pesos 3 e 1 a partir da direita.
    [GeneratedRegex(@"^(\d{8}|\d{12,14})$")]
    private static partial Regex GtinRegex();

    public static bool IsValidGtin(string? input)
        => GtinRegex().IsMatch(input = (input ?? "").Trim())
        && (10 - Enumerable.Range(1, input.Length - 1).Sum(
                i => (input[^(i + 1)] - '0') * (i % 2 == 1 ? 3 : 1)) % 10) % 10 == input[^1] - '0';

    public static string NormalizeSearch(string? text)
    {
        // FormD splits accented letters into base letter plus mark, so "Café" searches as "cafe".
        var normalized = (text ?? "").Normalize(NormalizationForm.FormD);
        var sb = new StringBuilder(normalized.Length);
        foreach (var ch in normalized)
        {
            if (CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark)
                sb.Append(ch);
        }
        return sb.ToString().ToLowerInvariant().Trim();
    }
}
