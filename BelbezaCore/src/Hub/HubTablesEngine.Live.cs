using System.Text.Json.Nodes;

namespace Belbeza.Core.Hub;

public sealed partial class HubTablesEngine
{
    /// <summary>
    /// The conditional table board: an unchanged, empty snapshot when nothing
    /// has changed since `version`, the full board otherwise.
    /// </summary>
    private HubTablesResponse Live(Ctx ctx, long? version)
    {
        ModuleState m = ctx.M;
        // A matching version returns empty accounts, areas and merged lists, but the settings are
        // still sent. A null version never matches, so it always gets the full board.
        if (version.HasValue && version.Value == m.Version)
            return Ok(new JsonObject
            {
                ["version"] = m.Version, ["changed"] = false, ["accounts"] = new JsonArray(),
                ["settings"] = SettingsJson(m), ["areas"] = new JsonArray(), ["merged"] = new JsonArray(),
            });
        // the board shows the active accounts the caller can see
        List<AccountRow> open = m.Accounts.Values
            .Where(a => a.Active && ctx.Visible(a)).ToList();
        return Ok(new JsonObject
        {
            ["version"] = m.Version, ["changed"] = true,
            ["accounts"] = new JsonArray(Summaries(ctx, open).Select(s => (JsonNode)s).ToArray()),
            ["settings"] = SettingsJson(m), ["areas"] = AreasJson(m),
            ["merged"] = MergedNumbersJson(m),
        });
    }

    private static long? ParseLiveQuery(string? query)
    {
        var q = QueryString.Parse(query);
        // Any key other than version rejects the query, rather than being ignored.
        foreach (string key in q.Keys)
            if (key != "version") throw Input.Invalid("", "invalid_query");
        // Leaving out version means "send the full board". A version that does not parse is an
        // error, not a null.
        if (!q.TryGetValue("version", out string? raw)) return null;
        long? version = QueryString.CoerceVersion(raw);
        return version ?? throw Input.Invalid("version", "invalid_query");
    }

    private static JsonObject SettingsJson(ModuleState m)
    {
        SettingsRow? r = m.SettingsRow;
        // These defaults apply when no settings row is stored: service on at 1000 bp, cover off,
        // 30 idle minutes.
        var o = new JsonObject
        {
            ["serviceEnabled"] = r?.ServiceEnabled ?? true,
            ["serviceBp"] = r?.ServiceBp ?? 1000,
            ["coverEnabled"] = r?.CoverEnabled ?? false,
            ["coverCents"] = r?.CoverCents ?? 0,
            ["idleMinutes"] = r?.IdleMinutes ?? 30,
        };
        if (m.IsTabs)
        {
            // The tab module's rules: daily_reset defaults ON, numbering
            // sequential|manual, pracaEnabled does not exist.
            o["dailyReset"] = r?.DailyReset ?? true;
            // Any stored value other than "manual" is reported as sequential.
            o["numbering"] = ManualNumbering(m) ? "manual" : "sequential";
        }
        else
        {
            // The tables module reports pracaEnabled, defaulting to on, in place of the tab-only
            // keys.
            o["pracaEnabled"] = r?.PracaEnabled ?? true;
        }
        return o;
    }

    /// <summary>True on the tabs module when its stored numbering mode is
    /// `manual`; the other module never reports manual numbering.</summary>
    internal static bool ManualNumbering(ModuleState m) =>
        m.IsTabs && m.SettingsRow?.Numbering == "manual";

    /// <summary>
    /// Deleted areas are left out. Ties on position are ordered by the start of the number range.
    /// </summary>
    private static JsonArray AreasJson(ModuleState m) =>
        new(m.Areas.Values.Where(a => a.DeletedAt == null)
            .OrderBy(a => a.Position).ThenBy(a => a.FromNumber)
            .Select(a => (JsonNode)new JsonObject
            {
                ["id"] = a.Id, ["name"] = a.Name, ["fromNumber"] = a.FromNumber,
                ["toNumber"] = a.ToNumber, ["position"] = a.Position,
            }).ToArray());

    private List<JsonObject> Summaries(Ctx ctx, IEnumerable<AccountRow> accounts)
    {
        var list = new List<JsonObject>();
        // The board order is stable, by table number and then account number, whatever order the
        // dictionary holds.
        foreach (AccountRow account in accounts.OrderBy(a => a.TableNumber).ThenBy(a => a.Number))
        {
            // Only these exception types fall back to the zeroed shape. Any other exception still
            // fails the whole board.
            try { list.Add(Summary(ctx, account)); }
            catch (Exception x) when (x is ArithmeticException or InvalidOperationException
                or NullReferenceException or KeyNotFoundException or ArgumentException)
            {
                // one garbled account does not blind the board — it gets a
                // fallback shape with zeroed amounts
                Fault?.Invoke(this, x);
                list.Add(new JsonObject
                {
                    ["id"] = account.Id, ["number"] = account.Number,
                    ["tableNumber"] = account.TableNumber, ["status"] = account.Status,
                    ["waiterId"] = account.WaiterId, ["waiterName"] = account.WaiterName,
                    ["people"] = account.People,
                    ["openedAt"] = Iso(account.OpenedAt), ["lastItemAt"] = Iso(account.LastItemAt),
                    ["statusAt"] = Iso(account.StatusAt), ["openQty"] = 0, ["dueCents"] = 0,
                    ["paidCents"] = 0, ["mine"] = account.WaiterId == ctx.Me,
                    ["waiters"] = new JsonArray(account.WaiterName), ["customerName"] = account.CustomerName,
                });
            }
        }
        return list;
    }

    private JsonObject Summary(Ctx ctx, AccountRow a)
    {
        ModuleState m = ctx.M;
        var itemsHere = m.Items.Values.Where(i => i.AccountId == a.Id).ToList();
        var (subtotal, itemQty, serviceBase) = OpenTotals(m, a.Id);

        // the charges and the recorded settlement of completed orders
        var completed = m.Orders.Values
            .Where(o => o.AccountId == a.Id && o.Status == "completed").ToList();
        int coverPaid = completed.Sum(o => o.CoverPeople);
        long chargedPaid = completed.Sum(o => o.TotalCents + o.ServiceCents + o.CoverCents);
        // This counts only completed-order payments drawn from a deposit, so credit already
        // applied is not subtracted from due a second time.
        long paidPaid = completed.Sum(o => m.Payments.Values
            .Where(p => p.OrderId == o.Id && p.DepositId != null).Sum(p => p.AmountCents));
        long creditCents = m.Deposits.Values.Where(d => d.AccountId == a.Id).Sum(d => d.AmountCents);

        long serviceCents = Service(a, serviceBase);
        // Due is the open subtotal plus service, plus cover for people not yet charged, minus
        // deposit credit not yet spent on completed orders. For example, 5000 + 500 + (3−1)·300 −
        // (2000−500) gives 4600. A negative due is passed through as is.
        long due = subtotal + serviceCents
                        + Math.Max(a.CoverPeople - coverPaid, 0) * a.CoverCents
                        - (creditCents - paidPaid);

        // The waiters of the account — its own waiter first, then the others
        // that rang items on it, by the first item of each.
        var orderedWaiters = itemsHere.GroupBy(i => i.WaiterName, StringComparer.Ordinal)
            .Select(g => (Name: g.Key, First: g.Min(i => i.CreatedAt)))
            .OrderBy(x => x.First).Select(x => x.Name);
        // The account's own waiter always comes first, even with no items. Others are matched by
        // ordinal name, so names that differ only in case are listed separately.
        var waiters = new JsonArray(new[] { a.WaiterName }
            .Concat(orderedWaiters.Where(n => n != a.WaiterName))
            .Select(n => (JsonNode)n).ToArray());

        var o = new JsonObject
        {
            ["id"] = a.Id, ["number"] = a.Number, ["tableNumber"] = a.TableNumber,
            ["status"] = a.Status, ["waiterId"] = a.WaiterId, ["waiterName"] = a.WaiterName,
            ["people"] = a.People, ["openedAt"] = Iso(a.OpenedAt),
            ["lastItemAt"] = Iso(a.LastItemAt), ["statusAt"] = Iso(a.StatusAt),
            ["openQty"] = (double)itemQty, ["dueCents"] = due,
            ["paidCents"] = chargedPaid + creditCents - paidPaid,
            ["mine"] = a.WaiterId == ctx.Me, ["waiters"] = waiters,
            ["customerName"] = a.CustomerName,
        };
        if (m.IsTabs)
        {
            // The tab module's own fields: the linked table and the
            // individual flag.
            (string TableId, int TableNumber)? link = a.LinkedTableId is { } linkId
                ? LinkedTable(linkId)
                : null;
            o["link"] = link is { } l ? new JsonObject { ["tableId"] = l.TableId, ["tableNumber"] = l.TableNumber } : null;
            // A null Individual flag is reported as false.
            o["individual"] = a.Individual == true;
        }
        else
        {
            // On the tables module, each account lists its active linked tabs in place of a single
            // link.
            o["linkedTabs"] = ActiveLinks(a.Id);
        }
        return o;
    }

    /// <summary>The id and number of a linked table — taken from the tables
    /// module when it is loaded and holds it, from the tabs module's link
    /// snapshot otherwise.</summary>
    private (string TableId, int TableNumber)? LinkedTable(string tableId)
    {
        // A loaded tables module wins over the tab module's link snapshot. A table found in
        // neither gives a null link.
        if (_tables.Loaded && _tables.Accounts[tableId] is { } tab)
            return (tab.Id, tab.TableNumber);
        return _tabs.LinkedTables[tableId] is { } snap ? (snap.Id, snap.TableNumber) : null;
    }
}
