using System.Text.Json;
using System.Text.Json.Nodes;
using Belbeza.Core.Api;
using Belbeza.Core.Hub;
using Belbeza.Core.Kitchen;
using Belbeza.Core.Kitchen.Network;
using Belbeza.Core.Services;

namespace BelbezaCore.Tests;

/// <summary>The kitchen of the store hub: the hub as <see cref="HubHarness"/> serves it on 127.0.0.1,
/// the back-office <see cref="KitchenService"/> calling it, and the print loop of the store PC (the
/// hub's own job queue, <see cref="NetPrinterSink"/>) printing on a stand-in network printer.</summary>
public sealed class KitchenHubTests
{
    const string Sector = "0190a1b2-0000-7000-8000-0000000000b1";

    [Fact]
    public async Task A_table_launch_prints_on_the_sector_printer_shows_on_the_board_until_done_and_reprints()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
        // The kitchen as the cloud sends it: one sector, the product routed to it.
        h.Engine.ApplyKitchenChanges(new JsonObject
        {
            ["version"] = 1, ["since"] = 0,
            ["settings"] = new JsonObject { ["print_enabled"] = true },
            ["sectors"] = new JsonArray(new JsonObject { ["id"] = Sector, ["name"] = "Chapa", ["kind"] = "kitchen", ["position"] = 1, ["active"] = true }),
            ["productSectors"] = new JsonArray(new JsonObject { ["product_id"] = HubHarness.ProductId, ["sector_id"] = Sector }),
        }.ToJsonString());
        using var printer = new FakePrinter();
        using var registry = new NetPrinterRegistry(new MemoryNetPrinterStore(), rescanHosts: () => []);
        var entry = registry.Upsert("Cozinha", null, printer.Endpoint);
        using var api = h.Api();
        var kitchen = new KitchenService(api);
        var printers = await kitchen.AddNetworkPrinterAsync(
            new KitchenNetworkPrinterInput(entry.LocalKey, entry.Name, entry.Address, entry.Model.DisplayName, entry.PaperMm));
        // The hub's printers list names the device the printer hangs on (the hub itself) and how it stands.
        var mine = Assert.Single(printers);
        Assert.Equal(("hub-1", true, "network", true), (mine.DeviceId, mine.Hub, mine.Kind, mine.Online));
        await kitchen.SetPrinterSectorsAsync(mine.Id, [Sector], 1);
        // Rounds an hour apart: a ticket prints in time only as the store PC wakes the loop, when a write queued jobs.
        using var loop = new KitchenPrintLoop(new KitchenPrintWorker(), () => new HubKitchenJobSource(h.Engine, "hub-1"),
            new NetPrinterSink(registry), TimeSpan.FromHours(1));
        h.Engine.KitchenJobsQueued += (_, _) => loop.Kick();
        using var stop = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        var run = loop.RunAsync(stop.Token);

        var tables = new TableService(api);
        var table = (await tables.OpenAsync(12, 1)).Id;
        var launched = await tables.LaunchAsync(table, new TableLaunchInput(HubHarness.NewId(),
            [new TableLaunchItem(HubHarness.ProductId, 2), new TableLaunchItem(HubHarness.ProductId, 1, "sem gelo")]));
        var ticket = await printer.ReadAsync(stop.Token);

        var order = Assert.Single((await kitchen.BoardAsync(null, null)).Orders);
        Assert.True(order.Active);
        foreach (var text in new[] { "CHAPA", "#" + order.Number, "MESA 12", "2x  SUCO", "1x  SUCO" }) Assert.Contains(text, ticket);

        // One of its items canceled whole, the order still leaves the board when it is done.
        var noIce = launched.Groups.Single(g => g.Quantity == 1).ItemIds!.Single();
        await tables.CancelItemAsync(table, noIce, 1, "desistiu");
        Assert.Contains("CANCEL", await printer.ReadAsync(stop.Token));
        await kitchen.DoneAsync(order.Id, null);
        Assert.DoesNotContain((await kitchen.BoardAsync(null, null)).Orders, o => o.Active);
        // The mark reaches the cloud with the event id the hub recorded for it.
        await h.Sender.SendPendingAsync();
        var done = Assert.Single(h.Cloud.Ops, o => o.Path.EndsWith("/done", StringComparison.Ordinal));
        Assert.Equal(JsonValueKind.String, done.Body.GetProperty("eventId").ValueKind);

        Assert.Equal(1, (await kitchen.ReprintAsync(order.Id, null)).Jobs);
        var again = await printer.ReadAsync(stop.Token);
        Assert.Contains("REIMPRESS", again);
        Assert.Contains("2x  SUCO", again);
        stop.Cancel();
        await run;
    }
}
