/*
 * Turns kitchen tickets and composed menu lines (a single pizza or a COMBO) into JSON, and checks
 * composed lines before they become account rows. PizzaRows checks module access, catalog and
 * device, then quotes the input through PizzaPricing. A failed quote raises the menu's invalid
 * code through PizzaInvalid, and a price that differs from the client's raises a 409. Combo quotes
 * expand into one row per combo line, all sharing a group id. Each row's composition is built by
 * PizzaJson or ProductJson and then marked by Tag.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Hub;

public sealed partial class HubTablesEngine : IDisposable
{
    /// <summary>
    /// The pizza composition is deep-cloned because a JsonNode can have only one parent, and
    /// attaching the row's own node here would throw InvalidOperationException.
    /// </summary>
    private static JsonObject TicketLineJson(TicketLineRow l)
    {
        var o = new JsonObject {
            ["description"] = l.Description, ["quantity"] = (double)l.Quantity, ["note"] = l.Note };
        if (l.Pizza is { } pizza) o["pizza"] = pizza.DeepClone();
        return o;
    }

    /// <summary>
    /// When the station entry or its name is null, stationName becomes an empty string. The three
    /// timestamps are formatted through Iso.
    /// </summary>
    private static JsonObject TicketJson(ModuleState m, TicketRow t) => new(){
        ["id"] = t.Id, ["number"] = t.Number, ["stationId"] = t.StationId,
        ["stationName"] = m.Stations[t.StationId]?.Name ?? "",
        ["tableNumber"] = t.TableNumber, ["waiterName"] = t.WaiterName, ["kind"] = t.Kind,
        ["lines"] = new JsonArray(t.Lines.Select(TicketLineJson).ToArray()),
        ["createdAt"] = Iso(t.CreatedAt), ["claimedAt"] = Iso(t.ClaimedAt), ["doneAt"] = Iso(t.DoneAt)};

    private static readonly TimeSpan KitchenKeep = TimeSpan.FromDays(3);

    /// <summary>
    /// Static and settable, so a change applies to every engine in the process.
    /// </summary>
    public static TimeSpan GateTimeout { get; set; } = TimeSpan.FromSeconds(15);

    /// <summary>
    /// Each verb lists the statuses it may start from and the status it leads to. For example,
    /// "close" moves open or prebill to closed, and "unlock" returns prebill or closed to open.
    /// </summary>
    internal static readonly (string Verb, string[] From, string To)[] StatusRoutes =
        [("prebill", ["open"], "prebill"), ("close", ["open", "prebill"], "closed"), ("unlock", ["prebill", "closed"], "open")];

    private static readonly string[] CardMethods = ["pix", "debit", "credit_card"];
    private static readonly string[] CashOpModules = ["tables", "tabs", "cash"];

    public static readonly string[] Modules = ["tables", "tabs"];

    /// <summary>
    /// The match is an ordinal prefix check, so "combo_x" picks ComboInvalidCode and any other
    /// reason picks InvalidCode. The menu defaults to ComposedLine.Pizza, and the status is always
    /// 400.
    /// </summary>
    private static HubTablesException PizzaInvalid(string reason, int line, ComposedLine? menu = null)
    {
        var m = menu ?? ComposedLine.Pizza;
        return new HubTablesException(400, reason.StartsWith("combo", StringComparison.Ordinal) ? m.ComboInvalidCode : m.InvalidCode, new JsonObject {
            ["reason"] = reason, ["message"] = PizzaPricing.Message(reason, m), ["line"] = line });
    }

    /// <summary>El rol de un ítem según su composición: la marca de línea, o pizza cuando no la hay.</summary>
    internal static string ComposedKey(JsonObject composition) =>
        ComposedLine.MarkedOf(composition["line"] is JsonValue v && v.TryGetValue<string>(out var k) ? k : null)?.Key ?? "pizza";

    /// <summary>Una línea compuesta -- pizza suelta o COMBO -- a sus filas de cuenta con su composición, cotizada contra el catálogo.</summary>
    private List<PizzaLaunchRow> PizzaRows(Ctx ctx, LaunchItemInput x, int line, HubCatalogView catalog)
    {
        // Checks run in a fixed order: module access, then the catalog menu (a null menu also
        // reports module_inactive), then the device's permission.
        var menu = x.Line;
        if (!HasAccess(menu.Module)) throw new HubTablesException(403, "module_inactive", null);
        var cat = catalog.Menu(menu) ?? throw new HubTablesException(403, "module_inactive", null);
        if (!DeviceAllows(ctx.Actor, menu.Module)) throw new HubTablesException(403, "module_disabled_on_device", null);
        var rows = new List<PizzaLaunchRow>();
        switch (x)
        {
            // Input that carries Pizza is quoted as a single pizza, and any other input is handled
            // as a combo.
            case { Pizza: { } input }:
                var solo = PizzaPricing.Quote(cat, input, menu);
                if (!solo.Ok) throw PizzaInvalid(solo.Reason, line, menu);
                var quote = solo.Value!;
                // The server quote wins. If the client sent 4500 and the quote is 4800, this
                // raises a 409 whose body carries unitPriceCents 4800.
                if (quote.UnitPriceCents != x.UnitPriceCents)
                    throw new HubTablesException(409, menu.PriceChangedCode, new JsonObject {
                        ["line"] = line, ["unitPriceCents"] = quote.UnitPriceCents });
                // A single pizza keeps the client's id and quantity.
                rows.Add(new(x.Id, quote.ProductId, x.Quantity, quote.UnitPriceCents, quote.Description,
                    Tag(PizzaJson(cat, input, quote, null, null, null), menu)));
                break;

            default:
                var comboInput = x.Combo!;
                var co = PizzaPricing.QuoteCombo(cat, comboInput, menu);
                if (!co.Ok) throw PizzaInvalid(co.Reason, line, menu);
                var combo = co.Value!;
                if (combo.TotalCents != x.TotalCents)
                    throw new HubTablesException(409, menu.PriceChangedCode, new JsonObject {
                        ["line"] = line, ["totalCents"] = combo.TotalCents });
                // Ids sent by the client must match the combo lines one to one and be distinct.
                // With 3 lines, [a, b, a] or [a, b] gives 400 invalid_body on field items.
                if (x.Ids is { } sent
                    && (sent.Count != combo.Lines.Count || sent.Distinct(StringComparer.Ordinal).Count() != sent.Count))
                    throw new HubTablesException(400, "invalid_body", new JsonObject { ["field"] = "items", ["line"] = line });
                // Without client ids, each combo line gets a fresh Uuid7 taken at ctx.Now.
                var ids = x.Ids ?? combo.Lines.Select(_ => Uuid7.New(ctx.Now)).ToList();
                // The first line's id doubles as comboGroup for every row of the combo.
                var groupId = ids[0];
                for (var j = 0; j < combo.Lines.Count; j++)
                {
                    var q = combo.Lines[j];
                    if (q.Pizza is { } pq)
                    {
                        // Each quoted pizza slot needs a matching input slot, otherwise First
                        // throws InvalidOperationException.
                        var pin = comboInput.Pizzas.First(p => p.Slot == q.Slot).Pizza;
                        // Pizzas inside a combo always count as quantity 1.
                        rows.Add(new(ids[j], pq.ProductId, 1m, q.UnitPriceCents, pq.Description,
                            Tag(PizzaJson(cat, pin, pq, combo, groupId, q.Slot), menu)));
                    }
                    else
                    {
                        var comp = Tag(ProductJson(combo, groupId, q.Slot, q.UnitPriceCents), menu);
                        // Non-pizza combo items default to quantity 1 and an empty description.
                        rows.Add(new(ids[j], q.ProductId, q.Quantity ?? 1, q.UnitPriceCents, q.Description ?? "", comp));
                    }
                }
                break;
        }
        return rows;
    }

    /// <summary>La composición de un ítem lleva su rol cuando el rol lo marca; la pizza, no.</summary>
    private static JsonObject Tag(JsonObject composition, ComposedLine line)
    {
        // Tag changes the object in place and returns it. Unmarked lines carry no "line" key, so
        // ComposedKey reads them back as "pizza".
        if (line.IsMarked) composition["line"] = line.Key;
        return composition;
    }

    /// <summary>Composición de una pizza -- suelta (combo null) o de un COMBO con sus 4 perillas.</summary>
    private static JsonObject PizzaJson(PizzaCatalog menu, PizzaInput input, PizzaQuote q, PizzaComboQuote? combo, string? group, int? slot)
    {
        var flavors = new JsonArray();
        foreach (var f in q.Flavors)
        {
            // kind se saca del catálogo; sin sabor en el catálogo, salado.
            var kind = menu.Flavors.FirstOrDefault(x => x.Id == f.FlavorId)?.Kind ?? "savory";
            flavors.Add(new JsonObject { ["flavorId"] = f.FlavorId, ["name"] = f.Name, ["kind"] = kind,
                ["fraction"] = f.Fraction, ["priceCents"] = f.PriceCents });
        }
        var extras = new JsonArray();
        foreach (var e in q.Extras)
            extras.Add(new JsonObject { ["fractionIndex"] = e.FractionIndex, ["ingredientId"] = e.IngredientId, ["name"] = e.Name, ["priceCents"] = e.PriceCents });
        var removals = new JsonArray();
        foreach (var r in q.Removals)
            removals.Add(new JsonObject { ["fractionIndex"] = r.FractionIndex, ["ingredientId"] = r.IngredientId, ["name"] = r.Name });
        // Crust and dough are null unless the input asked for one and the quote resolved it.
        // listPriceCents is the quoted unit price, and the combo fields stay null for a single
        // pizza.
        return new JsonObject {
            ["kind"] = "pizza", ["sizeId"] = q.SizeId, ["sizeName"] = q.SizeName, ["flavors"] = flavors,
            ["crust"] = input.CrustId is null || q.Crust is null ? null
                : new JsonObject { ["id"] = q.Crust.Id, ["name"] = q.Crust.Name, ["priceCents"] = q.CrustCents },
            ["dough"] = input.DoughId is null || q.Dough is null ? null
                : new JsonObject { ["id"] = q.Dough.Id, ["name"] = q.Dough.Name, ["priceCents"] = q.DoughCents },
            ["extras"] = extras, ["removals"] = removals, ["priceRule"] = q.PriceRule,
            ["listPriceCents"] = q.UnitPriceCents, ["flavorsCents"] = q.FlavorsCents,
            ["comboId"] = combo?.ComboId, ["comboName"] = combo?.Name, ["comboGroup"] = group, ["comboSlot"] = slot,
            ["note"] = input.Note,
        };
    }

    /// <summary>La forma genérica del ítem de COMBO no-pizza: combo + slot, con los campos de pizza vacíos.</summary>
    private static JsonObject ProductJson(PizzaComboQuote combo, string group, int slot, long price) => new(){
        ["kind"] = "product", ["sizeId"] = null, ["sizeName"] = null, ["flavors"] = new JsonArray(),
        ["crust"] = null, ["dough"] = null, ["extras"] = new JsonArray(), ["removals"] = new JsonArray(),
        ["priceRule"] = null, ["listPriceCents"] = price, ["flavorsCents"] = 0,
        ["comboId"] = combo.ComboId, ["comboName"] = combo.Name, ["comboGroup"] = group, ["comboSlot"] = slot, ["note"] = null };

    /// <summary>
    /// A missing property, or one that is not an array, yields an empty sequence instead of
    /// failing.
    /// </summary>
    private static IEnumerable<JsonElement> ArrayOf(string name, ref ReqParser parser) =>
        parser.root.TryGetProperty(name, out var p) && p.ValueKind == JsonValueKind.Array ? p.EnumerateArray() : [];
    /// <summary>
    /// Returns null when the key is absent or its value is not a JSON string.
    /// </summary>
    internal static string? StringOf(JsonObject o, string k) => o[k] is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;
    /// <summary>
    /// Uses case-insensitive ordinal matching, and any non-string node gives false.
    /// </summary>
    internal static bool ContainsText(JsonNode? v, string t) => v is JsonValue jv && jv.TryGetValue<string>(out var s) && s.Contains(t, StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// Every done row must hold key k as a value readable as long, otherwise GetValue throws.
    /// </summary>
    private static long SumDone(string k, ref Tally tally) => tally.done.Sum(r => r[k]!.GetValue<long>());

    /// <summary>
    /// Being a record, KLine compares by its fields, but Pizza is a JsonObject and compares by
    /// reference.
    /// </summary>
    private sealed record KLine(int Ord, string Key, string ProductId, string Description, decimal Quantity, string? Note,
        JsonObject? Pizza, string? ComboName, string? ComboProductId, string? TableItemId, string? TabItemId, int? SaleLine);
}
