namespace Belbeza.Core.Sales;

// Helpers puros do carrinho (PARIDADE com public/assets/app.js v1): adição com agrupamento de
// itens idênticos (app.js~2275). SEM efeito colateral: quem faz IO é a Shell.
public static class Cart
{
    // Paridade v1 addToCartRestore (~2275): agrupa com o primeiro item IDÊNTICO (mesmo produto +
    // mesma observação, nenhum dos dois pesado e o existente sem pizza — normal pesado é item
    // separado); senão acrescenta ao fim, até 200.
    public static (List<CartLine> Cart, long Key)? Add(IReadOnlyList<CartLine> lines, CartLine line, bool groupable)
    {
        // Grouping is skipped when the caller says the line is not groupable or the new line is
        // weighed; the first matching line wins, so later duplicates are never merged into.
        var same = groupable && !line.Weighed
            ? lines.FirstOrDefault(l => l.ProductId == line.ProductId && !l.Weighed
                && l.Pizza == null && l.Note == line.Note)
            : null;
        if (same != null)
        {
            // Lines are matched by Key, so Key must be unique per line; quantity is capped at
            // 99_999_000 milli (99,999 units), and the cap drops any excess silently.
            var grouped = lines.Select(l => l.Key != same.Key
                    ? l
                    : l with { QuantityMilli = Math.Min(l.QuantityMilli + line.QuantityMilli, Money.SaleMaxQuantityMilli) })
                .ToList();
            return (grouped, same.Key);
        }
        // The 200-line limit only applies to appending; grouping into an existing line still
        // succeeds when the cart is full. Null tells the caller nothing changed.
        if (lines.Count >= 200) return null;
        var appended = lines.Append(line).ToList();
        return (appended, line.Key);
    }
}
