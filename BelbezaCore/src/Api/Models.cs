using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// One priced line of a pizza-combo quote — a pizza at its line price, or a product at its fixed price.
/// </summary>
/// <param name="Slot">The 1-based slot position (<c>1..items_count</c>).</param>
/// <param name="Kind"><c>pizza</c> or <c>product</c>.</param>
/// <param name="Pizza">The priced pizza; present for the <c>pizza</c> kind only.</param>
/// <param name="ListPriceCents">The combo's reference (undiscounted) line value in cents; pizza lines only.</param>
/// <param name="UnitPriceCents">The line's fixed price in cents — for a product line, the very price the chosen product sells at.</param>
/// <param name="ProductId">The chosen id; present for <c>product</c> lines.</param>
/// <param name="Description">The display description; present for <c>product</c> lines.</param>
/// <param name="Quantity">The quantity for a <c>product</c> line.</param>
public sealed record PizzaComboQuoteLine(
    int Slot,
    string Kind,
    long UnitPriceCents,
    PizzaQuote? Pizza = null,
    long? ListPriceCents = null,
    string? ProductId = null,
    string? Description = null,
    int? Quantity = null)
{
    /// <summary>Whether this line is a pizza (its full breakdown rides in <see cref="Pizza"/>); otherwise a product.</summary>
    public bool IsPizza => Kind == "pizza";
}

/// <summary>
/// The server-authoritative quote of one pizza-combo instance's currently picked lines (mirrors <c>PizzaComboQuote</c>).
/// <para>
/// Totals are integer cents for exact money accounting. Every component is still an <b>estimate</b>:
/// the totem's assisted flow shows it beside each line and in the review, and the sale posted to ERP
/// settles against the <i>resolved</i> prices. A line serves if it is <see cref="Lines"/>&#160;<c>[i].Pizza.Priceable</c>
/// (pizzas) or a product line is non-null (products).
/// </para>
/// </summary>
/// <param name="ComboId">The combo this quote prices.</param>
/// <param name="Name">The display name.</param>
/// <param name="PriceCents">The combo's fixed package price — the total the customer pays for the combo.</param>
/// <param name="AddonsCents">Sum of the pizza lines' priced extras and their surcharged removals.</param>
/// <param name="ListCents">Sum of the pizza lines' own reference (undiscounted) values.</param>
/// <param name="ProductsCents">Sum of the product lines' fixed prices.</param>
/// <param name="TotalCents">
/// <c>PriceCents + AddonsCents + ProductsCents</c> — the exact accounting figure the sale is posted with.
/// </param>
/// <param name="SavingsCents">How much the combo saves against its reference value of non-blocked lines.</param>
/// <param name="Lines">One priced line breakdown per position, in slot order.</param>
public sealed record PizzaComboQuote(
    string ComboId,
    string Name,
    long PriceCents,
    long AddonsCents,
    long ListCents,
    long ProductsCents,
    long TotalCents,
    long SavingsCents,
    IReadOnlyList<PizzaComboQuoteLine> Lines);

/// <summary>
/// One fully configured pizza line for sale-level validation and pricing (mirrors <c>SalePizza</c>).
/// <para>
/// This is everything the totem's pizza builder collects — the chosen pizza type (or half-and-half),
/// its size, crust and dough, any buffet extras, and any ingredient-removal surcharges — resolved as far
/// as possible against the catalogue the way downstream ERP models price (<c>PIZZA_UTILS</c>). Line
/// <i>resolution</i> (a remove-able ingredient belonging to no flavour) and the <i>pizza itself</i>
/// (size combination, kind vs price rule) are validated <b>together</b> by one authority on the server:
/// whatever does not fit the catalogue — pastry asked of a burger size, a half-and-half once
/// <c>PRATICA_MEIOAMEIO = 'N'</c> — is a violation, never a silent fallback.
/// </para>
/// <para>
/// A line is either a regular pizza (<see cref="Kind"/> is a concrete <c>T</c>/<c>B</c>/<c>P</c>;
/// the server pins <c>T</c> to the pizza size rule, <c>B</c> to the burger size rule and priced
/// <c>PRATICA_TP_PROD_TIPO</c> sizes per <see cref="PriceRule"/>, and <c>P</c> to the pastry size rule
/// and priced <c>PRATICA_TP_PRECO</c> sizes), a meio a meio (half-and-half) line (<see cref="Kind"/> =
/// <c>M</c>, exactly two <see cref="Flavors"/>), or an açaí drink line (<see cref="Kind"/> = <c>A</c>,
/// priced from <c>PRODUTO.PRECO_VENDA</c> rather than the size matrix). The açaí line is a drink (not a
/// pie), so it carries no flavours, crust or dough — only the chosen container size
/// (<c>PRATICA_PRODINTER_ACAI_SIZES</c>) and the buffet toppings (<see cref="Extras"/>, the
/// <c>TipoExtra = 'A'</c> catalogue reused as açaí toppings).
/// </para>
/// </summary>
/// <param name="Kind"><c>T</c>/<c>B</c>/<c>P</c>/<c>A</c> (açaí) or <c>M</c> (half-and-half).</param>
/// <param name="SizeId">The chosen <c>TipoProd</c> size id.</param>
/// <param name="SizeName">The size's display name. An echo only — never read for pricing or validation, which use <see cref="SizeId"/> alone.</param>
/// <param name="Flavors">
/// The flavours on the pie, one <c>(Id, Lemon)</c> pair per quarter: a whole-pie line is one (or, for
/// <c>M</c>, exactly two), a quartered pie is four. Pizza lines only.
/// </param>
/// <param name="Crust">
/// The entire crust, in effect for the whole pie — pizza lines only, and never <c>null</c> there: the server
/// resolves an unchosen crust to the kind's DEFAULT (<c>DEFAULT = 'U'</c> in <c>PRATICA_PRODINTER_CROSTA</c>),
/// so a <c>null</c> leaves a pizza line unpriceable.
/// </param>
/// <param name="Dough">The entire dough, one per line. Pizza lines only. Never <c>null</c> on a pizza line (resolved to the kind's DEFAULT).</param>
/// <param name="Extras">Extra topping ids. Pizza lines price them from <c>PRATICA_TP_EXTRAS</c>; açaí lines price the ids picked in <see cref="PizzaQuote.AcaiExtras"/> from <c>PRODUTO.PRECO_VENDA</c>.</param>
/// <param name="Removals">
/// Ingredient ids removed, mirroring the app's flat ingredient list. Ids on a flavour/crust/dough are
/// resolved to that flavour (shared ingredients arrive repeated); ids belonging to none are <i>extra
/// rows</i> in the Nth flavour's resolution order — the physical pie's sectors (quarters, else
/// halves). A fully removed flavour arrives as a placeholder row. Resolution leftovers are
/// violations; a row that does not fit its flavour (too many for one flavour, not enough) is a
/// pizza-shape violation. Pizza lines only.
/// </param>
/// <param name="PriceRule">
/// A pizza line only — optional, auto-resolved when absent; <c>null</c> on acai, sorvete, burger and combo
/// lines: <c>KIND</c> or <c>FLAVOR</c> forces one of the app's two cells for that size. The server validates
/// kinds against the sale's <c>PRATICA_MEIOAMEIO</c> (and, sale-wide, the kind's auto-pick when <c>null</c>).
/// </param>
/// <param name="ListPriceCents">
/// A combo's <b>reference</b> (undiscounted) line value in cents — the <c>PROMO_COMB_PRECOUNI</c> basis a
/// combo's server-side <c>LIST</c> rule applies its signed discount percent over (see <c>PromoRuleBasis.List</c>);
/// <c>null</c> = unknown (→ no reference value). Pizza lines only — the server rejects it on any other line
/// kind — and the totem echoes the line's own displayed price here, exactly like <see cref="PriceRule"/>.
/// </param>
/// <param name="ComboId">
/// The combo this line belongs to, and the per-pizza-line mark of a combo's slot (the <c>PRBH</c>+<c>PRBI</c>
/// fields ERP stamps on every pizza of a combo sale). All three combo fields are given together or all
/// omitted; they are validated against a configuration the totem fetched from the server
/// (<c>PizzaComboDefinition</c>), never trusted from the client.
/// </param>
/// <param name="ComboName">The fetched combo's display name — an echo, never read by validation.</param>
/// <param name="ComboGroup">
/// The fetched combo's catalogue group, carried at line parity (a combo's <c>PRBH</c> is an ERP
/// rotation-batch sequence, not the catalogue <c>PROMO_COMBO.GRUPO</c>); metadata — never read by validation.
/// </param>
/// <param name="ComboSlot">The 1-based slot position (<c>PizzaComboItem.Sequence</c>), the <c>PRBI</c> runtime ordinal.</param>
public sealed record SalePizza(
    string Kind,
    string SizeId,
    string SizeName,
    IReadOnlyList<PizzaQuoteFlavor> Flavors,
    PizzaQuoteOption? Crust,
    PizzaQuoteOption? Dough,
    IReadOnlyList<PizzaQuoteExtra> Extras,
    IReadOnlyList<PizzaQuoteIngredient> Removals,
    string? PriceRule = null,
    long? ListPriceCents = null,
    string? ComboId = null,
    string? ComboName = null,
    int? ComboGroup = null,
    int? ComboSlot = null,
    string? Note = null,
    string? Line = null,
    int? Quantity = null)
{
    /// <summary>Whether this is an açaí drink line (priced from <c>PRODUTO.PRECO_VENDA</c>).</summary>
    [JsonIgnore]
    public bool IsAcai => Line == "acai";

    /// <summary>Whether this is a sorvete line (priced from a <c>PRATICA_SORVETE_SIZE_FLAVOURS</c> count row).</summary>
    [JsonIgnore]
    public bool IsSorvete => Line == "sorvete";

    /// <summary>Whether this is a burger line (a single priced row of <c>PRATICA_BURGUER_TAMANHO</c>).</summary>
    [JsonIgnore]
    public bool IsBurger => Line == "burger";
}
