/*
 * These tests build store printer records and a network printer registry, pass them to
 * StorePrinters.Rows and StorePrinters.Orphans, and check the row order, how registry entries
 * attach to rows, and which sectors are left without a row. A second test makes a draft from one
 * row and checks renaming, sector edits, and that StorePrinters.Change returns an update only for
 * the fields that changed.
 */
using System.Net;
using Belbeza.Core.Kitchen;
using Belbeza.Core.Kitchen.Network;

namespace BelbezaCore.Tests;

/// <summary>The store printers as the Printers screen shows and edits them (<see cref="StorePrinters"/>,
/// <see cref="StorePrinterDraft"/>).</summary>
public sealed class StorePrintersTests
{
    /// <summary>
    /// A fixed instant given to every printer record, so no assertion depends on the clock.
    /// </summary>
    static readonly DateTimeOffset Seen = DateTimeOffset.Parse("2026-12-14T12:00:00Z");
    static readonly KitchenSector Grill = new("s1", "Chapa", "kitchen", 1, true);
    static readonly KitchenSector Bar = new("s2", "Bar", "bar", 2, true);
    static readonly KitchenSector Old = new("s3", "Antigo", "kitchen", 3, false);

    /// <summary>
    /// Only the device "hub" gets the label Caixa and every other device gets Balcão; the remaining
    /// fields are the same for every record.
    /// </summary>
    static KitchenPrinter Printer(string id, string device, string key, string name, params string[] sectors) =>
        new(id, device, device == "hub" ? "Caixa" : "Balcão", key, name, "network", null, null, 80, Seen, false, sectors);

    [Fact]
    public void Rows_put_this_pc_first_join_the_hub_registry_and_add_what_the_store_lacks()
    {
        // The rescan returns no hosts, so the registry holds only the two entries upserted below.
        using var registry = new NetPrinterRegistry(new MemoryNetPrinterStore(), rescanHosts: () => []);
        var known = registry.Upsert("Cozinha", null, new IPEndPoint(IPAddress.Parse("192.168.0.50"), 9100), online: true);
        var found = registry.Upsert("Bar", null, new IPEndPoint(IPAddress.Parse("192.168.0.51"), 9100));
        var store = new List<KitchenPrinter>
        {
            Printer("p1", "pc2", "usb:1", "Recibos", "s2"),
            Printer("p2", "hub", known.LocalKey, "Cozinha", "s1"),
            Printer("p3", "pc2", found.LocalKey, "Outra"),
        };

        var rows = StorePrinters.Rows(store, registry.List(), "hub", "hub", new Dictionary<string, bool> { [known.LocalKey] = false });

        // The hub's own printer comes first, then the other store rows, then the registry entry
        // that no store printer claims, keyed "local:" plus its key.
        Assert.Equal(["p2", "p3", "p1", "local:" + found.LocalKey], rows.Select(r => r.Key));
        Assert.Same(known, rows[0].Local);
        Assert.False(rows[0].Here);
        Assert.True(rows[0].Online);
        Assert.Null(rows[1].Local); // the same key on another PC is not the hub's
        Assert.True(rows[3].New);
        var fry = new KitchenSector("s4", "Fritura", "kitchen", 4, true);
        Assert.Equal([fry], StorePrinters.Orphans([Grill, Bar, Old, fry], rows));
        // With these arguments, the unclaimed registry entry is not added, so only the three store
        // rows remain.
        Assert.Equal(3, StorePrinters.Rows(store, registry.List(), null, "pc2", null).Count);
    }

    [Fact]
    public void A_draft_renames_and_maps_sectors_and_only_what_changed_is_saved()
    {
        var row = new StorePrinterRow(Printer("p1", "hub", "net:a", "Cozinha", "s1"), null);
        var draft = StorePrinterDraft.Of(row);
        // A draft that is still unchanged produces no update at all.
        Assert.Null(StorePrinters.Change(row, draft, 1, false));
        Assert.Equal([Bar], draft.Available([Grill, Bar, Old]));

        var renamed = draft.Rename("  Cozinha   2 ");
        Assert.Null(renamed.NameError);
        Assert.Equal("O nome não pode ter < nem >.", draft.Rename("Cozinha <2>").NameError);
        // The trimmed name "Cozinha 2" is the only field sent; sectors and copies stay null.
        Assert.Equal(new KitchenPrinterUpdateInput("Cozinha 2", null, null), StorePrinters.Change(row, renamed, 3, false));

        // Adding s2 twice leaves a single s2 in the draft.
        var moved = draft.AddSector("s2").AddSector("s2").RemoveSector("s1");
        var update = StorePrinters.Change(row, moved, 9, false)!;
        Assert.Null(update.Name);
        Assert.Equal(["s2"], update.SectorIds!);
        // The requested 9 copies come back as 5 in this update.
        Assert.Equal(5, update.Copies);

        // The store takes copies only with the sectors, so a change of copies sends them unchanged.
        var copies = StorePrinters.Change(row, draft.AddSector("s1"), 2, true)!;
        Assert.Equal(["s1"], copies.SectorIds!);
        Assert.Equal(2, copies.Copies);
    }
}
