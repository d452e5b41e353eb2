/*
 * View-model types for a kitchen display, built from core kitchen data. Each KitchenCard wraps a
 * KitchenOrder and builds one KitchenItemRow per item, getting sector names through a callback.
 * Update swaps in a newer snapshot and re-raises the properties that derive from it. Tick only
 * recomputes the SLA and timer strings from the order's created and due times. KitchenSectorChip
 * reports checkbox changes through its callback, and KitchenRecentRow summarises an order for the
 * recently-ready lane.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using Belbeza.Core.Kitchen;
using Belbeza.Core.Sales;

namespace Belbeza.Desktop.ViewModels;

/// <summary>One sector toggle (e.g. "Bar") with a checkbox.</summary>
public sealed partial class KitchenSectorChip(KitchenSector sector, bool selected, Action changed) : ObservableObject
{
    public KitchenSector Sector { get; } = sector;
    public string Id => Sector.Id;
    public string Name => Sector.Name;
    [ObservableProperty] private bool selected = selected;
    /// <summary>
    /// The generated setter calls this only when the value really changes, so setting the same
    /// value again does not call the callback.
    /// </summary>
    partial void OnSelectedChanged(bool value) => changed();
}

/// <summary>One item card row. Tapping toggles pending ⇄ ready (undo).</summary>
public sealed class KitchenItemRow
{
    public KitchenItemRow(KitchenItem item, string sectorName, bool showSector)
    {
        Item = item;
        // Table/pager/options/removed lines as printed on the
        // kitchen ticket (deferred/on-hold marked '*'/'?' inline).
        Details = KitchenTicket.Details(new KitchenTicketItem(
            item.Id, item.Quantity, item.Description,
            item.Note, item.ComboName, item.Pizza));
        // A null sector lets the view hide the sector label when sectors are not shown.
        Sector = showSector ? sectorName : null;
    }

    public KitchenItem Item { get; }
    public string Id => Item.Id;
    public string Status => Item.Status;
    public bool IsReady => Item.IsReady;
    public bool IsCanceled => Item.IsCanceled;
    // Effective qty is quantity − canceled; a partial cancel shows the net
    public string Quantity => Item.CanceledQty > 0 && Item.CanceledQty < Item.Quantity
        ? Q(Item.Quantity) + " → " + Q(Item.Quantity - Item.CanceledQty)
        : Q(Item.Quantity);
    /// <summary>
    /// Scales to thousandths and rounds away from zero before formatting, so 1.5 becomes 1500. With
    /// Quantity 3 and CanceledQty 1 the row shows 3 → 2; a full cancel shows only the original
    /// quantity.
    /// </summary>
    private static string Q(decimal q) => Money.FormatQuantity((long)Math.Round(q * 1000m, MidpointRounding.AwayFromZero));
    public string Description => Item.Description;
    /// <summary>Variation / notes lines (empty when none).</summary>
    public IReadOnlyList<string> Details { get; }
    public bool HasDetails => Details.Count > 0;
    public string? Sector { get; }
    /// <summary>
    /// A null or empty name fails the pattern, so there is no "Pronto" line.
    /// </summary>
    public string? ReadyBy => Item.ReadyByName is { Length: > 0 } name ? "Pronto · " + name : null;
    /// <summary>
    /// Ready is checked first, so an item that is both ready and canceled gets the undo tip.
    /// </summary>
    public string Tip => IsReady ? "Tocar para desfazer (volta a pendente)"
        : IsCanceled ? "Tocar para marcar como visto" : "Tocar para marcar pronto";
}

/// <summary>
/// One live order card. Holds timer strings so the one-second tick updates
/// the card in place without rebuilding it (which would reset scroll).
/// </summary>
public sealed partial class KitchenCard : ObservableObject
{
    public KitchenCard(KitchenOrder order, Func<string, string> sectorName, bool showSector)
    {
        Order = order;
        // Resolves each item's sector name through the callback once, at build time.
        Items = [.. order.Items.Select(i => new KitchenItemRow(i, sectorName(i.SectorId), showSector))];
    }

    public KitchenOrder Order { get; private set; }
    public string Id => Order.Id;
    public DateTimeOffset CreatedAt => Order.CreatedAt;
    public string Number => "#" + Order.Number.ToString(CultureInfo.InvariantCulture);
    public string Label => Order.Label;
    public string Source => KitchenConst.SourceLabel(Order.Source);
    public string? Waiter => Order.WaiterName;
    public string Time => KitchenTiming.Sp(Order.CreatedAt).ToString("HH:mm", CultureInfo.InvariantCulture);
    public string Prep => Order.PrepMinutes.ToString(CultureInfo.InvariantCulture) + " min";

    [ObservableProperty] public partial IReadOnlyList<KitchenItemRow> Items { get; private set; }
    [ObservableProperty] public partial string Sla { get; private set; } = "ok";
    [ObservableProperty] public partial string Elapsed { get; private set; } = "00:00";
    [ObservableProperty] public partial string Remaining { get; private set; } = "";
    [ObservableProperty] private bool flash;

    /// <summary>Header/accent "Cancelado" mark.</summary>
    public bool HasCanceled => Items.Any(i => i.IsCanceled);

    /// <summary>Re-render from a fresher snapshot of the same order.</summary>
    public void Update(KitchenOrder order, Func<string, string> sectorName, bool showSector)
    {
        // The Items setter raises its own change event. The properties read from Order do not, so
        // they are raised by hand below.
        Order = order;
        Items = [.. order.Items.Select(i => new KitchenItemRow(i, sectorName(i.SectorId), showSector))];
        OnPropertyChanged(nameof(Number));
        OnPropertyChanged(nameof(Label));
        OnPropertyChanged(nameof(Waiter));
        OnPropertyChanged(nameof(Prep));
        // HasCanceled reads Items, so it is raised after the new rows are set.
        OnPropertyChanged(nameof(HasCanceled));
    }

    /// <summary>Value-only tick — no flicker.</summary>
    public void Tick(DateTimeOffset now, int warnPct)
    {
        // Any SLA value other than Warn or Late shows as "ok".
        Sla = KitchenTiming.Sla(Order.CreatedAt, Order.DueAt, now, warnPct) switch
        {
            KitchenSla.Warn => "warn",
            KitchenSla.Late => "late",
            _ => "ok",
        };
        // These setters raise change events only when the string differs, so the view repaints
        // only the timers that moved.
        Elapsed = KitchenTiming.Elapsed(Order.CreatedAt, now);
        Remaining = KitchenTiming.Remaining(Order.DueAt, now);
    }
}

/// <summary>Recently-ready lane row.</summary>
public sealed record KitchenRecentRow(KitchenOrder Order)
{
    public string Title => "#" + Order.Number.ToString(CultureInfo.InvariantCulture) + " · " + Order.Label;
    /// <summary>
    /// Uses the default Math.Round, which rounds midpoints to even, on the quantity in thousandths.
    /// </summary>
    public string Summary =>
        string.Join(", ", Order.Items.Select(i => Money.FormatQuantity((long)Math.Round(i.Quantity * 1000m)) + "x " + i.Description));
    public string Done
    {
        get
        {
            // Takes the latest ReadyAt among ready items. If none are ready, it falls back to the
            // order's creation time. The ! assumes every ready item has a ReadyAt.
            var done = Order.Items.Where(i => i.IsReady).Select(i => i.ReadyAt!.Value)
                .DefaultIfEmpty(Order.CreatedAt).Max();
            // Converted with KitchenTiming.Sp before formatting, the same way as the card's Time.
            return "Pronto às " + KitchenTiming.Sp(done).ToString("HH:mm", CultureInfo.InvariantCulture);
        }
    }
}
