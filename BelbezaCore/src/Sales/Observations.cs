using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// Observações de venda: limpeza dos rótulos do catálogo, combinação das
/// escolhas com o digitado e a busca das opções de uma categoria.
public static class Observations
{
    public const string Module = "observations";

    // Limites: 40 por opção, 30 opções, 140 na nota combinada.
    public const int LabelMax = 40;
    public const int OptionsMax = 30;
    public const int NoteMax = 140;
    public const string Separator = " · ";

    public const string InactiveVersion = "inactive";

    /// Os espaços do JavaScript: TAB, LF, VT, FF, CR, espaço, NBSP, U+1680,
    /// U+2000…U+200A, os separadores de linha e de parágrafo, U+202F, U+205F,
    /// U+3000 e o BOM.
    private static bool IsJsSpace(char c) => c is '\t' or '\n' or '\v' or '\f' or '\r'
        or ' ' or '\u00a0' or '\u1680' or '\u2000' or '\u2001'
        or '\u2002' or '\u2003' or '\u2004' or '\u2005' or '\u2006' or '\u2007' or '\u2008'
        or '\u2009' or '\u200a' or '\u2028' or '\u2029'
        or '\u202f' or '\u205f' or '\u3000' or '\ufeff';

    /// Controles C0/DEL/C1 e a borda de tag: no texto livre viram espaço;
    /// na OPÇÃO (Label) bloqueiam.
    internal static bool IsForbidden(char c) => c <= 0x1F || c is >= (char)0x7F and <= (char)0x9F
        || c is '<' or '>';

    /// Espaços e proibidos viram um espaço só; nada de espaço nas pontas.
    internal static string Clean(string? v)
    {
        if (string.IsNullOrEmpty(v)) return "";
        var sb = new System.Text.StringBuilder(v.Length);
        var pending = false;
        foreach (var c in v)
            if (IsJsSpace(c) || IsForbidden(c)) pending = true;
            else
            {
                // Runs become a single space, and leading runs are dropped because nothing is
                // written yet; trailing runs never reach the output.
                if (pending && sb.Length > 0) sb.Append(' ');
                pending = false;
                sb.Append(c);
            }
        return sb.ToString();
    }

    /// O rótulo do cadastro: null quando traz caractere proibido, fica vazio ou
    /// excede o limite; trim nas pontas; runs de espaço viram um.
    public static string? Label(string? v)
    {
        if (v is null) return null;
        var sb = new System.Text.StringBuilder(v.Length);
        var pending = false;
        foreach (var c in v)
            if (IsJsSpace(c)) pending = true;
            else if (IsForbidden(c)) return null;
            else
            {
                if (pending && sb.Length > 0) sb.Append(' ');
                pending = false;
                sb.Append(c);
            }
        // The limit applies after collapsing, so a long run of spaces does not count against it.
        return sb.Length is > 0 and <= LabelMax ? sb.ToString() : null;
    }

    /// Combina as escolhas do catálogo com o digitado: as escolhas entram na
    /// ordem de escolha enquanto couberem no teto; o digitado é opcional e
    /// preenche o que sobrar. O que não couber é corte silencioso.
    public static string? Note(IEnumerable<string> labels, string? typed = null)
    {
        ArgumentNullException.ThrowIfNull(labels);
        var result = "";
        foreach (var label in labels)
        {
            var clean = Clean(label);
            if (clean.Length == 0) continue;
            // A label that does not fit stops the loop, so later, shorter labels are not tried
            // either.
            var candidate = result.Length > 0 ? result + Separator + clean : clean;
            if (candidate.Length > NoteMax) break;
            result = candidate;
        }
        var typedClean = Clean(typed);
        if (typedClean.Length > 0)
        {
            // Room is counted after the separator; a negative room is clamped to zero, so the
            // typed text is dropped.
            var room = NoteMax - (result.Length > 0 ? result.Length + Separator.Length : 0);
            // Trim after the cut drops a space left at the cut point.
            var piece = typedClean[..Math.Clamp(room, 0, typedClean.Length)].Trim();
            if (piece.Length > 0) result = result.Length > 0 ? result + Separator + piece : piece;
        }
        return result.Length > 0 ? result : null;
    }

    /// As opções da categoria; se ela não tiver nenhuma, as da categoria pai.
    public static IReadOnlyList<ObservationOptionRef>? OptionsFor(
        ObservationCatalog? catalog, string? categoryId,
        Func<string, string?> parentOf)
    {
        ArgumentNullException.ThrowIfNull(parentOf);
        if (catalog is null || string.IsNullOrEmpty(categoryId)) return null;
        IReadOnlyList<ObservationOptionRef>? Opções(string id)
            => catalog.Categories.FirstOrDefault(category => category.CategoryId == id
                && category.Options.Count > 0)?.Options;
        // Only one level up: the parent's parent is never consulted. An empty parent id counts as
        // none.
        return Opções(categoryId) ?? (parentOf(categoryId) is { Length: > 0 } parent ? Opções(parent) : null);
    }
}
