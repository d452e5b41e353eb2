using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Hub;

/// <summary>Leitor dum corpo da nuvem: a raiz de onde as listas são lidas.</summary>
internal readonly record struct ReqParser(JsonElement root);

/// <summary>Contagem das linhas já feitas dum fechamento.</summary>
internal readonly record struct Tally(List<JsonObject> done);

internal static class HubModuleLevel
{
    /// <summary>The level from which a member serves tables: a waiter launches, so writes.</summary>
    public const int Waiter = 2;
}

/// <summary>A passagem serial das escritas de um lado (a própria central, ou os outros aparelhos)
/// pela fila de impressão da cozinha.</summary>
internal sealed class KsPass
{
    public SemaphoreSlim Gate { get; } = new(1, 1);
}

public sealed partial class HubTablesEngine
{
    /// <summary>A module's snapshot from the cloud becomes its state, here and on disk. Rows tied to
    /// writes not yet sent (their id, account or order among the pending ones) keep the local copy,
    /// so a snapshot never undoes what the hub did offline.</summary>
    public void ApplySnapshot(string module, string json)
    {
        using var doc = JsonDocument.Parse(json);
        var m = State(module);
        Enter();
        try
        {
            var held = _db.PendingAccounts(module);
            var keep = held.Count == 0 ? [] : m.AllRows().Where(r => Held(held, r.Id, r.Json)).ToList();
            m.LoadSnapshot(doc.RootElement);
            var byName = m.Tables.ToDictionary(t => t.Name, StringComparer.Ordinal);
            foreach (var (table, id, row) in keep) byName[table].Load(id, row);
            _db.ReplaceTablesRows(module, m.AllRows().Select(r => (r.Table, r.Id, (string?)r.Json)).ToList(),
                m.Version, m.CloudVersion, _now().ToUnixTimeMilliseconds());
            m.Dirty.Clear();
        }
        catch { m.LoadFrom(_db); throw; }
        finally { _gate.Release(); }

        static bool Held(IReadOnlySet<string> held, string id, string row)
        {
            if (held.Contains(id)) return true;
            using var r = JsonDocument.Parse(row);
            return r.RootElement.ValueKind == JsonValueKind.Object
                && (r.RootElement.TryGetProperty("account_id", out var a) && a.ValueKind == JsonValueKind.String && held.Contains(a.GetString()!)
                    || r.RootElement.TryGetProperty("order_id", out var o) && o.ValueKind == JsonValueKind.String && held.Contains(o.GetString()!));
        }
    }

    /// <summary>The module was turned off in the cloud: its state leaves the hub.</summary>
    public void ClearModule(string module)
    {
        Enter();
        try { State(module).Clear(); _db.ClearTablesRows(module); }
        finally { _gate.Release(); }
    }

    /// <summary>Every write: the check and the write under the gate, then the changed rows of every
    /// module and the write's own operation in ONE database transaction, then <see cref="OpAppended"/> and, when it
    /// queued print jobs, <see cref="KitchenJobsQueued"/>.
    /// A failure puts the memory image back as it is on disk.</summary>
    private async Task<HubTablesResponse> CommitAsync(HubActor actor, ModuleState m, Route r, Action check,
        Func<Ctx, HubTablesResponse> write, string module, bool bodyIds, CancellationToken ct,
        bool logged = true, Action<HubOp>? onOp = null, bool deferReflect = false)
    {
        HubOp? op;
        HubTablesResponse response;
        List<KJobRow>? jobs = null;
        await EnterAsync(ct).ConfigureAwait(false);
        try
        {
            check();
            var body = r.Body.IsEmpty ? new JsonObject()
                : JsonNode.Parse(r.Body.Span) as JsonObject ?? throw Input.Invalid("body");
            var ctx = Ctx.Write(this, actor, m, body);
            ctx.BodyIds = bodyIds;
            ctx.Logged = logged;
            ctx.KitchenStamp = _kitchen.NextStamp;
            try
            {
                response = write(ctx);
                var commits = new List<HubCommit>();
                foreach (var store in new RowStore[] { _tables, _tabs, _cash })
                    if (store.Dirty.Count > 0)
                        commits.Add(new HubCommit(store.Module, store.TakeChanges(), ++store.Version, store.CloudVersion));
                if (_kitchen.Dirty.Count > 0)
                {
                    _kitchen.Version = Math.Max(_kitchen.Version, ctx.KitchenStamp);
                    commits.Add(new HubCommit(_kitchen.Module, _kitchen.TakeChanges(), _kitchen.Version, _kitchen.CloudVersion));
                }
                var draft = ctx.Logged && commits.Count > 0
                    ? new HubOpDraft(Uuid7.New(ctx.Now), ctx.Now.ToUnixTimeMilliseconds(), actor.UserId, actor.DeviceId,
                        r.Method, r.Path + (r.Query.Length > 0 ? "?" + r.Query : ""), ctx.Body.ToJsonString(), module,
                        ctx.Accounts)
                    : null;
                op = commits.Count > 0 || draft != null ? _db.CommitMany(commits, _epoch(), draft) : null;
                jobs = ctx.KitchenJobs;
            }
            catch
            {
                _tables.LoadFrom(_db); _tabs.LoadFrom(_db); _kitchen.LoadFrom(_db); _cash.LoadFrom(_db);
                throw;
            }
        }
        finally { _gate.Release(); }
        if (op != null)
        {
            onOp?.Invoke(op);
            OpAppended?.Invoke(this, op);
        }
        if (jobs is { Count: > 0 }) KitchenJobsQueued?.Invoke(this, jobs);
        return response;
    }

    /// <summary>The key a sales list sorts on: the date as its sortable text, the rest as numbers.</summary>
    private static IComparable? Comparable(JsonObject row, string sort) => sort == "date"
        ? (string?)row["createdAt"]
        : (long?)row[sort switch
        {
            "number" => "number", "items" => "itemsCount", "subtotal" => "subtotalCents",
            "discount" => "discountCents", "service" => "serviceCents", _ => "totalCents",
        }];

    /// <summary>Item discount: the amount (or the percent, in hundredths, of the items' open value)
    /// is spread over the items by their open value and replaces what they had; within the actor's
    /// discount limit, and never on an item already paid.</summary>
    private HubTablesResponse ItemsDiscount(Ctx ctx, string id, DiscountInput input)
    {
        var m = ctx.M;
        var a = Lock(ctx, id);
        if (!a.Active) throw Finished();
        var rows = input.Items.Select(x => m.Items[x] is { } r && r.AccountId == id ? r
            : throw new HubTablesException(404, "not_found")).ToList();
        if (rows.FirstOrDefault(i => i.PaidQty > 0) is { } paid)
            throw new HubTablesException(409, "item_paid", new JsonObject { ["itemId"] = paid.Id, ["message"] = ItemPaidMessage });
        var bases = rows.Select(i => Math.Max(LineGross(i.Open, i.UnitPriceCents) - i.PromoOf(i.Open), 0)).ToList();
        var total = bases.Sum();
        var want = input.Mode == DiscountPercent ? Round(total * input.Value / 10000m) : input.Value;
        if (want > total) throw new HubTablesException(400, "discount_too_high");
        var maxDisc = ctx.Actor.Policy("max_discount_pct");
        if (want > 0 && (System.Numerics.BigInteger)want * 100 > (System.Numerics.BigInteger)total * maxDisc)
            throw new HubTablesException(403, "discount_not_allowed", new JsonObject { ["maxPct"] = maxDisc });
        var left = want;
        for (var n = 0; n < rows.Count; n++)
        {
            var i = rows[n];
            var share = n == rows.Count - 1 ? left : total == 0 ? 0 : Round(want * (decimal)bases[n] / total);
            left -= share;
            i.DiscountCents = share;
            i.DiscountBy = share > 0 ? ctx.Me : null;
            i.DiscountByName = share > 0 ? HubActor.ActorName(ctx.Member) : null;
            i.DiscountAt = share > 0 ? ctx.Now : null;
            m.Touch(m.Items, i);
        }
        Touch(ctx, a);
        ctx.Accounts.Add(a.Id);
        DepositsWithinTotal(m, a);
        return Ok(LoadAccount(ctx, id));
    }

    private static HubTablesResponse Ok(JsonNode body, int status = 200) => new(status, body.ToJsonString());

    private static HubTablesResponse Unauthorized() =>
        new(401, new JsonObject { ["error"] = "unauthorized" }.ToJsonString());

    private static HubTablesException Unavailable() => new(503, "hub_not_ready");

    /// <summary>ISO-8601 in UTC with milliseconds, as the cloud writes dates.</summary>
    public static string Iso(DateTimeOffset at) => Promotions.ToIso(at);

    public static string? Iso(DateTimeOffset? at) => at is { } v ? Iso(v) : null;

    /// <summary>A path segment that must be an id.</summary>
    private static string Param(string value, string name) =>
        UuidPattern().IsMatch(value) ? value : throw Input.Invalid(name, "invalid_query");

    /// <summary>The request body, refused past <paramref name="max"/> bytes.</summary>
    private static ReadOnlyMemory<byte> Body(Route r, int max = 65536) =>
        r.Body.Length <= max ? r.Body : throw new HubTablesException(413, "fst_err_ctp_body_too_large");

    /// <summary>A module answers only once its state came from the cloud.</summary>
    private static void Ready(ModuleState m)
    {
        if (!m.Loaded) throw new HubTablesException(503, "hub_not_ready");
    }

    private static long Round(decimal v) => (long)Math.Round(v, MidpointRounding.AwayFromZero);

    /// <summary>Gross of a line: quantity in thousandths, as the sale line keeps it.</summary>
    private static long LineGross(decimal quantity, long unitCents) => Money.LineGrossCents(Round(quantity * 1000m), unitCents);

    private static string? Str(JsonObject o, string key) => StringOf(o, key);

    [GeneratedRegex("^[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}$")]
    internal static partial Regex UuidPattern();

    /// <summary>The query's pairs, decoded, in order.</summary>
    private static IEnumerable<(string Name, string Value)> QueryPairs(string query) =>
        query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p =>
        {
            var eq = p.IndexOf('=');
            return eq < 0 ? (Uri.UnescapeDataString(p), "")
                : (Uri.UnescapeDataString(p[..eq]), Uri.UnescapeDataString(p[(eq + 1)..].Replace('+', ' ')));
        });

    /// <summary>Whether the cloud is known to be out of reach: a write then keeps its local answer
    /// without waiting for the cloud's confirmation.</summary>
    public Func<bool>? CloudOffline { get; set; }

    private readonly KsPass? _hostPass = new();
    private readonly KsPass? _localPass = new();

    public void Dispose()
    {
        _gate.Dispose();
        _hostPass?.Gate.Dispose();
        _localPass?.Gate.Dispose();
    }
}
