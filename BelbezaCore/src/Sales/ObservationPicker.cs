using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// O estado do seletor de observações de um item: o texto montado com as opções
/// do catálogo e os prefixos "C/" e "S/", e a quantidade.
public sealed class ObservationPicker
{
    public const string With = "C/";
    public const string Without = "S/";
    public const int QuantityMaxDefault = 999;

    public ObservationPicker(string product, IReadOnlyList<ObservationOptionRef> options,
        string? typed = null, int? quantity = null, int quantityMax = QuantityMaxDefault)
    {
        ArgumentNullException.ThrowIfNull(options);
        Product = product ?? "";
        Options = options;
        Typed = typed;
        QuantityMax = Math.Max(1, quantityMax);
        // Out-of-range quantities are clamped, not refused; QuantityMax is at least 1, so the
        // clamp range is never empty.
        Quantity = quantity is { } q ? Math.Clamp(q, 1, QuantityMax) : null;
        // O digitado entra limpo e cortado no teto da nota.
        var clean = Observations.Clean(typed);
        // TrimEnd keeps a space left by the cut out of the end.
        Text = clean.Length > Observations.NoteMax ? clean[..Observations.NoteMax].TrimEnd() : clean;
    }

    public string Product { get; }
    public IReadOnlyList<ObservationOptionRef> Options { get; }
    public string? Typed { get; }

    public string Text { get; private set; }
    public int Remaining => Observations.NoteMax - Text.Length;

    /// A quantidade, entre 1 e QuantityMax; nula quando não veio.
    public int? Quantity { get; private set; }
    public int QuantityMax { get; }

    /// A observação final: sem separadores nem prefixos soltos nas pontas.
    public string? Note => Final(Text);

    public string SetText(string? value)
    {
        var v = value ?? "";
        // Na edição manual, caractere proibido vira espaço.
        if (v.Any(Observations.IsForbidden))
            v = new string(v.Select(c => Observations.IsForbidden(c) ? ' ' : c).ToArray());
        // Unlike the constructor, spaces are kept as typed here; the text is only cut to NoteMax.
        Text = v.Length > Observations.NoteMax ? v[..Observations.NoteMax] : v;
        return Text;
    }

    public bool Append(int index) => index >= 0 && index < Options.Count && Append(Options[index].Label);

    /// Acrescenta o rótulo limpo, separado por vírgula; false quando vazio ou
    /// quando não cabe no teto.
    public bool Append(string? label)
    {
        var t = Observations.Clean(label);
        if (t.Length == 0) return false;
        var cur = Text.TrimEnd();
        var sep = cur.Length == 0 ? "" :
            EndsWithPrefix(cur) || cur.EndsWith(',') ? cur + " " : cur + ", ";
        var next = sep + t + ", ";
        // The trailing ", " is dropped when only it would go over the limit, so a label that fits
        // exactly is still accepted.
        if (next.Length > Observations.NoteMax) next = sep + t;
        if (next.Length > Observations.NoteMax) return false;
        Text = next;
        return true;
    }

    /// Com e Sem: acrescenta "C/" ou "S/"; um prefixo solto na ponta é trocado
    /// pelo novo.
    public bool Prefix(bool with)
    {
        var p = with ? With : Without;
        var cur = Text.TrimEnd();
        // Replaces a loose prefix, so pressing "Sem" after "Com" gives "S/" instead of "C/ S/".
        if (EndsWithPrefix(cur)) cur = cur[..^2].TrimEnd();
        var next = (cur.Length == 0 ? "" : cur.EndsWith(',') ? cur + " " : cur + ", ") + p + " ";
        if (next.Length > Observations.NoteMax) return false;
        Text = next;
        return true;
    }

    public void Clear() => Text = "";

    public bool More()
    {
        // With no quantity set, More and Less do nothing.
        if (Quantity is not { } q || q >= QuantityMax) return false;
        Quantity = q + 1;
        return true;
    }

    public bool Less()
    {
        if (Quantity is not { } q || q <= 1) return false;
        Quantity = q - 1;
        return true;
    }

    /// Termina num "C/" ou "S/" solto — o texto inteiro ou depois de espaço ou vírgula.
    static bool EndsWithPrefix(string t) => t.Length >= 2
        && (t.EndsWith(With, StringComparison.OrdinalIgnoreCase) || t.EndsWith(Without, StringComparison.OrdinalIgnoreCase))
        && (t.Length == 2 || t[^3] is ' ' or ',');

    /// O que vai com o produto: prefixos soltos nas pontas saem e o texto fica
    /// no teto da nota.
    public static string? Final(string? text)
    {
        var t = Observations.Clean(text);
        while (true)
        {
            // Repeated because removing a prefix can leave a new trailing comma or prefix: "a, C/
            // S/" ends as "a".
            t = t.Trim([',', ' ']);
            if (!EndsWithPrefix(t)) break;
            t = t[..^2];
        }
        // TrimEnd after the cut so the note does not end in a comma or space.
        if (t.Length > Observations.NoteMax) t = t[..Observations.NoteMax].TrimEnd([',', ' ']);
        return t.Length > 0 ? t : null;
    }
}
