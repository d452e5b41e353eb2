/*
 * Immutable sales report holding its From and To bounds as strings, a summary, and breakdowns by
 * day, top product, seller and method.
 */
namespace Belbeza.Core.Api;

public sealed record SalesReport(
    string From, string To,
    ReportSummary Summary,
    IReadOnlyList<ReportDay> ByDay,
    IReadOnlyList<ReportProduct> TopProducts,
    IReadOnlyList<ReportSeller> BySeller,
    IReadOnlyList<ReportMethod> ByMethod);
