// Regras puras da Comandeira (KDS), compartilhadas pelas interfaces. Só lógica pura aqui
// (Avalonia não chega ao Core); o que toca impressora vive em cada gui.
namespace Belbeza.Core.Sales;

using Belbeza.Core.Api;
using Belbeza.Core.Data;

public static class Comandeira
{
    public const int MaxItems = 15;
    public const string Module = "comandeira";

    // Catálogo já no aparelho: só os pesados ativos com preço, sem repetir id, em ordem
    // alfabética sem distinguir maiúsculas nem acentos.
    public static List<LocalProduct> TileProducts(IEnumerable<LocalProduct> products)
    {
        ArgumentNullException.ThrowIfNull(products);
        // PriceCents is > 0 drops both null and zero prices; DistinctBy keeps the first product
        // with a given id.
        return products.Where(p => p.Active && p.SoldByWeight && p.PriceCents is > 0)
            .DistinctBy(p => p.Id)
            .OrderBy(p => p.Description, StringComparer.Create(
                Money.PtBr, System.Globalization.CompareOptions.IgnoreCase | System.Globalization.CompareOptions.IgnoreNonSpace))
            .ToList();
    }
    public static string PricePerKgText(long cents) => "R$ " + Amount(cents) + "/kg";
    /// <summary>
    /// Decimal division keeps cents exact; example: 123456 cents gives "1.234,56".
    /// </summary>
    public static string Amount(long cents) => (cents / 100m).ToString("#,0.00", Money.PtBr);
    /// <summary>
    /// Example: 1500 grams gives "1,500 kg", always three decimals.
    /// </summary>
    public static string Kg(int grams) => (grams / 1000m).ToString("0.000", Money.PtBr) + " kg";

    // Grelha das 15 casas: cada posição com a descrição aparada da primeira tecla dela,
    // «—» quando vazia.
    public static IReadOnlyList<(int Position, string Label)> Slots(IEnumerable<ComandeiraItem> items)
    {
        var byPos = new Dictionary<int, string>();
        // A null items list gives all 15 empty slots; positions outside 1–15 and blank labels are
        // ignored, and TryAdd keeps the first label per position.
        foreach (var i in items ?? [])
            if (i.Position is >= 1 and <= MaxItems && !string.IsNullOrWhiteSpace(i.Label))
                byPos.TryAdd(i.Position, i.Label.Trim());
        var rows = new List<(int, string)>();
        // Always exactly MaxItems rows, position 1 first.
        rows.AddRange(Enumerable.Range(1, MaxItems).Select(p => (p, byPos.TryGetValue(p, out var l) ? l : "—")));
        return rows;
    }

    // Teclas que saem no cupom: só as com descrição, uma por posição (a primeira), com a
    // descrição aparada, em ordem crescente de posição.
    public static IReadOnlyList<ComandeiraItem> PrintedItems(IEnumerable<ComandeiraItem>? items) =>
        [.. (items ?? [])
            .Where(i => i.Position is >= 1 and <= MaxItems && !string.IsNullOrWhiteSpace(i.Label))
            .GroupBy(i => i.Position).Select(g => g.First() with { Label = g.First().Label.Trim() })
            .OrderBy(i => i.Position)];

    // Data+hora no fuso de SP (America/Sao_Paulo): ISO da agenda (UTC da pesagem) ou o que vier.
    public static string Stamp(string iso) =>
        DateTimeOffset.TryParse(iso, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var at)
            ? TimeZoneInfo.ConvertTime(at, Payments.SaoPaulo).ToString("dd/MM/yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture)
            : iso;
}
