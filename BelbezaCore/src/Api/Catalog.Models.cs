namespace Belbeza.Core.Api;

/// <summary>The complete, ordered catalog snapshot published to devices.</summary>
/// <param name="Version">Opaque, cache-busting version token.</param>
/// <param name="PriceRule"><c>highest</c> (maior sabor do combo cobra) or
/// <c>average</c> (composed half-off for graded halves, pricier flavor for flat).</param>
/// <param name="Seeded">True until an admin edits the catalog; devices keep their
/// built-in sample catalog while this is true.</param>
public sealed record PizzaCatalog(string               Version,
                                  string               PriceRule,
                                  bool                 Seeded,
                                  IReadOnlyList<PizzaSize>       Sizes,
                                  IReadOnlyList<PizzaFlavor>     Flavors,
                                  IReadOnlyList<PizzaIngredient> Ingredients,
                                  IReadOnlyList<PizzaOption>     Crusts,
                                  IReadOnlyList<PizzaOption>     Doughs,
                                  IReadOnlyList<PizzaCombo>      Combos)
{
    /// <summary>Composition rules understood by devices.</summary>
    public const string RuleAverage = "average";
    /// <summary>
    /// Devices compare PriceRule against these literals, so renaming either value changes the wire
    /// format already stored and sent to devices.
    /// </summary>
    public const string RuleHighest = "highest";
}

/// <summary>Hard cap on how many flavors a pizza of this size may combine (inteira = 1,
/// três partes = 3); with half-off composition the rule splits across them.</summary>
public sealed record PizzaSize(string  Id,
                               string  Name,
                               int     Slices,     // 4 / 6 / 8 — visual division only
                               int     MaxFlavors, // 1..3
                               int     Position,
                               bool    Active,

                               /// <summary>Sistema de cadastro do outro PDV
                               /// (managementConfig.os.pizza.size): produto catalogado de
                               /// onde este tamanho vem — bordas/recheios do cardápio são
                               /// deste produto, e os sabores serão dos grupos dele.</summary>
                               string? ProductId,
                               string? ProductDescription);

/// <summary>One ingredient line of a flavor's recipe.</summary>
public sealed record PizzaRecipeItem(string  IngredientId,
                                     bool    Removable);

/// <summary>
/// Prices are keyed by size Id in cents; a size missing from the dictionary has no price for this
/// flavor, so lookups must handle absent keys rather than assume every size is listed.
/// </summary>
public sealed record PizzaFlavor(string                     Id,
                                 string                     Name,
                                 string                     Kind,       // savory | sweet
                                 string                     Description,
                                 string                     ImageKey,
                                 string?                    ImageUrl,
                                 int                        Position,
                                 bool                       Active,
                                 IReadOnlyDictionary<string, long> Prices,   // sizeId -> cents
                                 IReadOnlyList<PizzaRecipeItem>     Ingredients)
{
    /// <summary>
    /// Kind is a plain string on the record; these constants are the only values the shown code
    /// recognizes, and nothing here rejects other values.
    /// </summary>
    public const string Savory = "savory";
    public const string Sweet  = "sweet";

    /// <summary>
    /// Exact, case-sensitive match: only the literal "sweet" counts as sweet, so any other Kind
    /// value, including "Sweet" or an unknown kind, reads as not sweet.
    /// </summary>
    public bool IsSweet => Kind == Sweet;
}
