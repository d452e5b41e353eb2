/*
 * Immutable snapshot grouping the plan, today's and this month's periods, daily rows and recent
 * rows.
 */
namespace Belbeza.Core.Api;

public sealed record DashboardData(
    string GeneratedAt,
    DashboardPlan Plan,
    DashboardPeriod Today,
    DashboardPeriod Month,
    IReadOnlyList<DashboardDay> Daily,
    IReadOnlyList<DashboardRecent> Recent);
