/*
 * Turns newly launched table or tab items into kitchen orders. KitchenFromLaunch groups the
 * created, non-moved items by launch request, expands combos into component lines and passes each
 * group to KitchenGenerate. KitchenGenerate routes every line to one or more live sectors through
 * Routing and then either creates the order, numbered per business date by NextKitchenNumber, or
 * raises the prep time of the existing one. It appends item rows after the highest existing line,
 * refreshes the order status and enqueues an "order" payload. Every changed row passes through a
 * KTouch overload, which stamps it with the context's kitchen stamp and registers it with the
 * kitchen state.
 */
using System.Text.Json.Nodes;
using Belbeza.Core.Kitchen;

namespace Belbeza.Core.Hub;

/// <summary>
/// The store computer's table/tab engine: module and cash messages, and
/// routing + snapshot capture that turn one launched document into (or top it
/// up with) a kitchen order.
/// </summary>
public sealed partial class HubTablesEngine : IDisposable
{
    private const int KitchenBoardMax = 500;

    // ----------------------------------------------------------------------
    // Caixa (cash register).
    // ----------------------------------------------------------------------

    public const string CashModule = "cash";
    public const string CashClosedMessage = "Abra o caixa antes de vender.";
    public const string CashStoreClosedMessage = "Nenhum caixa aberto na loja. Abra o caixa para receber.";
    public const string CashStoreAlreadyOpenMessage = "O caixa da loja já está aberto. Todos recebem nele: não é preciso abrir outro.";
    public const string CashOnlineMessage = "A conferência do caixa precisa de internet.";
    public const string CashSettingsOnlineMessage = "Mudar o ajuste do caixa precisa de internet.";

    /// <summary>The in-memory caixa snapshot.</summary>
    private HubCashSnapshot _cashSnapshot;

    // ----------------------------------------------------------------------
    // Comandeira.
    // ----------------------------------------------------------------------

    public const string ComandeiraModule = "comandeira";
    /// <summary>
    /// Also the modulus for kitchen order numbers in NextKitchenNumber, so those numbers run from 1
    /// to 99999.
    /// </summary>
    private const int ComandeiraMaxGrams = 99999;
    private const string ComandeiraRequiresTabs = "Ative o módulo Comandas para usar a Comandeira.";
    private const string ComandeiraNotWeighed = "Só produtos vendidos por kg.";
    private const string ComandeiraNoNumber = "Todos os números de comanda estão em uso.";

    public const string Prefix = "/api/app/";
    public const string FeatureRemoved = "feature_removed";
    public const string FeatureRemovedMessage = "Trocar mesa e Passar mesa não existem mais. Para mudar itens de lugar, use Transferir itens.";

    private readonly HubDb _db;
    private readonly Func<HubRoster?> _roster;
    private readonly IHubCatalog _catalog;
    private readonly Func<DateTimeOffset> _now;
    private readonly Func<long> _epoch;

    public const string InternalError = "hub_internal";
    public const string InternalMessage = "O computador da loja não conseguiu fazer isso agora. Tente de novo; as outras mesas e comandas continuam funcionando.";
    public const string HubBusy = "hub_busy";
    public const string NotOfflineMessage = "Esta ação ainda não funciona pela central da loja. Use o painel web ou o caixa com internet.";
    internal const int MaxNumber = 9999;
    internal const int MaxPeople = 99;

    // ----------------------------------------------------------------------
    // Tab discounts.
    // ----------------------------------------------------------------------

    public const string DiscountPercent = "percent";
    public const string DiscountAmount = "amount";
    public const long DiscountMaxBp = 10000L; // 10000 = 100%
    public const string ItemPaidDiscountMessage = "Este item já foi pago (total ou em parte): o desconto dele não muda mais.";

    public const string PayOfflineMessage = "Fiado e cliente identificado na venda precisam de internet. Receba em outra forma ou aguarde a conexão voltar.";
    public const string ItemPaidMessage = "Este item já foi pago (total ou em parte): a taxa de serviço dele não muda mais.";
    public const string CoverAlreadyChargedMessage = "Esses couverts já foram cobrados: a conta não pode ficar com menos couverts que os já pagos.";
    public const string DepositExceedsDueMessage = "O adiantamento já recebido ficaria maior que o total da conta. Essa mudança não pode ser feita.";

    // ----------------------------------------------------------------------
    // Sales close commands.
    // ----------------------------------------------------------------------

    public const string SalesModule = "sales";
    public const string SaleOfflineMessage = "Fiado e cliente identificado na venda precisam de internet. Receba em outra forma ou aguarde a conexão voltar.";

    public string HubDeviceId { get; set; }

    public bool KitchenLoaded => _kitchen.Loaded;

    public long KitchenVersion => _kitchen.Version;

    public long KitchenCloudVersion => _kitchen.CloudVersion;

    /// <summary>The kitchen mirror is loaded and the company has the kitchen module.</summary>
    private bool KitchenOn => _kitchen.Loaded
        && _roster() is HubRoster roster
        && roster.Company.Modules.Contains("kitchen", StringComparer.Ordinal);

    /// <summary>
    /// True only when the company has the kitchen module and either the kitchen mirror is not
    /// loaded or its printing is not live.
    /// </summary>
    internal bool LegacyTicketsAllowed()
    {
        bool kitchenModule = _roster() is HubRoster roster
            && roster.Company.Modules.Contains("kitchen", StringComparer.Ordinal);
        return kitchenModule && (!_kitchen.Loaded || !_kitchen.PrintingLive());
    }

    /// <summary>
    /// The reload can bring back a lower stored version, so the higher one is kept: if memory held
    /// 12 and the database gives 10, Version stays 12.
    /// </summary>
    private void ReloadKitchen()
    {
        long version = _kitchen.Version;
        _kitchen.LoadFrom(_db, null);
        _kitchen.Version = Math.Max(_kitchen.Version, version);
    }

    // ==================================================================
    // Routing + snapshot capture
    // ==================================================================

    /// <summary>
    /// Newly launched items (not moved ones) → one kitchen order per launch
    /// request, in launch-line order; combos expand into their components.
    /// </summary>
    private void KitchenFromLaunch(Ctx ctx, AccountRow acc, IReadOnlyList<ItemRow> created, HubCatalogView catalog)
    {
        // Without the loaded mirror and the kitchen module, a launch produces no kitchen order at
        // all.
        if (!KitchenOn) { return; }
        bool tabs = ctx.M.IsTabs;
        // Items with MovedFrom set are skipped. Groups are processed by their lowest line, so
        // order numbers follow launch order.
        foreach (IGrouping<string, ItemRow> launch in created.Where(i => i.MovedFrom == null)
            .GroupBy(i => i.RequestId, StringComparer.Ordinal)
            .OrderBy(g => g.Min(i => i.Line)))
        {
            var lines = new List<KLine>();
            foreach (ItemRow item in launch)
            {
                // A combo expands only when its product is found in the catalog with at least one
                // component; otherwise it goes out as a single line.
                IReadOnlyList<HubComboItem>? combo = item.Kind == "combo" && catalog.Products.TryGetValue(item.ProductId, out HubProduct? product)
                    ? product.ComboItems : null;
                // The item's own note wins, and the pizza note is the fallback.
                string? note = item.Note ?? Text(item.Pizza?["note"]);
                // Exactly one of the two ids is set, depending on whether the account runs in tab
                // mode.
                string? tableItemId = tabs ? null : item.Id;
                string? tabItemId = tabs ? item.Id : null;
                if (combo is { Count: > 0 })
                {
                    foreach (HubComboItem part in combo)
                    {
                        lines.Add(new KLine(item.Line * 1000 + part.Position, item.Id + ":" + part.ProductId, part.ProductId,
                            part.Description, Round3(item.Quantity * part.Quantity), note, PizzaView(item.Pizza),
                            item.Description, item.ProductId, tableItemId, tabItemId, null));
                    }
                    continue;
                }
                // The key is the item id itself, and the combo name comes from the pizza object,
                // if any.
                lines.Add(new KLine(item.Line * 1000, item.Id, item.ProductId, item.Description, item.Quantity, note,
                    PizzaView(item.Pizza), Text(item.Pizza?["comboName"]), null, tableItemId, tabItemId, null));
            }
            // Min skips null strings, so the waiter is the ordinally smallest name in the group
            // and is null only when no item carries one.
            string? waiter = launch.Select(i => i.WaiterName).Min(StringComparer.Ordinal);
            // The launch's RequestId becomes the launch key. The label is "Mesa N" or "Comanda N"
            // with the number formatted in invariant culture.
            KitchenGenerate(ctx, tabs ? "tab" : "table", launch.Key, tabs ? null : acc.Id, tabs ? acc.Id : null,
                (tabs ? "Comanda " : "Mesa ") + acc.TableNumber.ToString(System.Globalization.CultureInfo.InvariantCulture),
                acc.TableNumber, waiter, lines, catalog);
        }
    }

    /// <summary>
    /// Returns a value only for a JSON string node; numbers, objects, arrays and missing nodes give
    /// null.
    /// </summary>
    private static string? Text(System.Text.Json.Nodes.JsonNode? n) => n is System.Text.Json.Nodes.JsonValue v && v.TryGetValue<string>(out var s) ? s : null;

    /// <summary>
    /// <c>kind="pizza"</c> expanded to the wire sub-object (null otherwise);
    /// a marked composed line is carried as its key.
    /// </summary>
    internal static JsonObject? PizzaView(JsonObject? p)
    {
        // Any pizza object whose kind is not "pizza" yields no view.
        if (p is null || Text(p["kind"]) != "pizza") { return null; }
        JsonObject view = PizzaViewCore(p);
        // A "line" field is added only when MarkedOf recognises the stored line; it then carries
        // that result's key.
        var marked = Belbeza.Core.Sales.ComposedLine.MarkedOf(Text(p["line"]));
        if (marked is not null) { view["line"] = marked.Key; }
        return view;
    }

    private static JsonObject PizzaViewCore(JsonObject p)
    {
        // A missing array becomes empty, and fractionIndex is kept only when it reads as an int,
        // otherwise null.
        JsonArray Mods(string key) => new JsonArray(((p[key] as JsonArray) ?? new JsonArray())
            .Select(j => (JsonNode)new JsonObject { ["fractionIndex"] = (j?["fractionIndex"] as JsonValue)?.TryGetValue<int>(out var fi) == true ? (JsonNode)fi : null, ["name"] = Text(j?["name"]) }).ToArray());
        return new JsonObject
        {
            ["sizeName"] = Text(p["sizeName"]),
            ["flavors"] = new JsonArray(((p["flavors"] as JsonArray) ?? new JsonArray()).Select(f => (JsonNode)new JsonObject
            {
                ["name"] = Text(f?["name"]),
                ["fraction"] = Text(f?["fraction"]),
            }).ToArray()),
            ["crust"] = Text(p["crust"]?["name"]) ?? Text(p["crustName"]),
            ["dough"] = Text(p["dough"]?["name"]) ?? Text(p["doughName"]),
            ["extras"] = Mods("extras"),
            ["removals"] = Mods("removals"),
            ["comboName"] = Text(p["comboName"]),
            ["note"] = Text(p["note"]),
        };
    }

    /// <summary>Whitespace→null, trim, cap — the same clean-up as launch notes.</summary>
    private static string? Clip(string? s, int max)
    {
        // Example: "  abcd " with max 3 gives "abc"; null, empty or all-whitespace input gives
        // null.
        string? t = s?.Trim();
        if (string.IsNullOrEmpty(t)) { return null; }
        return t.Length > max ? t[..max] : t;
    }

    /// <summary>The hub's compiled kitchen routing.</summary>
    private Belbeza.Core.Kitchen.KitchenRouting Routing()
    {
        KitchenState ks = _kitchen;
        // Only live sectors are kept, each mapped to (position, name), which KitchenGenerate uses
        // for ordering.
        var sectors = ks.Sectors.Values.Where(s => s.Live)
            .ToDictionary(s => s.Id, s => (s.Position, s.Name), StringComparer.Ordinal);
        // Removed product and category mappings are dropped. The rest are grouped into sector-id
        // lists per product or category.
        var productSectors = ks.ProductSectors.Values.Where(x => !x.Removed)
            .GroupBy(x => x.ProductId, StringComparer.Ordinal)
            .ToDictionary(g => g.Key, g => (IReadOnlyCollection<string>)g.Select(x => x.SectorId).ToList(), StringComparer.Ordinal);
        var categorySectors = ks.CategorySectors.Values.Where(x => !x.Removed)
            .GroupBy(x => x.CategoryId, StringComparer.Ordinal)
            .ToDictionary(g => g.Key, g => (IReadOnlyCollection<string>)g.Select(x => x.SectorId).ToList(), StringComparer.Ordinal);
        var prep = ks.ProductSettings.Values
            .ToDictionary(x => x.ProductId, x => x.PrepMinutes, StringComparer.Ordinal);
        KSettingsRow? settings = ks.SettingsRow;
        return new Belbeza.Core.Kitchen.KitchenRouting(sectors, productSectors, categorySectors,
            settings?.DefaultSectorId, prep, settings?.DefaultPrepMinutes);
    }

    /// <summary>
    /// Only the order overload also adds the order id to ctx.Accounts.
    /// </summary>
    private void KTouch(Ctx ctx, KOrderRow o) { o.ChangeVersion = ctx.KitchenStamp; _kitchen.Touch(_kitchen.Orders, o); ctx.Accounts.Add(o.Id); }
    private void KTouch(Ctx ctx, KItemRow i) { i.ChangeVersion = ctx.KitchenStamp; _kitchen.Touch(_kitchen.Items, i); }
    private void KTouch(Ctx ctx, KJobRow j) { j.ChangeVersion = ctx.KitchenStamp; _kitchen.Touch(_kitchen.Jobs, j); }

    /// <summary>Per-BusinessDate running counter: max(existing, stored) + 1, wrapping.</summary>
    private (int Number, string BusinessDate) NextKitchenNumber(DateTimeOffset at)
    {
        KitchenState ks = _kitchen;
        string day = KitchenTiming.SpDate(at);
        // This is the highest number already used by orders on that business date, or 0 when there
        // are none.
        int existing = ks.Orders.Values.Where(o => o.BusinessDate == day).Select(o => o.Number).DefaultIfEmpty(0).Max();
        KCountersRow ctr = ks.Counters["1"] ?? new KCountersRow();
        // When the stored counter date is later than this date, the counter is left untouched and
        // the number comes only from existing orders.
        if (ctr.BusinessDate.Length > 0 && string.CompareOrdinal(day, ctr.BusinessDate) < 0)
        {
            return (existing % ComandeiraMaxGrams + 1, day);
        }
        // On the same day the counter continues: last 41 and existing 40 give 42. On a new day,
        // with no orders yet, it restarts at 1. 99999 wraps to 1.
        int number = ((ctr.BusinessDate == day ? Math.Max(ctr.LastNumber, existing) : existing) % ComandeiraMaxGrams) + 1;
        ctr.BusinessDate = day;
        ctr.LastNumber = number;
        ks.Touch(ks.Counters, ctr);
        return (number, day);
    }

    /// <summary>One launch → route → a kitchen order (created or topped up) with its new items, enqueued.</summary>
    private void KitchenGenerate(Ctx ctx, string source, string launchKey, string? tableAccountId,
        string? tabAccountId, string label, int? number, string? waiter, List<KLine> lines, HubCatalogView catalog)
    {
        KitchenState ks = _kitchen;
        var routing = Routing();
        // Line-major order: a multi-sector product's destinations follow
        // sector position, then name, then id.
        var placed =
            new List<(KLine L, string SectorId, int Seq)>();
        // Lines with zero or negative quantity are never routed.
        foreach (KLine l in lines.Where(l => l.Quantity > 0m))
        {
            String? cat = catalog.Products.TryGetValue(l.ProductId, out var p) ? p.CategoryId : null;
            String? parent = cat is not null && catalog.CategoryParents.TryGetValue(cat, out var pp) ? pp : null;
            // Route takes product, category and parent category. Item1 is the list of sectors that
            // get a copy of the line, and Item2 becomes that copy's prep minutes.
            var sel = routing.Route(l.ProductId, cat, parent);
            foreach (string sec in sel.Item1)
            {
                placed.Add((l, sec, sel.Item2));
            }
        }
        // When no line reaches any sector, nothing is created or enqueued.
        if (placed.Count == 0) { return; }
        placed = placed.OrderBy(r => r.L.Ord).ThenBy(r => routing.Sectors[r.SectorId].Item1)
            .ThenBy(r => routing.Sectors[r.SectorId].Item2, StringComparer.Ordinal)
            .ThenBy(r => r.SectorId, StringComparer.Ordinal).ToList();
        // The order's prep is the longest prep among its placed lines.
        int prep = placed.Max(r => r.Seq);

        // The id is derived from source and launch key, so a repeated launch lands on the same
        // order.
        string orderId = KitchenIds.Order(source, launchKey);
        DateTimeOffset now = ctx.Now;
        KOrderRow? order = ks.Orders[orderId];
        // A new order takes the next day number. Its label is cut to 40 characters and its waiter
        // to 100, and it is due at now plus prep.
        if (order is null)
        {
            var (num, day) = NextKitchenNumber(now);
            order = new KOrderRow
            {
                Id = orderId, Number = num, BusinessDate = day, Source = source, LaunchKey = launchKey,
                TableAccountId = tableAccountId, TabAccountId = tabAccountId,
                Label = label.Length > 40 ? label[..40] : label, AccountNumber = number,
                WaiterName = Clip(waiter, 100), CreatedAt = now, PrepMinutes = prep,
                DueAt = now.AddMinutes(prep),
            };
            KTouch(ctx, order);
        }
        else if (prep > order.PrepMinutes) // a later launch raises the prep
        {
            order.PrepMinutes = prep;
            // The due time counts from creation, not from now: created 12:00 with prep 15, a later
            // launch needing 25 moves it to 12:25.
            order.DueAt = order.CreatedAt.AddMinutes(prep);
            KTouch(ctx, order);
        }

        List<KItemRow> existing = ks.ItemsOf(orderId).ToList();
        // New items continue after the highest existing line, so they never reuse a line number.
        int maxLine = existing.Count == 0 ? 0 : existing.Max(i => i.Line);
        var usedLines = existing.Select(i => i.Line).ToHashSet();
        var created = new List<KItemRow>();
        for (int n = 0; n < placed.Count; n++)
        {
            (KLine l, String sec, int seq) = placed[n];
            string itemId = KitchenIds.Item(orderId, l.Key, sec);
            int line = maxLine + n + 1;
            // An item id repeats for the same order, line key and sector, so a replayed launch
            // adds no duplicates.
            if (ks.Items.Rows.ContainsKey(itemId) || !usedLines.Add(line)) { continue; } // replay
            var it = new KItemRow
            {
                Id = itemId, OrderId = orderId, Line = line, SectorId = sec,
                ProductId = l.ProductId, SaleLine = l.SaleLine, TableItemId = l.TableItemId, TabItemId = l.TabItemId,
                ComboProductId = l.ComboProductId,
                Description = l.Description.Length > 200 ? l.Description[..200] : l.Description,
                Quantity = l.Quantity, Note = Clip(l.Note, 200), Pizza = l.Pizza?.DeepClone().AsObject(),
                ComboName = l.ComboName is { Length: > 200 } cn ? cn[..200] : l.ComboName,
                PrepMinutes = seq, CreatedAt = now,
            };
            KTouch(ctx, it);
            created.Add(it);
        }
        if (created.Count == 0) { return; } // replay — nothing new, nothing enqueued
        // Status is recomputed only when something was added, since new items reopen a done order.
        RefreshKitchenOrder(ctx, order);
        // The batch is tagged with the previous highest line: empty for the first batch, otherwise
        // for example "4".
        Enqueue(ctx, order, "order", maxLine == 0 ? "" : maxLine.ToString(System.Globalization.CultureInfo.InvariantCulture),
            [.. created.Select(i => (i, OrderItemPayload(i, i.Quantity)))]);
    }

    /// <summary>
    /// The item image for outbox replay. <paramref name="quantity"/> is the
    /// item's own quantity.
    /// </summary>
    private static JsonObject OrderItemPayload(KItemRow i, decimal quantity) => new()
    {
        ["id"] = i.Id, ["quantity"] = quantity,
        ["description"] = i.Description, ["note"] = i.Note, ["comboName"] = i.ComboName,
        ["pizza"] = i.Pizza?.DeepClone(),
    };

    /// <summary>Order status from items, canceled when every item is fully canceled.</summary>
    private void RefreshKitchenOrder(Ctx ctx, KOrderRow o)
    {
        List<KItemRow> items = _kitchen.ItemsOf(o.Id).ToList();
        // The order stays open while any item lacks ReadyAt.
        bool open = items.Any(i => i.ReadyAt is null);
        o.Status = open ? "open" : "done";
        // DoneAt keeps its first completion time and is cleared when new items reopen the order.
        o.DoneAt = open ? null : (o.DoneAt ?? ctx.Now);
        // An order with no items is never marked canceled.
        o.Canceled = items.Count > 0 && items.All(i => i.FullyCanceled);
        KTouch(ctx, o);
    }
}
