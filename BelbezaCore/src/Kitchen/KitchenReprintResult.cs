/*
 * Reprint outcome, carrying only an integer count of jobs.
 */
namespace Belbeza.Core.Kitchen;

public sealed record KitchenReprintResult(int Jobs);
