/*
 * Turns the hub's in-memory module state into the JSON bodies the Hub endpoints return, and checks
 * the query strings of two read endpoints. LoadAccount is the main path. It checks that the
 * account is visible to the caller, then walks the account's items in creation order to build two
 * views at once: every launched line, and active lines merged into groups by GroupKey. After that
 * it attaches events, deposits, sales orders, merged tables and the amount due. The other methods
 * serialise waiters, stations with their routes, and kitchen tickets, and the query parsers reject
 * unknown keys before they read any value.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Belbeza.Core.Hub;

/// <summary>
/// The Hub contract's JSON, by hand, key by key. There is deliberately no
/// serializer, an attribute or a naming policy here: clients already in
/// the field read these exact key names and money is integer cents everywhere.
/// Keeping it explicit is what makes that contract visible when a field moves.
/// </summary>
public sealed partial class HubTablesEngine
{
    private JsonObject LoadAccount(Ctx ctx, string id)
    {
        var m = ctx.M;
        var account = m.Accounts[id];
        // An account the caller can't see gets the same 404 as one that doesn't exist, so the two
        // cases look alike from outside.
        if (account == null || !ctx.Visible(account))
            throw new HubTablesException(404, "not_found");
        var body = Summary(ctx, account);
        // This ordering fixes the order of the launches array and also the order in which groups
        // first appear.
        var items = m.Items.Values.Where(i => i.AccountId == id)
            .OrderBy(i => i.CreatedAt).ThenBy(i => i.Line).ToList();
        var groups = new List<JsonObject>();
        // The tuple holds running sums per group key: active quantity, paid quantity, open
        // quantity, open value in cents, total value of the active quantity, and discounts. It is
        // a value tuple, so the copy must be written back after each update, while G is a shared
        // JsonObject that is changed in place.
        var dictionary = new Dictionary<string, (JsonObject G, decimal Q, decimal Paid, decimal Open, long Cents, long Roll, long Disc)>(StringComparer.Ordinal);
        var order = new List<string>();
        // Group keys whose items came from different origins; their origin fields are blanked.
        var mixedOrigin = new HashSet<string>(StringComparer.Ordinal);
        var launches = new JsonArray();
        foreach (var i in items)
        {
            var key = GroupKey(i);
            launches.Add(new JsonObject
            {
                ["id"] = i.Id,
                ["productId"] = i.ProductId,
                ["description"] = i.Description,
                ["kind"] = i.Kind,
                ["quantity"] = (double)i.Quantity,               // "2.5" rather than "2.500"
                ["unitPriceCents"] = i.UnitPriceCents,
                ["promoCents"] = i.PromoCents,
                ["note"] = i.Note,
                ["waiterId"] = i.WaiterId,
                ["waiterName"] = i.WaiterName,
                ["launchedByName"] = (i.LaunchedBy != null && i.LaunchedBy != i.WaiterId) ? i.LaunchedByName : null,
                ["createdAt"] = Iso(i.CreatedAt),
                ["canceledQty"] = (double)i.CanceledQty,
                ["movedQty"] = (double)i.MovedQty,
                ["paidQty"] = (double)i.PaidQty,
                ["openQty"] = (double)i.Open,
                ["key"] = key,
                ["serviceExempt"] = i.ServiceExempt,
                ["discountCents"] = i.DiscountCents,
                ["discountByName"] = i.DiscountCents > 0 ? i.DiscountByName : null,
                ["originNumber"] = i.OriginNumber,
                ["originModule"] = i.OriginModule,
            });
            // Takes back the object that was just added so the optional pizza composition can be
            // attached under its computed key.
            var launch = (JsonObject)launches[launches.Count - 1]!;
            if (i.Pizza != null) launch[ComposedKey(i.Pizza)] = i.Pizza.DeepClone();
            // Canceled and moved quantity leave a line in launches but out of the groups. For
            // example, quantity 3 with 1 canceled and 2 moved gives 0, so the line is skipped
            // here.
            var active = i.Quantity - i.CanceledQty - i.MovedQty;
            if (active <= 0) continue;
            // The first active item of a key creates the group and supplies its description and
            // kind. Product, price, promotion and service exemption are part of the key, so every
            // later item agrees on those.
            if (!dictionary.TryGetValue(key, out var acc))
            {
                acc = (new JsonObject
                {
                    ["key"] = key,
                    ["productId"] = i.ProductId,
                    ["description"] = i.Description,
                    ["kind"] = i.Kind,
                    ["unitPriceCents"] = i.UnitPriceCents,
                }, 0m, 0m, 0m, 0L, 0L, 0L);
                if (i.Pizza != null) acc.G[ComposedKey(i.Pizza)] = i.Pizza.DeepClone();
                acc.G["serviceExempt"] = i.ServiceExempt;
                acc.G["originNumber"] = i.OriginNumber;
                acc.G["originModule"] = i.OriginModule;
                acc.G["itemIds"] = new JsonArray();
                order.Add(key);
            }
            else if (acc.G["originNumber"]?.GetValue<int>() != i.OriginNumber
                     || acc.G["originModule"]?.GetValue<string>() != i.OriginModule)
                mixedOrigin.Add(key);
            // This runs for every item, not only the one that first differs, so a key that is
            // already marked mixed keeps null origin fields.
            if (mixedOrigin.Contains(key))
            {
                acc.G["originNumber"] = null;
                acc.G["originModule"] = null;
            }
            acc.G["itemIds"]!.AsArray().Add(i.Id);
            // Quantities are kept to three decimal places. For example, 1.2 + 0.3333 gives 1.533.
            acc.Q = Round3(acc.Q + active);
            acc.Paid = Round3(acc.Paid + i.PaidQty);
            acc.Open = Round3(acc.Open + i.Open);
            // openCents prices only the open part of each line, and totalCents prices all of its
            // active quantity. Each subtracts the promotion for that same quantity.
            acc.Cents += LineGross(i.Open, i.UnitPriceCents) - i.PromoOf(i.Open);
            acc.Roll += LineGross(active, i.UnitPriceCents) - i.PromoOf(active);
            acc.Disc += i.DiscountCents;
            dictionary[key] = acc;
        }
        // Walks the recorded key order rather than the dictionary, so groups come out in order of
        // first appearance.
        foreach (var k in order)
        {
            var (g, q, paid, open, cents, roll, disc) = dictionary[k];
            g["quantity"] = (double)q;
            g["paidQty"] = (double)paid;
            g["openQty"] = (double)open;
            g["openCents"] = cents;
            g["totalCents"] = roll;
            g["discountCents"] = disc;
            groups.Add(g);
        }
        var ev = m.Events.Values.Where(e => e.AccountId == id).OrderBy(e => e.CreatedAt)
            .Select(e => (JsonNode)new JsonObject
            {
                // The description is looked up from the item and is null when the item is no
                // longer present.
                ["kind"] = e.Kind,
                ["itemId"] = e.ItemId,
                ["description"] = m.Items[e.ItemId]?.Description,
                ["quantity"] = (double)e.Quantity,
                ["reason"] = e.Reason,
                ["toTableNumber"] = e.ToAccount is { } to && m.Accounts[to] is { } ta && ctx.Visible(ta) ? ta.TableNumber : null,
                // Is the destination still ours to see.
                ["createdAt"] = Iso(e.CreatedAt),
                ["createdByName"] = e.CreatedByName,
            }).ToArray();
        // For example, a 5000-cent deposit with 1200 cents already used reports leftCents 3800.
        var deps = m.Deposits.Values.Where(d => d.AccountId == id).OrderBy(d => d.CreatedAt)
            .Select(d => (JsonNode)new JsonObject
            {
                ["id"] = d.Id,
                ["method"] = d.Method,
                ["methodName"] = d.MethodName,
                ["amountCents"] = d.AmountCents,
                ["leftCents"] = d.AmountCents - DepositUsed(m, d.Id),
                ["createdAt"] = Iso(d.CreatedAt),
                ["createdByName"] = d.CreatedByName,
            }).ToArray();
        // Sales orders for the account, oldest first, emitted under the key held by SalesModule.
        var orders = m.Orders.Values.Where(x => x.AccountId == id).OrderBy(x => x.CreatedAt)
            .Select(x => (JsonNode)new JsonObject
            {
                ["id"] = x.Id,
                ["number"] = x.Number,
                ["status"] = x.Status,
                ["totalCents"] = x.TotalCents,
                ["serviceCents"] = x.ServiceCents,
                ["coverCents"] = x.CoverCents,
                ["createdAt"] = Iso(x.CreatedAt),
                ["sellerName"] = x.SellerName,
            }).ToArray();
        body["serviceEnabled"] = account.ServiceEnabled;
        body["serviceBp"] = account.ServiceBp;
        body["coverCents"] = account.CoverCents;
        body["coverPeople"] = account.CoverPeople;
        // An open account sends closedAt as null.
        body["closedAt"] = account.ClosedAt is null ? null : Iso(account.ClosedAt.Value);
        body["cancelReason"] = account.CancelReason;
        body["version"] = account.Version;
        body["due"] = DueJson(Due(m, account));
        body["groups"] = new JsonArray(groups.Select(g => (JsonNode)g).ToArray());
        body["launches"] = launches;
        body["events"] = new JsonArray(ev);
        body["deposits"] = new JsonArray(deps);
        body[HubTablesEngine.SalesModule] = new JsonArray(orders);
        body["mergedFrom"] = new JsonArray(MergedFrom(m, id).Select(x => (JsonNode)new JsonObject
        {
            ["accountId"] = x.Id,
            ["number"] = x.TableNumber,
        }).ToArray());
        // Outside the Tabs module, a table lists the tabs linked to it.
        if (!m.IsTabs) body["linkedTabList"] = LinkedTabList(id);
        return body;
    }

    // The active tabs linked to a table, read from the Tabs module's state,
    // each with what it still owes.
    private JsonArray LinkedTabList(string tableId)
    {
        return new JsonArray(_tabs.Accounts.Values.Where(t => t.LinkedTableId == tableId && t.Active)
            .OrderBy(t => t.TableNumber)
            .Select(t =>
            {
                // Each tab is priced against the Tabs state in _tabs, not against the table's own
                // module state.
                var (items, _, serviceable) = OpenTotals(_tabs, t.Id);
                // Covers already charged are the CoverPeople summed over completed orders.
                var paid = _tabs.Orders.Values.Where(o => o.AccountId == t.Id && o.Status == "completed")
                    .Sum(o => o.CoverPeople);
                // For example, with items 10000, service 1000, CoverPeople 4 with 3 already
                // charged at 1500 each, and 2000 of deposit left, the due is 10000 + 1000 + 1500 −
                // 2000 = 10500. The Max stops overcharged covers from going negative.
                var due = items + Service(t, serviceable) + Math.Max(t.CoverPeople - paid, 0) * t.CoverCents
                          - DepositsLeft(_tabs, t.Id);
                return (JsonNode)new JsonObject
                {
                    ["id"] = t.Id,
                    ["number"] = t.TableNumber,
                    ["status"] = t.Status,
                    ["waiterName"] = t.WaiterName,
                    ["people"] = t.People,
                    ["individual"] = t.Individual ?? false,
                    ["dueCents"] = due,   // whole-tab due
                };
            }).ToArray());
    }

    internal static string GroupKey(ItemRow l)
    {
        // For example, product p1 at 1250 cents with no promotion, not separate but
        // service-exempt, gives the key "p1:1250::x". A separate line appends its own id, so it
        // never merges with another line. The invariant culture keeps the price digits the same on
        // every machine.
        var k = $"{l.ProductId}:{l.UnitPriceCents.ToString(CultureInfo.InvariantCulture)}:{l.PromotionId ?? ""}"
                + (l.Separate ? ":" + l.Id : "");
        return l.ServiceExempt ? k + ":x" : k;
    }

    /// <summary>
    /// Rounds half away from zero at the thousandth: 0.0005 becomes 0.001 and −0.0005 becomes
    /// −0.001.
    /// </summary>
    private static decimal Round3(decimal v) => Math.Round(v * 1000m, MidpointRounding.AwayFromZero) / 1000m;

    private JsonArray WaitersJson(Ctx ctx)
    {
        // Roster logins indexed by user id, used to attach a login to each waiter.
        var logins = Roster.Members.ToDictionary(x => x.UserId, x => x.Login, StringComparer.Ordinal);
        return new JsonArray(Waiters(ctx).Select(w => (JsonNode)new JsonObject
        {
            ["userId"] = w.UserId,
            ["name"] = w.Name,
            ["role"] = w.Role,
            ["login"] = logins.GetValueOrDefault(w.UserId) is { Length: > 0 } l ? l.Trim().ToLowerInvariant() : null,
        }).ToArray());
    }

    private static JsonArray StationsJson(ModuleState m, HubCatalogView catalog)
    {
        // Deleted stations are left out. The rest are sorted by position, with ordinal name order
        // breaking ties.
        return new JsonArray(m.Stations.Values.Where(s => s.DeletedAt is null).OrderBy(s => s.Position).ThenBy(s => s.Name, StringComparer.Ordinal)
            .Select(s => (JsonNode)new JsonObject
            {
                ["id"] = s.Id,
                ["name"] = s.Name,
                ["position"] = s.Position,
                ["routes"] = new JsonArray(m.Routes.Values.Where(r => r.StationId == s.Id && !r.Removed)
                    .Select(r => new
                    {
                        r.TargetKind,
                        r.TargetId,
                        Name = r.TargetKind == "product"
                            ? (catalog.Products.GetValueOrDefault(r.TargetId)?.Description)
                            : (catalog.CategoryNames?.GetValueOrDefault(r.TargetId)),
                    })
                    .Where(x => x.Name != null)                                // the foreign check, on read
                    .OrderBy(x => x.TargetKind, StringComparer.Ordinal).ThenBy(x => x.Name, StringComparer.Ordinal)
                    .Select(x => (JsonNode)new JsonObject
                    {
                        ["targetKind"] = x.TargetKind,
                        ["targetId"] = x.TargetId,
                        ["name"] = x.Name,
                    }).ToArray()),
            }).ToArray());
    }

    // --- reads ----------------------------------------------------------

    private static string ParseResolveQuery(string query)
    {
        // Any key other than login is rejected. A login that is missing, or blank after trimming,
        // fails the 1–254 length check.
        var q = QueryString.Parse(query);
        foreach (var k in q.Keys)
            if (k != "login") throw Input.Invalid("", "invalid_query");
        var login = q.GetValueOrDefault("login")?.Trim() ?? "";
        if (login.Length is < 1 or > 254) throw Input.Invalid("login", "invalid_query");
        return login;
    }

    // Only roster members who are waiters match, by login first and then by
    // email, ignoring case. No match is the dedicated waiter_not_found.
    private JsonObject ResolveWaiter(Ctx ctx, string login)
    {
        var waiters = Waiters(ctx).Select(w => w.UserId).ToHashSet(StringComparer.Ordinal);
        // When two waiters share a login, roster order decides which one matches. The email is
        // tried only when no login matches.
        var match = Roster.Members.FirstOrDefault(x => waiters.Contains(x.UserId) && string.Equals(x.Login?.Trim(), login, StringComparison.OrdinalIgnoreCase));
        match ??= Roster.Members.FirstOrDefault(x => waiters.Contains(x.UserId) && string.Equals(x.Email?.Trim(), login, StringComparison.OrdinalIgnoreCase));
        if (match is null) throw new HubTablesException(404, "waiter_not_found");
        return new JsonObject { ["userId"] = match.UserId, ["name"] = HubActor.UserName(match) };
    }

    private static (string? station, bool done) ParseTicketsQuery(string query)
    {
        var q = QueryString.Parse(query);
        foreach (var k in q.Keys)
            if (k != "stationId" && k != "done") throw Input.Invalid("", "invalid_query");
        string? station = null;
        if (q.TryGetValue("stationId", out var sid))
        {
            // A stationId must match UuidPattern. When it is absent, tickets from all stations are
            // listed.
            if (!UuidPattern().IsMatch(sid)) throw Input.Invalid("stationId", "invalid_query");
            station = sid;
        }
        // done defaults to "0", and only "0" or "1" is accepted.
        var done = q.GetValueOrDefault("done", "0");
        if (done != "0" && done != "1") throw Input.Invalid("done", "invalid_query");
        return (station, done == "1");
    }

    // --- tickets --------------------------------------------------------

    private JsonArray TicketsJson(ModuleState m, string? station, bool done)
    {
        var now = _now();
        // Open tickets are those with no DoneAt. Done tickets are those finished within the last
        // 12 hours, so at 20:00 the earliest included is one done at 08:00.
        var rows = m.Tickets.Values.Where(t => station == null || t.StationId == station)
            .Where(t => done ? t.DoneAt is { } at && at >= now.AddHours(-12)
                             : t.DoneAt is null);
        // Done tickets are listed newest first and open tickets oldest first. Because the cap of
        // 200 applies after ordering, it keeps the most recent done tickets and the oldest open
        // ones.
        rows = done
            ? rows.OrderByDescending(t => t.CreatedAt).ThenByDescending(t => t.Number)
            : rows.OrderBy(t => t.CreatedAt).ThenBy(t => t.Number);
        return new JsonArray(rows.Take(200).Select(t => (JsonNode)TicketJson(m, t)).ToArray());
    }
}
