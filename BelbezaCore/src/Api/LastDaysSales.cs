/*
 * Dashboard aggregate records: sales over days and months, monthly averages, screening totals, and
 * counts of parties, products and cost compliance.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Either period bound may be null in each of these three sales records.
/// </summary>
public sealed record LastDaysSales(DateTime? DtBegin, DateTime? DtEnd, decimal TotalSales, int Sales);
public sealed record LastMonthsSales(DateTime? DtBegin, DateTime? DtEnd, decimal TotalSales, int Sales);
public sealed record AverageMonthsSales(DateTime? DtBegin, DateTime? DtEnd, decimal Average, int Months);
public sealed record ScreeningTotals(decimal TotalSales, decimal AllProducts, decimal Fractional);

public sealed record PartyCount(int Total, int Customers, int Suppliers);
public sealed record ProductCount(int Total, int Promotions);
public sealed record CostCompliance(int NonCompliant, int Total);
