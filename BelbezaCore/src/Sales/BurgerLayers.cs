using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Belbeza.Core.Sales;

/// <summary>
///Pure rules for burgers sold as one product in two portions.
///
///A burger's portions share bread, tax and stock, so two SKUs for what is one item invent a
///distinction the cashier then has to learn — and get wrong, which is how a double was rung at
///single and overcharged for the wrong reason. Carrying its substance as data on the line it belongs
///to has the same effect on the screen while being one product everywhere else: on the printed
///ticket, in the report and on the menu.
///</summary>
public static partial class BurgerLayers
{
    public const int MinPatties = 1, MaxPatties = 3, DefaultPatties = 1;

    // One, two and three patties draw at 82%, 92% and 100%.
    private static readonly double[] ByPatties = [0.82, 0.92, 1.00];

    /// <summary>
    /// Same 82%-100% span as ByPatties, so a nameless ladder matches the named sizes at its ends.
    /// </summary>
    private const double OrderFrom = 0.82, OrderTo = 1.00;

    public const double MinScale = 0.60, MaxScale = 1.00, DefaultScale = 1.00;

    public const string DefaultBread = "brioche";

    private static readonly Dictionary<string, int> Named = new(StringComparer.Ordinal)
    {
        ["simples"] = 1, ["duplo"] = 2, ["dupla"] = 2, ["triplo"] = 3, ["tripla"] = 3,
    };

    private static readonly Dictionary<string, int> Words = new(StringComparer.Ordinal)
    {
        ["um"] = 1, ["uma"] = 1, ["dois"] = 2, ["duas"] = 2, ["tres"] = 3, ["quatro"] = 4,
    };

    // A word, not a substring: "SIMPLESMENTE" must not read as a single. A name may also spell
    // the count in digits or words ("CDB 2 CARNES" beside "CDB SIMPLES"). A count is read only
    // when the noun follows it, so "BURGUER COM 2 TOMATES" names two tomatoes, not two burgers.
    [GeneratedRegex(@"(?<![A-Za-z0-9_])(simples|duplo|dupla|triplo|tripla)(?![A-Za-z0-9_])", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex NamedPattern();

    [GeneratedRegex(@"([0-9]+|um|uma|dois|duas|tr[eê]s|quatro)\s*(carnes?|hamb[uú]rguer(?:es|s)?|blends?)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex CountPattern();

    private static int Clamp(int n) => Math.Clamp(n, MinPatties, MaxPatties);

    /// <summary>How many patties a name declares, or null when it names no count.</summary>
    public static int? PattiesByName(string? sizeName)
    {
        // NFC first, so a decomposed accent reads the same as a precomposed one.
        var n = (sizeName ?? "").Normalize(NormalizationForm.FormC);
        if (n.Length == 0)
        {
            return null;
        }
        var m = NamedPattern().Match(n);
        // A named size beats a count, so "DUPLO 3 CARNES" reads as two.
        if (m.Success && Named.TryGetValue(m.Groups[1].Value.ToLowerInvariant(), out var named))
        {
            return Clamp(named);
        }
        m = CountPattern().Match(n);
        if (m.Success)
        {
            // Accents stripped so "três" finds the "tres" key in Words.
            var count = Plain(m.Groups[1].Value.ToLowerInvariant());
            // Digit counts of zero or too large for int yield no count rather than an error; "5
            // carnes" clamps to 3, "quatro carnes" too.
            var k = count.All(char.IsAsciiDigit)
                ? int.TryParse(count, NumberStyles.None, CultureInfo.InvariantCulture, out var d) && d > 0 ? d : (int?)null
                : Words.TryGetValue(count, out var w) ? w : null;
            if (k is { } patties)
            {
                return Clamp(patties);
            }
        }
        return null;
    }

    /// <summary>
    ///How many patties a line carries. A slice count above one recorded on the line wins and is
    ///clamped to the portions the catalog actually has; otherwise the count is read from the
    ///variant name, and a line with neither carries a single.
    ///</summary>
    public static int Patties(string? sizeName, int? slices = null) =>
        slices is > 1 ? Clamp(slices.Value) : PattiesByName(sizeName) ?? Clamp(1);

    /// <summary>
    ///How large a burger is drawn, between <see cref="MinScale"/> and <see cref="MaxScale"/>.
    ///
    ///Named burgers decide by their layers — DUPLO/TRIPLO — never by which SKU carried them. The
    ///SKU for "one burger" changed once and turned a double ordered for two people into one; a
    ///size is a statement about the burger, so the burger is the one that decides it.
    ///
    ///The positional ladder is only for burgers with no size name and no slice count: several
    ///burgers in a cart must not draw the same size twice. <paramref name="slices"/> counts too,
    ///so a line that carries its substance decides the scale as well.
    ///</summary>
    public static double Scale(string? sizeName, int index = -1, int count = 0, int? slices = null)
    {
        // Any name, even one naming no count, leaves the ladder and draws as a single unless a
        // count is read; a nameless line with one slice also lands here.
        if (!string.IsNullOrEmpty(sizeName) || slices is > 0)
        {
            // Clamped on the way out as well as through BurgerLayers.Patties above — the scale is the
            // one box that is still a float, and the invariant this class keeps is integral: 1, 2
            // or 3 patties only, always. No present caller can pass a count outside that (the
            // clamp above holds), so this is defensive depth rather than a repaired failure.
            return Math.Clamp(ByPatties[Patties(sizeName, slices) - 1], MinScale, MaxScale);
        }
        return index >= 0 && count > 1
            ? Math.Clamp(OrderFrom + (OrderTo - OrderFrom) * index / (count - 1), MinScale, MaxScale)
            : Math.Clamp(DefaultScale, MinScale, MaxScale);
    }

    /// <summary>
    ///Which sectors each burger draws.
    ///
    ///Every sector takes wedges in proportion to its twelfths, reduced by their common divisor,
    ///at least one each and no more than 12 in all. When there are no more wedges than burgers,
    ///each burger draws a single wedge in turn; otherwise every burger draws all of them.
    ///
    ///Pure, because the board is drawn twice — once at paint time and once when printed — and it
    ///has to come out identical both times.
    /// </summary>
    public static IReadOnlyList<IReadOnlyList<T>> SlotLooks<T>(IReadOnlyList<T> sectors, Func<T, int> twelfths, int patties)
    {
        ArgumentNullException.ThrowIfNull(sectors);
        ArgumentNullException.ThrowIfNull(twelfths);
        var unit = 0;
        foreach (var s in sectors)
        {
            // Zero or negative twelfths count as one, so a sector can never vanish from the
            // divisor or the wedges.
            unit = Gcd(unit, Math.Max(1, twelfths(s)));
        }
        // Only reached when sectors is empty.
        if (unit == 0)
        {
            unit = 1;
        }
        // Twelfths 6, 3, 3 reduce by 3 to 2, 1, 1 wedges; the list is cut at 12 in sector order,
        // so late sectors can be dropped.
        var wedges = (from s in sectors
                      from i in Enumerable.Range(0, Math.Max(1, (int)Math.Round((double)twelfths(s) / unit, MidpointRounding.AwayFromZero)))
                      select s).Take(12).ToList();
        var quota = wedges.Count;
        // With 4 wedges and 2 patties each burger gets all 4; with 2 wedges and 3 patties they get
        // wedge 0, 1, 0. Every slot shares the one wedges list.
        return [.. Enumerable.Range(0, patties).Select(slot => (IReadOnlyList<T>)
          (quota == 0 ? [] : quota <= patties ? new List<T> { wedges[slot % quota] } : wedges))];
    }

    private static int Gcd(int a, int b) => b == 0 ? a : Gcd(b, a % b);

    /// <summary>
    ///The art a name is drawn with, checked through <paramref name="has"/>.
    ///
    ///Tried in turn: the whole slug, the slug without its linking words ("de", "da", "do", "das",
    ///"dos", "com", "e"), and either of those with a leading "molho" or "pao" dropped, once also
    ///with the article after it — "MOLHO DE XIS" wants XIS, "PÃO DE ALHO" wants ALHO. Failing
    ///all of them, the first word longer than two letters that has art. Null for a blank name.
    ///</summary>
    public static string? ArtSlug(string name, Func<string, bool> has)
    {
        ArgumentNullException.ThrowIfNull(has);
        if (string.IsNullOrWhiteSpace(name))
        {
            return null;
        }
        var full = Slug(name);
        var words = string.Join('-', full.Split('-')
            .Where(w => w is not ("de" or "da" or "do" or "das" or "dos" or "com" or "e") && w.Length > 0));
        static string Drop(string x, bool article)
        {
            foreach (var pfx in new[] { "molho-", "pao-" })
            {
                if (x.StartsWith(pfx, StringComparison.Ordinal))
                {
                    var r = x[pfx.Length..];
                    if (article)
                    {
                        foreach (var art in new[] { "de-", "da-", "do-" })
                        {
                            if (r.StartsWith(art, StringComparison.Ordinal))
                            {
                                return r[art.Length..];
                            }
                        }
                    }
                    return r;
                }
            }
            return x;
        }
        // Order matters: the fuller slug wins over a shorter one when both have art. Drop(words,
        // true) is not tried, since linking words are already gone.
        foreach (var k in new[] { full, words, Drop(full, false), Drop(full, true), Drop(words, false) })
        {
            if (k.Length > 0 && has(k))
            {
                return k;
            }
        }
        // Words of two letters or less are skipped so articles never pick art.
        return full.Split('-').FirstOrDefault(w => w.Length > 2 && has(w));
    }

    /// <summary>
    ///Whether the garnish stays on, judged once for the order rather than per burger: only
    ///removals that take out both lettuce and tomato leave it off.
    ///</summary>
    public static bool HasGarnish(IEnumerable<string> removedNames)
    {
        ArgumentNullException.ThrowIfNull(removedNames);
        var w = removedNames.SelectMany(n => Slug(n).Split('-')).ToHashSet(StringComparer.Ordinal);
        // Removing only one of lettuce or tomato keeps the garnish; the words may come from
        // different removed names.
        return !w.Contains("alface") || !w.Contains("tomate");
    }

    /// <summary>Lowercase ascii words joined by hyphens, the same reading a label file name uses.</summary>
    public static string Slug(string text)
    {
        var sb = new StringBuilder();
        foreach (var c in Plain((text ?? "").ToLowerInvariant()))
        {
            sb.Append(char.IsAsciiLetterOrDigit(c) ? c : '-');
        }
        // Runs of non-letters collapse to one hyphen and edges are trimmed: "Pão  de Alho!" gives
        // "pao-de-alho".
        return string.Join('-', sb.ToString().Split('-', StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>Strips accents: "PÃO" reads as "PAO".</summary>
    private static string Plain(string w)
    {
        var sb = new StringBuilder();
        // FormD splits "ã" into "a" plus a mark, which is then dropped; letters with no
        // decomposition, like "ø", stay as they are.
        foreach (var c in w.Normalize(NormalizationForm.FormD))
        {
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }
}
