/*
 * Wraps the list of recent kitchen orders in a single record.
 */
namespace Belbeza.Core.Kitchen;

public sealed record KitchenRecent(IReadOnlyList<KitchenOrder> Orders);
