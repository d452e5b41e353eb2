/*
 * Holds one immutable value per composed sales line, carrying its Portuguese wording, noun gender,
 * the request paths and codes derived from its key, and its pair of size-heading and description
 * builders. OfKind, OfLine and MarkedOf turn sale kinds or line names into one of the four static
 * instances. Each size-heading builder first trims the configured size name. It then removes a
 * leading vessel word where the line has one and prefixes the line's noun unless the name already
 * starts with it. Finally it collapses whitespace runs to single spaces and trims again.
 */
namespace Belbeza.Core.Sales;
using System.Text.RegularExpressions;

/// The behavioural description of one composed line (pizzaria/açaí/sorveteria/hamburgueria),
/// in the same sense as Product: a value that states what a line IS, so callers keep no
/// parallel switch. Pizza is the default line.
public sealed class ComposedLine
{
    /// <summary>
    /// The whitespace set that BurgerStem, JsSpaces and JsEnds also spell out inline; the cup and
    /// word patterns concatenate it, so a change here must be repeated in those three.
    /// </summary>
    private const string Ws = "[\\t\\n\\v\\f\\r \u00A0\u1680\u2000-\u200A\u2028\u2029\u202F\u205F\u3000\uFEFF]";

    /// <summary>
    /// Private, so the four static instances below are the only values of this type.
    /// </summary>
    private ComposedLine(string key)
    {
        Key = key;
    }

    /// "pizza" | "acai" | "sorvete" | "burger"
    public string Key { get; }

    public bool IsAcai => Key == "acai";
    public bool IsSorvete => Key == "sorvete";
    public bool IsBurger => Key == "burger";

    /// Every line other than pizza.
    public bool IsMarked => Key != "pizza";

    /// <summary>
    /// Private init means these texts are set only in the static initializers; any text left unset
    /// reads as an empty string.
    /// </summary>
    public string Module { get; private init; } = "";
    public string Title { get; private init; } = "";
    public string Item { get; private init; } = "";
    public string Items { get; private init; } = "";
    public string ItemTitle { get; private init; } = "";
    public string TheItem { get; private init; } = "";
    public string OneItem { get; private init; } = "";
    public string SomeItem { get; private init; } = "";
    public string TheItems { get; private init; } = "";
    public string MenuName { get; private init; } = "";
    public string Crust { get; private init; } = "";
    public string Dough { get; private init; } = "";
    public string Savory { get; private init; } = "";
    public string Sweet { get; private init; } = "";

    /// Builds the item description from a size name and its flavours.
    public Func<string, IReadOnlyList<string>, string> Describe { get; private init; } = PizzaPricing.Description;

    /// Builds the heading for a size name.
    public Func<string, string> Head { get; private init; } = PizzaPricing.SizeTitle;

    /// Gates agreement with the noun ("que a pizza selecionada" / "que o açaí selecionado").
    public bool Masculine { get; private init; }
    /// <summary>
    /// Gender picks the wording: Acai gives "Copo inteiro" and "neste copo", while Pizza gives
    /// "Pizza inteira" and "nesta pizza".
    /// </summary>
    public string Whole => Masculine ? "inteiro" : "inteira";
    public string WholeItem => $"{ItemTitle} {Whole}";
    public string InThis => Masculine ? $"neste {Item}" : $"nesta {Item}";

    /// The request path, e.g. Api("sales") -> "/pizza/sales".
    public string Api(string path) => $"/{Key}/{path}";

    /// <summary>
    /// Every code is the key plus a fixed suffix. For acai these are "acaiCombo", "acai_invalid",
    /// "acai_combo_invalid", "acai_price_changed", "acai-combo:" and "acai_catalog". ComboKind
    /// yields exactly the combo strings that OfKind accepts.
    /// </summary>
    public string SaleKind => Key;
    public string ComboKind => Key + "Combo";
    public string InvalidCode => Key + "_invalid";
    public string ComboInvalidCode => Key + "_combo_invalid";
    public string PriceChangedCode => Key + "_price_changed";
    /// <summary>
    /// Matches only this line's own three codes, so "pizza_invalid" is not a menu error for Acai.
    /// </summary>
    public bool IsMenuError(string code) =>
        code == PriceChangedCode || code == InvalidCode || code == ComboInvalidCode;
    public string ComboProductPrefix => Key + "-combo:";
    public string CatalogTable => Key + "_catalog";

    /// The exhaustive selector over the composed lines. A sibling line MUST be added
    /// here or to the marked router below.
    public static ComposedLine OfKind(string kind) => kind switch
    {
        "pizza" or "pizzaCombo" => Pizza,
        "acai" or "acaiCombo" => Acai,
        "sorvete" or "sorveteCombo" => Sorvete,
        "burger" or "burgerCombo" => Burger,
        _ => null!
    };

    /// A marked line's key selects that line; any other line — and an absent one —
    /// composes as pizza.
    public static ComposedLine OfLine(string line) => MarkedOf(line) ?? Pizza;

    /// <summary>
    /// Returns null for "pizza" and for any unknown line; OfLine turns that null into Pizza.
    /// </summary>
    public static ComposedLine? MarkedOf(string line) => line switch
    {
        "acai" => Acai,
        "sorvete" => Sorvete,
        "burger" => Burger,
        _ => null
    };

    public override string ToString() => Key;

    /// Burgers have no cup word: a size that already names the burger (or starts
    /// with "X-") is kept as it is.
    private static readonly Regex BurgerStem = new(
        @"^(?:[Hh][Aa][Mm][Bb][UuÚú][Rr][Gg][Uu]?[Ee][Rr]|[Bb][UuÚú][Rr][Gg][Uu]?[Ee][Rr])"
            + @"(?=[\t\n\v\f\r \u00A0\u1680\u2000-\u200A\u2028\u2029\u202F\u205F\u3000\uFEFF]|$)"
            + @"|^[Xx]-");
    /// <summary>
    /// JsSpaces matches whole runs so they can be replaced by one space, and JsEnds matches only
    /// leading and trailing runs, which JsTrim deletes.
    /// </summary>
    private static readonly Regex JsSpaces = new("[\\t\\n\\v\\f\\r \\u00A0\\u1680\\u2000-\\u200A\\u2028\\u2029\\u202F\\u205F\\u3000\\uFEFF]+");
    private static readonly Regex JsEnds = new("^[\\t\\n\\v\\f\\r \\u00A0\\u1680\\u2000-\\u200A\\u2028\\u2029\\u202F\\u205F\\u3000\\uFEFF]+|[\\t\\n\\v\\f\\r \\u00A0\\u1680\\u2000-\\u200A\\u2028\\u2029\\u202F\\u205F\\u3000\\uFEFF]+$");
    private static string JsTrim(string s) => JsEnds.Replace(s, "");

    /// Shared layout of the cup lines: the config may already name its vessel
    /// (copo/tigela/pote/barca); the card never says twice.
    private static readonly Regex CupWord = new(
        "^(?:copo|tigela|pote|barca)" + Ws + "+",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    /// <summary>
    /// Accepts any letter case and "Açaí" with or without its accents, but only as a whole first
    /// word: "Acai 300" matches, "Açaíbowl" does not.
    /// </summary>
    private static readonly Regex AcaiWord = new(
        "^[Aa][ÇçCc][Aa][ÍíIi](?:" + Ws + "|$)",
        RegexOptions.CultureInvariant);
    /// <summary>
    /// Written letter by letter rather than with IgnoreCase; "Taça" may also be spelled "Taca", and
    /// the vessel word must be followed by whitespace.
    /// </summary>
    private static readonly Regex SorveteCupWord = new(
        "^(?:[Cc][Oo][Pp][Oo]|[Pp][Oo][Tt][Ee]|[Tt][Aa][çÇCc][Aa]|[Cc][Aa][Ss][Qq][Uu][Ii][Nn][Hh][Aa])" +
        Ws + "+",
        RegexOptions.CultureInvariant);
    /// <summary>
    /// The lookahead keeps the following space in the string, so the later collapse and trim still
    /// tidy it.
    /// </summary>
    private static readonly Regex SorveteWord = new(
        @"^[Ss][Oo][Rr][Vv][Ee][Tt][Ee](?=[\t\n\v\f\r \u00A0\u1680\u2000-\u200A\u2028\u2029\u202F\u205F\u3000\uFEFF]|$)");

    /// <summary>
    /// Uses the PizzaPricing builders directly, as the property defaults also do.
    /// </summary>
    public static ComposedLine Pizza { get; } = new("pizza")
    {
        Module = "pizzeria", Title = "Pizzaria", Item = "pizza", Items = "pizzas",
        ItemTitle = "Pizza", TheItem = "a pizza", OneItem = "uma pizza",
        SomeItem = "alguma pizza", TheItems = "as pizzas", MenuName = "cardápio da pizzaria",
        Masculine = false, Crust = "Borda", Dough = "Massa",
        Savory = "Salgada", Sweet = "Doce",
        Describe = PizzaPricing.Description, Head = PizzaPricing.SizeTitle,
    };

    /// <summary>
    /// The product noun is "copo", not "açaí", so item texts speak of cups while Title and MenuName
    /// name the line.
    /// </summary>
    public static ComposedLine Acai { get; } = new("acai")
    {
        Module = "acai", Title = "Açaí", Item = "copo", Items = "copos",
        ItemTitle = "Copo", TheItem = "o copo", OneItem = "um copo",
        SomeItem = "algum copo", TheItems = "os copos", MenuName = "cardápio do açaí",
        Masculine = true, Crust = "Calda", Dough = "Base", Savory = "Açaí", Sweet = "Cremes",
        Describe = AcaiDescription, Head = AcaiSizeHead,
    };

    public static ComposedLine Sorvete { get; } = new("sorvete")
    {
        Module = "sorveteria", Title = "Sorveteria", Item = "sorvete", Items = "sorvetes",
        ItemTitle = "Sorvete", TheItem = "o sorvete", OneItem = "um sorvete",
        SomeItem = "algum sorvete", TheItems = "os sorvetes",
        MenuName = "cardápio da sorveteria", Masculine = true,
        Crust = "Calda", Dough = "Recipiente", Savory = "Tradicionais", Sweet = "Especiais",
        Describe = SorveteDescription, Head = SorveteSizeHead,
    };

    public static ComposedLine Burger { get; } = new("burger")
    {
        Module = "hamburgueria", Title = "Hamburgueria", Item = "hambúrguer", Items = "hambúrgueres",
        ItemTitle = "Hambúrguer", TheItem = "o hambúrguer", OneItem = "um hambúrguer",
        SomeItem = "algum hambúrguer", TheItems = "os hambúrgueres",
        MenuName = "cardápio da hamburgueria", Masculine = true,
        Crust = "Molho", Dough = "Pão", Savory = "Tradicionais", Sweet = "Especiais",
        Describe = BurgerDescription, Head = BurgerSizeHead,
    };

    public static IReadOnlyList<ComposedLine> All { get; } = [Pizza, Acai, Sorvete, Burger];

    /// <summary>
    /// Throws on null. "  Duplo  bacon " trims to "Duplo  bacon", gets the prefix because it has no
    /// stem, and collapses to "Hambúrguer Duplo bacon". "X-Salada" and "Burger duplo" are kept as
    /// written.
    /// </summary>
    public static string BurgerSizeHead(string sizeName)
    {
        ArgumentNullException.ThrowIfNull(sizeName);
        var head = JsTrim(sizeName);
        if (!BurgerStem.IsMatch(head)) head = "Hambúrguer " + head;
        return JsTrim(JsSpaces.Replace(head, " "));
    }

    /// <summary>
    /// The heading is normalized first; joining it with the flavours is left to
    /// PizzaPricing.Compose.
    /// </summary>
    public static string BurgerDescription(string sizeName, IReadOnlyList<string> flavors) =>
        PizzaPricing.Compose(BurgerSizeHead(sizeName), flavors);

    /// <summary>
    /// Throws on null. "Copo 300ml" loses its vessel word and becomes "Sorvete 300ml". The leading
    /// anchor and count of 1 mean only the first word can be removed. An input of just "Copo "
    /// leaves an empty head, which becomes "Sorvete".
    /// </summary>
    public static string SorveteSizeHead(string sizeName)
    {
        ArgumentNullException.ThrowIfNull(sizeName);
        var head = SorveteCupWord.Replace(JsTrim(sizeName), "", 1);
        if (!SorveteWord.IsMatch(head)) head = "Sorvete " + head;
        return JsTrim(JsSpaces.Replace(head, " "));
    }

    /// <summary>
    /// Same composition as BurgerDescription, using the sorvete heading.
    /// </summary>
    public static string SorveteDescription(string sizeName, IReadOnlyList<string> flavors) =>
        PizzaPricing.Compose(SorveteSizeHead(sizeName), flavors);

    /// <summary>
    /// Throws on null. "Tigela 500ml" becomes "Açaí 500ml", while "copo açaí 300" only loses its
    /// vessel word, giving "açaí 300". CupWord ignores case but, unlike AcaiWord, has no accent
    /// variants.
    /// </summary>
    public static string AcaiSizeHead(string sizeName)
    {
        ArgumentNullException.ThrowIfNull(sizeName);
        var head = CupWord.Replace(JsTrim(sizeName), "", 1);
        if (!AcaiWord.IsMatch(head)) head = "Açaí " + head;
        return JsTrim(JsSpaces.Replace(head, " "));
    }

    /// <summary>
    /// Same composition as the other lines, using the açaí heading.
    /// </summary>
    public static string AcaiDescription(string sizeName, IReadOnlyList<string> flavors) =>
        PizzaPricing.Compose(AcaiSizeHead(sizeName), flavors);
}
