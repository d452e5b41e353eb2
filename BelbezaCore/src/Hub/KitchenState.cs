/*
 * Keeps kitchen and print-routing data as one row store of twelve keyed tables, which the
 * constructor registers in Tables. Small helpers read the single settings row, compute the next
 * stamp, list an order's items in line order and test whether any printer route is usable.
 */
using System;
using System.Linq;

namespace Belbeza.Core.Hub;

internal sealed class KitchenState : RowStore
{
    public const string Name = "kitchen";
    /// <summary>
    /// Every row maps to the constant key "1", so this table, like Counters, holds at most one row.
    /// </summary>
    public RowTable<KSettingsRow> Settings { get; } = new("settings", _ => "1", HubKitchenJson.Default.KSettingsRow);
    public RowTable<KSectorRow> Sectors { get; } = new("sectors", r => r.Id, HubKitchenJson.Default.KSectorRow);
    public RowTable<KProductSettingRow> ProductSettings { get; } = new("productSettings",
        r => r.ProductId, HubKitchenJson.Default.KProductSettingRow);
    public RowTable<KProductSectorRow> ProductSectors { get; } = new("productSectors",
        r => r.ProductId + "|" + r.SectorId, HubKitchenJson.Default.KProductSectorRow);
    public RowTable<KCategorySectorRow> CategorySectors { get; } = new("categorySectors",
        r => r.CategoryId + "|" + r.SectorId, HubKitchenJson.Default.KCategorySectorRow);
    public RowTable<KPrinterRow> Printers { get; } = new("printers", r => r.Id, HubKitchenJson.Default.KPrinterRow);
    public RowTable<KSectorPrinterRow> SectorPrinters { get; } = new("sectorPrinters",
        r => r.SectorId + "|" + r.PrinterId, HubKitchenJson.Default.KSectorPrinterRow);
    public RowTable<KOrderRow> Orders { get; } = new("orders", r => r.Id, HubKitchenJson.Default.KOrderRow);
    public RowTable<KItemRow> Items { get; } = new("items", r => r.Id, HubKitchenJson.Default.KItemRow);
    public RowTable<KJobRow> Jobs { get; } = new("printJobs", r => r.Id, HubKitchenJson.Default.KJobRow);
    public RowTable<KCountersRow> Counters { get; } = new("counters", _ => "1", HubKitchenJson.Default.KCountersRow);
    public RowTable<KEventRow> Events { get; } = new("events", r => r.Id, HubKitchenJson.Default.KEventRow);

    public KitchenState() : base("kitchen")
    {
        Tables = [ Settings, Sectors, ProductSettings, ProductSectors, CategorySectors,
            Printers, SectorPrinters, Orders, Items, Jobs, Counters, Events ];
    }

    public KSettingsRow SettingsRow => Settings["1"];
    /// <summary>
    /// One past the larger of the local and cloud versions: Version 7 and CloudVersion 9 give 10.
    /// </summary>
    public long NextStamp => Math.Max(Version, CloudVersion) + 1;
    public System.Collections.Generic.IEnumerable<KItemRow> ItemsOf(string orderId) =>
        Items.Values.Where(i => i.OrderId == orderId).OrderBy(i => i.Line);
    /// <summary>
    /// True if at least one non-removed sector-printer link reaches a printer not marked Removed
    /// and a sector with no DeletedAt. A null lookup fails the property pattern, so a dangling link
    /// does not count.
    /// </summary>
    public bool PrintingLive() =>
        SectorPrinters.Values.Any(sp => !sp.Removed && Printers[sp.PrinterId] is { Removed: false }
            && Sectors[sp.SectorId] is { DeletedAt: null });
}
