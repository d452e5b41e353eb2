/*
 * Kitchen board snapshot: version, server time, full and not-modified flags, settings, orders,
 * optional printer alerts.
 */
namespace Belbeza.Core.Kitchen;

public sealed record KitchenBoard(
    long Version,
    DateTimeOffset ServerTime,
    bool Full,
    bool NotModified,
    KitchenBoardSettings Settings,
    IReadOnlyList<KitchenOrder> Orders,
    IReadOnlyList<KitchenPrinterAlert>? PrinterAlerts = null);
