using System.Globalization;
using System.Text.RegularExpressions;
using Belbeza.Core.Scales;

namespace Belbeza.Core.Sales;

/// <summary>
/// What the operator typed or scanned in the PDV search box: a code (or a name) alone,
/// "3 * código" or "0,100X código" (a quantity), or "10,20 / código" (an amount in reais, the
/// quantity coming from the price).
/// </summary>
public readonly partial record struct PosEntry(
    PosEntryKind Kind, string Code, long QuantityMilli = 0, long ValueCents = 0, string? Error = null)
{
    [GeneratedRegex(@"^(?<n>\d[\d.,]*)\s*(?<op>[*xX/])\s*(?<code>.*)$")]
    private static partial Regex PrefixRegex();

    [GeneratedRegex(@"^[0-9]{1,7}(,[0-9]{1,2})?$")]
    private static partial Regex ReaisRegex();

    public static PosEntry Parse(string text)
    {
        var t = (text ?? "").Trim();
        var m = PrefixRegex().Match(t);
        if (!m.Success) return new PosEntry(PosEntryKind.Plain, t);
        var code = m.Groups["code"].Value.Trim();
        if (m.Groups["op"].Value == "/")
        {
            if (Reais(m.Groups["n"].Value) is not { } cents)
                return Fail(t, "Valor inválido. Exemplo: 10,20 / código.");
            return code.Length == 0
                ? Fail(t, "Falta o código do produto depois do valor.")
                : new PosEntry(PosEntryKind.Value, code, ValueCents: cents);
        }
        if (Money.ParseQuantity(m.Groups["n"].Value) is not { } milli)
            return Fail(t, "Quantidade inválida: de 0,001 a 99999. Exemplo: 3 * código.");
        return code.Length == 0
            ? Fail(t, "Falta o código do produto depois da quantidade.")
            : new PosEntry(PosEntryKind.Quantity, code, QuantityMilli: milli);
    }

    private static PosEntry Fail(string text, string error) => new(PosEntryKind.Error, text, Error: error);

    /// <summary>"10,20" or "1.234,5" in reais, as cents; null for zero or a malformed amount.</summary>
    private static long? Reais(string text)
    {
        var n = text.Replace(".", "", StringComparison.Ordinal);
        if (!ReaisRegex().IsMatch(n)) return null;
        var cents = (long)(decimal.Parse(n.Replace(',', '.'), CultureInfo.InvariantCulture) * 100);
        return cents > 0 ? cents : null;
    }

    /// <summary>
    /// The quantity an amount buys: grams at the price per kg for a weighed product, whole units
    /// otherwise. The error is the operator's message when the amount buys no valid quantity.
    /// </summary>
    public static (long? Quantity, string? Error) QuantityForValue(
        long valueCents, long? priceCents, bool soldByWeight, string description)
    {
        if (priceCents is not > 0 || valueCents <= 0)
            return (null, "“" + description + "” está sem preço" + (soldByWeight ? " por kg" : "") + " no cadastro.");
        var price = priceCents.Value;
        long milli;
        if (soldByWeight)
        {
            milli = ScaleSale.GramsForCents(valueCents, price);
            if (milli < 1)
                return (null, Money.Brl(valueCents) + " não chega a 1 g de “" + description + "”.");
        }
        else
        {
            if (valueCents % price != 0)
                return (null, Money.Brl(valueCents) + " não dá unidades inteiras de “" + description
                    + "” (" + Money.Brl(price) + " cada).");
            milli = valueCents / price * 1000;
        }
        return milli > Money.SaleMaxQuantityMilli
            ? (null, "Quantidade acima do limite de 99999 por item.")
            : (milli, null);
    }
}
