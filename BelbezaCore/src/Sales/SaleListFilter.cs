namespace Belbeza.Core.Sales;

/// <summary>Critério + ordenação de uma pesquisa de vendas: texto livre, datas, estado, meio de pagamento,
/// vendedor e origem.</summary>
public sealed record SaleListFilter(
    string? Q = null, string? From = null, string? To = null, string? Status = null,
    string? Method = null, string? Seller = null, string? Origin = null,
    string Sort = "date", string Dir = "desc")
{
    /// <summary>
    /// Not used by ToQuery; callers pass the page limit themselves.
    /// </summary>
    public const int PageSize = 40;

    /// <summary>Query string do critério + cursor/limite.</summary>
    public string ToQuery(string? cursor = null, int? limit = null) => Core.Api.BelbezaApi.Query(
        ("q", Clean(Q)), ("from", Clean(From)), ("to", Clean(To)),
        ("status", Clean(Status)), ("method", Clean(Method)), ("seller", Clean(Seller)), ("origin", Clean(Origin)),
        ("sort", Sort), ("dir", Dir), ("cursor", Clean(cursor)),
        ("limit", limit?.ToString(System.Globalization.CultureInfo.InvariantCulture)));

    /// <summary>
    /// Blank or whitespace-only values become null, and other values are trimmed, e.g. " 12 "
    /// becomes "12".
    /// </summary>
    private static string? Clean(string? v) => string.IsNullOrWhiteSpace(v) ? null : v.Trim();
}
