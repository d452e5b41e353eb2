using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Hub;

/// <summary>Leitor dum corpo da nuvem: a raiz de onde as listas são lidas.</summary>
internal readonly record struct ReqParser(JsonElement root);

/// <summary>Contagem das linhas já feitas dum fechamento.</summary>
internal readonly record struct Tally(List<JsonObject> done);

/// <summary>A passagem serial das escritas de um lado (a própria central, ou os outros aparelhos)
/// pela fila de impressão da cozinha.</summary>
internal static class HubModuleLevel
{
    /// <summary>The level from which a member serves tables: a waiter launches, so writes.</summary>
    public const int Waiter = 2;
}

internal sealed class KsPass
{
    public SemaphoreSlim Gate { get; } = new(1, 1);
}

public sealed partial class HubTablesEngine
{
    /// <summary>Every write: the check and the write under the gate, then the changed rows of every
    /// module and the write's own operation in ONE database transaction, then <see cref="OpAppended"/>.
    /// A failure puts the memory image back as it is on disk.</summary>
    private async Task<HubTablesResponse> CommitAsync(HubActor actor, ModuleState m, Route r, Action check,
        Func<Ctx, HubTablesResponse> write, string module, bool bodyIds, CancellationToken ct,
        bool logged = true, Action<HubOp>? onOp = null, bool deferReflect = false)
    {
        HubOp? op;
        HubTablesResponse response;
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
        return response;
    }

    private static HubTablesResponse Ok(JsonNode body, int status = 200) => new(status, body.ToJsonString());

    private static HubTablesResponse Unauthorized() =>
        new(401, new JsonObject { ["error"] = "unauthorized" }.ToJsonString());

    private static HubTablesException Unavailable() => new(503, "hub_not_ready");

    /// <summary>ISO-8601 in UTC with milliseconds, as the cloud writes dates.</summary>
    public static string Iso(DateTimeOffset at) =>
        at.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);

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

    private readonly KsPass? _hostPass = new();
    private readonly KsPass? _localPass = new();

    public void Dispose()
    {
        _gate.Dispose();
        _hostPass?.Gate.Dispose();
        _localPass?.Gate.Dispose();
    }
}
