/*
 * Supplies preset ways to divide one pizza into a given number of parts, each pairing a display
 * label with one fraction string per part.
 */
namespace Belbeza.Core.Sales;

public sealed record PizzaSplit(
    string Label,
    IReadOnlyList<string> Fractions)
{
    /// <summary>
    /// Counts 2, 3 and 4 get their listed splits; any other count, including zero or negative,
    /// falls back to one whole split with fraction "1".
    /// </summary>
    public static IReadOnlyList<PizzaSplit> For(int count) => count switch
    {
        2 => [
            new PizzaSplit("½ + ½", ["1/2", "1/2"]),
            new PizzaSplit("⅔ + ⅓", ["2/3", "1/3"]),
            new PizzaSplit("¾ + ¼", ["3/4", "1/4"])
        ],
        3 => [
            new PizzaSplit("⅓ + ⅓ + ⅓", ["1/3", "1/3", "1/3"]),
            new PizzaSplit("½ + ¼ + ¼", ["1/2", "1/4", "1/4"])
        ],
        4 => [new PizzaSplit("¼ × 4", ["1/4", "1/4", "1/4", "1/4"])],
        _ => [new PizzaSplit("Inteira", ["1"])]
    };
}
