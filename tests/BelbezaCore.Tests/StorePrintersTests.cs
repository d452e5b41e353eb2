using System.Net;
using System.Text.Json.Nodes;
using Belbeza.Core.Api;
using Belbeza.Core.Hub;
using Belbeza.Core.Kitchen;
using Belbeza.Core.Kitchen.Network;
using Belbeza.Core.Security;
using Belbeza.Core.Services;

namespace BelbezaCore.Tests;

/// <summary>The store printers as the Printers screen shows and edits them (<see cref="StorePrinters"/>,
/// <see cref="StorePrinterDraft"/>), and the store PC's kitchen print woken by the write that queued the job.</summary>
public sealed class StorePrintersTests : IDisposable
{
    const string Sector = "0190a1b2-0000-7000-8000-0000000000b1";
    static readonly DateTimeOffset Seen = DateTimeOffset.Parse("2026-12-14T12:00:00Z");
    static readonly KitchenSector Grill = new("s1", "Chapa", "kitchen", 1, true);
    static readonly KitchenSector Bar = new("s2", "Bar", "bar", 2, true);
    static readonly KitchenSector Old = new("s3", "Antigo", "kitchen", 3, false);
    readonly string _dir = Directory.CreateTempSubdirectory("store-printers").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    static KitchenPrinter Printer(string id, string device, string key, string name, params string[] sectors) =>
        new(id, device, device == "hub" ? "Caixa" : "Balcão", key, name, "network", null, null, 80, Seen, false, sectors);

    [Fact]
    public void Rows_put_this_pc_first_join_the_hub_registry_and_add_what_the_store_lacks()
    {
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

        Assert.Equal(["p2", "p3", "p1", "local:" + found.LocalKey], rows.Select(r => r.Key));
        Assert.Same(known, rows[0].Local);
        Assert.False(rows[0].Here);
        Assert.True(rows[0].Online);
        Assert.Null(rows[1].Local); // the same key on another PC is not the hub's
        Assert.True(rows[3].New);
        var fry = new KitchenSector("s4", "Fritura", "kitchen", 4, true);
        Assert.Equal([fry], StorePrinters.Orphans([Grill, Bar, Old, fry], rows));
        Assert.Equal(3, StorePrinters.Rows(store, registry.List(), null, "pc2", null).Count);
    }

    [Fact]
    public void A_draft_renames_and_maps_sectors_and_only_what_changed_is_saved()
    {
        var row = new StorePrinterRow(Printer("p1", "hub", "net:a", "Cozinha", "s1"), null);
        var draft = StorePrinterDraft.Of(row);
        Assert.Null(StorePrinters.Change(row, draft, 1, false));
        Assert.Equal([Bar], draft.Available([Grill, Bar, Old]));

        var renamed = draft.Rename("  Cozinha   2 ");
        Assert.Equal(new KitchenPrinterUpdateInput("Cozinha 2", null, null), StorePrinters.Change(row, renamed, 3, false));
        Assert.Equal("Cozinha 2", StorePrinters.Clean(renamed.Name));

        var moved = draft.AddSector("s2").AddSector("s2").RemoveSector("s1");
        var update = StorePrinters.Change(row, moved, 9, false)!;
        Assert.Null(update.Name);
        Assert.Equal(["s2"], update.SectorIds!);
        Assert.Equal(5, update.Copies);

        // The store takes copies only with the sectors, so a change of copies sends them unchanged.
        var copies = StorePrinters.Change(row, draft.AddSector("s1"), 2, true)!;
        Assert.Equal(["s1"], copies.SectorIds!);
        Assert.Equal(2, copies.Copies);
    }

    [Theory]
    [InlineData("   ", "Digite o nome da impressora.")]
    [InlineData("Bar <1>", "O nome não pode ter < nem >.")]
    [InlineData("Bar\t1", null)]
    public void A_name_the_store_would_refuse_is_an_error(string name, string? error)
    {
        var draft = StorePrinterDraft.Of(new StorePrinterRow(null, new NetPrinterEntry { LocalKey = "net:a", Name = "Bar", Host = "192.168.0.9" }));
        Assert.Equal(error, draft.Rename(name).NameError);
        Assert.NotNull(draft.Rename(new string('a', StorePrinters.NameMax + 1)).NameError);
    }

    [Fact]
    public async Task On_the_store_pc_the_write_that_queues_a_job_kicks_the_print_and_the_list_names_the_device()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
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
        using var api = new BelbezaApi(new DeviceIdentity(new SecretStore(_dir))) { LocalRoutes = new HubRoutes(h) };
        var kitchen = new KitchenService(api);
        var printers = await kitchen.AddNetworkPrinterAsync(
            new KitchenNetworkPrinterInput(entry.LocalKey, entry.Name, entry.Address, entry.Model.DisplayName, entry.PaperMm));
        var mine = Assert.Single(printers);
        Assert.Equal("hub-1", mine.DeviceId);
        await kitchen.SetPrinterSectorsAsync(mine.Id, [Sector], 1);
        // Rounds an hour apart: only the kick of the queued job prints in time.
        using var loop = new KitchenPrintLoop(new KitchenPrintWorker(), () => new HubKitchenJobSource(h.Engine, "hub-1"),
            new NetPrinterSink(registry), TimeSpan.FromHours(1));
        h.Engine.KitchenJobsQueued += (_, _) => loop.Kick();
        using var stop = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        var run = loop.RunAsync(stop.Token);
        await Task.Delay(300);

        var table = (await h.SendAsync("POST", "/api/app/tables/accounts", new JsonObject { ["requestId"] = HubHarness.NewId(), ["tableNumber"] = 7 })).Body!["id"]!.GetValue<string>();
        await h.SendAsync("POST", $"/api/app/tables/accounts/{table}/items", new JsonObject
        {
            ["requestId"] = HubHarness.NewId(),
            ["items"] = new JsonArray(new JsonObject { ["productId"] = HubHarness.ProductId, ["quantity"] = 1 }),
        });

        Assert.Contains("MESA 7", await printer.ReadAsync(stop.Token));
        stop.Cancel();
        await run;
    }

    sealed class HubRoutes(HubHarness hub) : IApiLocalRoutes
    {
        public async Task<LocalApiResponse> TryHandleAsync(string method, string path, string body, CancellationToken ct = default)
        {
            var (status, json) = await hub.SendAsync(method, path, body is null ? null : JsonNode.Parse(body));
            return new LocalApiResponse((int)status, json?.ToJsonString() ?? "");
        }
    }
}
