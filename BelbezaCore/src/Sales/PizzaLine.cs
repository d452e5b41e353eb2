using System.Linq;
using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>Item composto do catálogo no carrinho: uma pizza sempre; também combo de pizzas ou produtos escolhidos.</summary>
public sealed record PizzaLine(
    PizzaInput? Pizza,
    PizzaQuote Quote,
    PizzaComboInput? Combo = null,
    PizzaComboQuote? ComboQuote = null,
    ComposedLine? Menu = null)
{
    public bool IsCombo => Combo is not null;
    public ComposedLine Line => Menu ?? ComposedLine.Pizza;
    /// <summary>
    /// Joins the non-null pizza notes with " · ", for example "sem cebola · borda fina"; an empty
    /// join gives null.
    /// </summary>
    public string? Note => Combo is { } c
        ? (string.Join(" · ", c.Pizzas.Select(p => p.Pizza.Note).OfType<string>()) is { Length: > 0 } joined ? joined : null)
        : Pizza?.Note;
}
