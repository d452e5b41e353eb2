using System.Net.Http.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Dane dashboardu właściciela: plan, okresy sprzedaży, dni i ostatnie zamówienia.
/// </summary>
public sealed record DashboardPlan(string Id, int? MonthlyOrderLimit, int OrdersThisMonth, string ExpiresOn);
/// <summary>
/// Money amounts are whole cents in long, so sums stay exact; the average ticket may be absent.
/// </summary>
public sealed record DashboardPeriod(long SalesCents, int Orders, long? AverageTicketCents);
public sealed record DashboardDay(string Day, long SalesCents, int Orders);
/// <summary>
/// CreatedAt stays an unparsed string, like Day and ExpiresOn.
/// </summary>
public sealed record DashboardRecent(string Id, int Number, string Status, long TotalCents, int ItemsCount, string CreatedAt);
