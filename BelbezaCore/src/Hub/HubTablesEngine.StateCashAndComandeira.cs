/*
 * Keeps the hub's in-memory state for tables, tabs, kitchen and cash, loads it from the HubDb at
 * construction, and serializes work through one single-permit semaphore whose timeout turns a busy
 * engine into a 503. The cash handlers check ownership and policy before they record a movement or
 * close a session; a movement whose request id repeats is not written again.
 * DispatchComandeiraAsync routes Comandeira requests. Reads run under the gate after
 * ComandeiraCheck. Issuing a ticket goes through CommitAsync into IssueTicket, which picks a
 * number, opens a tabs account, launches the weighed item and stores the ticket. Numbering state
 * lives in one ComandeiraRow keyed "1" in the tabs module.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Hub;

public sealed partial class HubTablesEngine : IDisposable
{
    private readonly CashState _cash = new();
    private readonly KitchenState _kitchen = new();
    /// <summary>
    /// Single-permit gate shared by every locked path here: AccountNumbers, EnterAsync, Enter and
    /// ComandeiraReadAsync. Each caller that gets it must release it in a finally.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);
    private readonly ModuleState _tables = new("tables");
    private readonly ModuleState _tabs = new("tabs");

    public HubTablesEngine(
        HubDb db, Func<HubRoster> roster, IHubCatalog catalog,
        Func<DateTimeOffset>? now = null, Func<long>? epoch = null)
    {
        _db = db;
        _roster = roster;
        _catalog = catalog;
        _now = now ?? (() => DateTimeOffset.UtcNow);
        // With no epoch source given, the epoch is always 0.
        _epoch = epoch ?? (() => 0L);
        _tables.LoadFrom(db);
        _tabs.LoadFrom(db);
        // The kitchen and cash states are loaded from the same database as the two module states,
        // before any request can run.
        _kitchen.LoadFrom(db);
        _cash.LoadFrom(db);
    }

    public event EventHandler<Exception>? Fault;

    public event EventHandler<HubOp>? OpAppended;

    /// <summary>A write that queued print jobs for the kitchen, with those jobs, once they are on disk.</summary>
    public event EventHandler<IReadOnlyList<KJobRow>>? KitchenJobsQueued;

    public Func<HubOp, CancellationToken, Task<HubReplayItem>>? Confirm
    {
        get; set;
    }

    public Func<string, CancellationToken, Task>? RefreshModule
    {
        get; set;
    }

    /// <summary>
    /// Any module name other than "tabs" resolves to the tables state, including unknown names.
    /// </summary>
    internal ModuleState State(string module)
        => module == "tabs" ? _tabs : _tables;

    public bool IsLoaded(string module)
    {
        // Cash and sales always report loaded. The Comandeira follows the tabs state, because its
        // tickets and accounts live there.
        return module == "kitchen" ? _kitchen.Loaded
        : module == ComandeiraModule ? _tabs.Loaded
        : module is CashModule or SalesModule || State(module).Loaded;
    }

    public long Version(string module) => State(module).Version;

    public IReadOnlyList<HubOp> RejectedOps() => _db.RejectedOps();

    public int PendingOps() => _db.PendingOps();

    /// <summary>
    /// O número por conta, por módulo e por id. Honra o timeout do gate
    /// para jamais travar no engine ocupado: ocupado, devolve o mapa
    /// vazio.
    /// </summary>
    public IReadOnlyDictionary<(string Module, string Id), int>
    AccountNumbers()
    {
        // Waits at most GateTimeout and never throws. A busy engine gives the same empty map as an
        // engine with no accounts.
        if (!_gate.Wait(GateTimeout))
        {
            return new Dictionary<(string, string), int>();
        }
        try
        {
            var map = new Dictionary<(string, string), int>();
            foreach (var module in Modules)
            {
                foreach (var account in State(module).Accounts.Rows.Values)
                {
                    // Keyed by module and account id, so an id that appears in two modules gives
                    // two separate entries.
                    map[(module, account.Id)] = account.TableNumber;
                }
            }
            return map;
        }
        finally
        { _gate.Release(); }
    }

    public long CloudVersion(string module) => State(module).CloudVersion;

    private async Task EnterAsync(CancellationToken ct)
    {
        // The timeout and the cancellation token both apply. A timeout becomes a 503 HubBusy
        // error, while cancellation surfaces as the semaphore's own exception.
        if (!await _gate.WaitAsync(GateTimeout, ct).ConfigureAwait(false))
        {
            throw new HubTablesException(503, HubBusy);
        }
    }

    private void Enter()
    {
        if (!_gate.Wait(GateTimeout))
        {
            throw new HubTablesException(503, HubBusy);
        }
    }

    private HubTablesResponse CashMovement(
        Ctx ctx, string sessionId, string requestId, string kind,
        long amount, string? note, string? id)
    {
        // The open sessions are read once and reused below by CashSessionFor, so both checks see
        // the same list.
        var open = OpenCashSessions();
        var session = open.FirstOrDefault(c => c.Id == sessionId);
        if (session is null)
        {
            // A session that is no longer open but has a closure gives 409 instead of 404, so a
            // client can tell a closed session from an unknown one.
            if (_cash.Closures[sessionId] is not null)
            {
                throw new HubTablesException(409, "session_closed");
            }
            throw new HubTablesException(404, "not_found");
        }
        // The owner passes. In store cash mode, a caller whose own open session is this one also
        // passes. Anyone else needs cash level 3 or higher.
        if (!(session.UserId == ctx.Me
              || StoreCashMode && CashSessionFor(ctx.Me, open)?.Id == sessionId)
            && ctx.Actor.Level(CashModule) < 3)
        {
            throw new HubTablesException(403, "forbidden");
        }
        // This check is separate from the one above: below level 3, even the owner needs the
        // cash_movements policy set to 1.
        if (ctx.Actor.Level(CashModule) < 3
            && ctx.Actor.Policy("cash_movements") != 1)
        {
            throw new HubTablesException(403, "forbidden");
        }
        // Idempotent per (requestId, sessionId): a repeat writes nothing and only clears
        // ctx.Logged. The same request id under another session counts as new.
        if (_cash.Movements.Values.Any(x => x.RequestId == requestId
            && x.SessionId == sessionId))
        {
            ctx.Logged = false;
        }
        else
        {
            var movementId = id ?? Uuid7.New(ctx.Now);
            // A client-supplied id that already exists is refused rather than overwritten.
            // Generated ids are built by Uuid7.New from ctx.Now.
            if (_cash.Movements.Rows.ContainsKey(movementId))
            {
                throw IdConflict();
            }
            _cash.Touch(_cash.Movements, new CashMovementRow
            {
                Id = movementId,
                SessionId = sessionId,
                RequestId = requestId,
                Kind = kind,
                AmountCents = amount,
                Note = note,
                CreatedAt = ctx.Now,
                CreatedBy = ctx.Me,
                CreatedByName = HubActor.ActorName(ctx.Member)
            });
            ctx.Accounts.Add(sessionId);
            ctx.Body["id"] = movementId;
        }
        // Both a new movement and a replay answer 201 with the session's current JSON.
        return Ok(CashSessionJson(ctx.Actor, session, null), 201);
    }

    private HubTablesResponse CloseCashSession(
        Ctx ctx, string sessionId, CloseInput b)
    {
        // The skip-count policy is checked before the session lookup, so a caller without it gets
        // 403 even for an unknown session.
        if (b.SkipCount && ctx.Actor.Policy("close_without_count") != 1)
        {
            throw new HubTablesException(403, "forbidden");
        }
        var session = OpenCashSessions().FirstOrDefault(c => c.Id == sessionId);
        if (session is null)
        {
            if (_cash.Closures[sessionId] is not null)
            {
                throw new HubTablesException(409, "session_closed");
            }
            throw new HubTablesException(404, "not_found");
        }
        if (session.UserId != ctx.Me && ctx.Actor.Level(CashModule) < 3)
        {
            throw new HubTablesException(403, "forbidden");
        }
        var ledger = Ledger(session);
        var counted = b.CountedCents;
        var methods = b.Methods;
        var note = b.Note;
        if (b.SkipCount)
        {
            // Fechar sem conferir assume o esperado como contado.
            counted = ledger.ExpectedCents is { } expected
                ? (long?)Math.Max(expected, 0L) : null;
            // For a known session, the per-method totals come from the ledger. For example, pix
            // entries of 1000 and 250 give pix 1250, and a method with no entries gives 0.
            if (session.Known)
            {
                var byMethod = ledger.ByMethod
                    .GroupBy(x => x.Method)
                    .ToDictionary(g => g.Key, g => g.Sum(x => x.AmountCents),
                        StringComparer.Ordinal);
                methods = new Dictionary<string, long>(StringComparer.Ordinal)
                {
                    ["pix"] = byMethod.GetValueOrDefault("pix"),
                    ["debit"] = byMethod.GetValueOrDefault("debit"),
                    ["credit_card"] = byMethod.GetValueOrDefault("credit_card")
                };
            }
            note = string.IsNullOrEmpty(note)
                ? "Fechado sem conferir"
                : "Fechado sem conferir · " + note;
            // The added prefix can push a note past 200 characters, so it is cut back to exactly
            // 200.
            if (note.Length > 200)
            {
                note = note[..200];
            }
        }
        var closure = new CashClosureRow
        {
            Id = sessionId,
            ClosedAt = ctx.Now,
            ClosedBy = ctx.Me,
            ClosedByName = HubActor.ActorName(ctx.Member),
            CountedCents = counted,
            Methods = methods,
            Note = note,
            SkipCount = b.SkipCount,
            ExpectedCents = ledger.ExpectedCents,
            RosterVersion = _roster()?.Version
        };
        _cash.Touch(_cash.Closures, closure);
        ctx.Accounts.Add(sessionId);
        return Ok(CashSessionJson(ctx.Actor, session, closure));
    }

    private HubTablesResponse IssueTicket(
        Ctx ctx, TicketInput b, HubCatalogView catalog)
    {
        var m = ctx.M;
        // Idempotent on RequestId: a retry returns a copy of the stored ticket without issuing a
        // new number or account.
        var existing = m.ComandeiraTickets.Values
            .FirstOrDefault(t => t.RequestId == b.RequestId);
        if (existing is not null)
        {
            ctx.Logged = false;
            return Ok(new JsonObject { ["ticket"] = existing.Ticket.DeepClone() });
        }
        if (!catalog.Products.TryGetValue(b.ProductId, out var product))
        {
            throw new HubTablesException(400, "product_not_found");
        }
        if (!product.Active)
        {
            throw new HubTablesException(400, "product_inactive");
        }
        if (!product.SoldByWeight)
        {
            throw new HubTablesException(
                400, "product_not_weighed",
                new JsonObject { ["message"] = ComandeiraNotWeighed });
        }
        // A weighed product with no price gives 409, not 400, because the request is valid and
        // only the catalog state blocks it.
        if (product.PriceCents is not { } priceCents)
        {
            throw new HubTablesException(409, "price_required");
        }
        var st = ComandeiraState(m);
        var today = SpDate(ctx.Now);
        // The set of numbers issued today. It is empty when last_date is not today, so each
        // business day starts fresh.
        var used = UsedToday(st, today);
        int number;
        if (ManualNumbering(m))
        {
            if (b.Number is not { } typed)
            {
                throw Input.Invalid("number", "invalid_body");
            }
            // Número de conta aberta está em uso.
            var taken = m.Accounts.Values.Any(a => a.Active
                && a.TableNumber == typed);
            if (taken)
            {
                throw new HubTablesException(
                    409, "number_unavailable",
                    new JsonObject { ["message"] = ComandeiraNoNumber });
            }
            // Número já emitido hoje: a série sobe e o conjunto de hoje
            // recomeça.
            if (used.Contains(typed))
            {
                // Reusing a number already issued today moves to the next series and clears
                // today's set, so only this number is marked used afterwards.
                st.Settings ??= new();
                st.Settings["series"] = SettingInt(st, "series") + 1;
                used.Clear();
            }
            number = typed;
        }
        else
        {
            // sequencial: lastNumber+1 obedecendo o reset do dia
            // e pulando os números que ainda têm conta aberta.
            var free = FirstFree(m, st, today);
            if (free is not { } freeNumber)
            {
                throw new HubTablesException(
                    409, "number_unavailable",
                    new JsonObject { ["message"] = ComandeiraNoNumber });
            }
            number = freeNumber;
        }
        // Both numbering modes record the last number and date, which FirstFree reads on the next
        // sequential issue.
        st.Settings ??= new();
        st.Settings["last_number"] = number;
        st.Settings["last_date"] = today;
        used.Add(number);
        // Stored sorted, as a list, for the next UsedToday call.
        st.UsedToday = used.Order().ToList();
        m.Touch(m.Comandeira, st);
        var accountId = b.AccountId ?? Uuid7.New(ctx.Now);
        // Opens the tabs account that carries this ticket's number. It is the only thing the
        // ticket is tied to.
        var ins = InsertAccount(ctx, accountId, b.RequestId, number,
            1, 0, ctx.Me, true, null, false, true);
        var itemId = b.ItemId ?? Uuid7.New(ctx.Now);
        // Grams become kilograms for the launch, so 350 g becomes 0.35.
        var quantity = (decimal)b.NetGrams / 1000m;
        ctx.BodyIds = false;
        ctx.ComandeiraOpen = true;
        // Launches one item with the client's or a generated item id, so the created item can be
        // read back from the items state just below.
        Launch(ctx, ins.Id, new LaunchInput(
            b.RequestId, [new LaunchItemInput(
                b.ProductId, quantity, null, itemId, null, null, null,
                null, null, null)], null, new Dictionary<string, string>()),
            catalog);
        var item = m.Items[itemId];
        var id = b.Id ?? Uuid7.New(ctx.Now);
        // This id check runs after the account and item are created.
        if (m.ComandeiraTickets.Rows.ContainsKey(id))
        {
            throw IdConflict();
        }
        var company = st.Company?.DeepClone().AsObject();
        var roster = Roster.Company;
        // A tradeName in the stored company data wins over the roster's. If neither gives a
        // non-blank tradeName, the company name is used, again stored first and then roster.
        var tradeName = company?["tradeName"]?.GetValue<string>()
            ?? roster.TradeName;
        var ticket = new JsonObject
        {
            ["id"] = id,
            ["number"] = number,
            ["tabAccountId"] = ins.Id,
            ["businessDate"] = today,
            ["productDescription"] = Left(item.Description, 200),
            ["pricePerKgCents"] = item.UnitPriceCents,
            ["tareGrams"] = product.TareGrams,
            ["netGrams"] = b.NetGrams,
            ["totalCents"] = Round(item.Quantity * item.UnitPriceCents)
                            - item.PromoCents,
            ["weighedBy"] = b.WeighedBy,
            ["createdAt"] = Iso(ctx.Now),
            ["operatorName"] = Left(ins.WaiterName, 100),
            // tradeName preenchido substitui o nome da empresa.
            ["companyName"] = string.IsNullOrWhiteSpace(tradeName)
                ? company?["name"]?.GetValue<string>() ?? roster.Name
                : tradeName.Trim(),
            ["items"] = ComandeiraItems(st),
            ["barcode"] = number.ToString(
                System.Globalization.CultureInfo.InvariantCulture),
            ["company"] = company,
            ["printLogo"] = st.PrintLogo ?? false,
            ["logoUpdatedAt"] = st.LogoUpdatedAt
        };
        m.Touch(m.ComandeiraTickets, new ComandeiraTicketRow
        {
            Id = id, RequestId = b.RequestId, Ticket = ticket
        });
        // The response body gets the ids and number, so that the replayed request can reproduce
        // them.
        ctx.Body["id"] = id;
        ctx.Body["accountId"] = ins.Id;
        ctx.Body["itemId"] = itemId;
        ctx.Body["number"] = number;
        return Ok(new JsonObject { ["ticket"] = ticket.DeepClone() }, 201);
    }

    /// <summary>
    /// A entrada da Comandeira: GET de configuração, produtos e tickets,
    /// e o POST que emite o ticket dentro da própria op.
    /// </summary>
    private async Task<HubTablesResponse> DispatchComandeiraAsync(
        HubActor actor, Route r, CancellationToken ct)
    {
        // Every Comandeira route works on the tabs state.
        var m = _tabs;
        if (r.Is("GET", "config"))
        {
            return await ComandeiraReadAsync(actor, 1,
                () => Ok(ComandeiraConfig(actor)), ct).ConfigureAwait(false);
        }
        if (r.Is("GET", "products"))
        {
            // The catalog is queried before the gate is taken, so a slow catalog does not hold the
            // engine. Only the first 1000 products are returned.
            var weighed = await _catalog.WeighedProductsAsync(ct)
                .ConfigureAwait(false);
            return await ComandeiraReadAsync(actor, 1, () => Ok(
                new JsonArray([.. weighed.Take(1000).Select(p =>
                    (JsonNode)new JsonObject
                    {
                        ["id"] = p.Id,
                        ["code"] = p.Code ?? "",
                        ["description"] = p.Description,
                        ["pricePerKgCents"] = p.PriceCents,
                        ["tareGrams"] = p.TareGrams,
                        ["photoId"] = p.PhotoId
                    })])), ct).ConfigureAwait(false);
        }
        if (r.Is("GET", "tickets", "*"))
        {
            // Param reads the id from the second path segment.
            var id = Param(r.Parts[1], "id");
            return await ComandeiraReadAsync(actor, 1, () =>
            {
                var row = m.ComandeiraTickets[id]
                          ?? throw new HubTablesException(404, "not_found");
                return Ok(new JsonObject
                {
                    ["ticket"] = row.Ticket.DeepClone()
                });
            }, ct).ConfigureAwait(false);
        }
        if (r.Is("POST", "tickets"))
        {
            // The body is read with a 1024 limit passed to Body.
            var input = TicketInput.Parse(Body(r, 1024));
            // O catálogo é a fonte do preço: produto inativo recusa o
            // ticket com 400.
            var view = await _catalog.ViewAsync([input.ProductId], ct)
                .ConfigureAwait(false);
            // Write access needs level 2, while reads need level 1. ComandeiraCheck runs inside
            // CommitAsync before the handler.
            return await CommitAsync(actor, m, r,
                () => ComandeiraCheck(actor, 2),
                ctx => IssueTicket(ctx, input, view),
                m.Module, true, ct, true, null).ConfigureAwait(false);
        }
        // These edit routes are refused even for users who could edit elsewhere.
        if (r.Is("PUT", "items") || r.Is("PUT", "settings"))
        {
            // Itens e configurações só se editam no app web.
            throw new HubTablesException(403, "web_only");
        }
        throw new HubTablesException(404, "not_found");
    }

    /// <summary>
    /// Os gates antes de qualquer handle da Comandeira: o módulo ativo
    /// tem PRECEDÊNCIA; depois o nível do ator; enfim o 409 pedindo as
    /// Comandas.
    /// </summary>
    private void ComandeiraCheck(HubActor actor, int level)
    {
        // The order sets which error a caller sees first: an inactive Comandeira gives
        // module_inactive even to a user who lacks the level.
        if (!HasAccess(ComandeiraModule))
        {
            throw new HubTablesException(403, "module_inactive");
        }
        if (actor.Level(ComandeiraModule) < level)
        {
            throw new HubTablesException(403, "forbidden");
        }
        // Passing the level check but lacking the tabs module gives 409 with a readable message
        // instead of 403.
        if (!HasAccess("tabs"))
        {
            throw new HubTablesException(409, "comandeira_requires_tabs",
                new JsonObject { ["message"] = ComandeiraRequiresTabs });
        }
        Ready(_tabs);
    }

    /// <summary>
    /// Leitura da Comandeira sob o gate, depois dos mesmos gates de
    /// acesso.
    /// </summary>
    private async Task<HubTablesResponse> ComandeiraReadAsync(
        HubActor actor, int level,
        Func<HubTablesResponse> read, CancellationToken ct)
    {
        // The gate is taken before the access checks, so the checks and the read see the same
        // state. It is released even when either one throws.
        await EnterAsync(ct).ConfigureAwait(false);
        try
        {
            ComandeiraCheck(actor, level);
            return read();
        } finally
        { _gate.Release(); }
    }

    // ----- ComandeiraDao ------------

    private static ComandeiraRow ComandeiraState(ModuleState m)
    {
        // Gets the row keyed "1", or creates it. A new row is placed straight into Rows without
        // Touch, so it is saved only when IssueTicket touches it.
        var row = m.Comandeira["1"];
        if (row is not null)
        {
            return row;
        }
        row = new ComandeiraRow();
        m.Comandeira.Rows["1"] = row;
        return row;
    }

    /// <summary>
    /// Returns the fallback when Settings is null, when the key is missing, or when the value does
    /// not convert to a bool. SettingInt and SettingText do the same with 0 and null.
    /// </summary>
    private static bool SettingBool(ComandeiraRow c, string name, bool fallback)
        => c.Settings?[name] is System.Text.Json.Nodes.JsonValue v
            && v.TryGetValue<bool>(out var value) ? value : fallback;

    private static int SettingInt(ComandeiraRow c, string name)
        => c.Settings?[name] is System.Text.Json.Nodes.JsonValue v
            && v.TryGetValue<int>(out var value) ? value : 0;

    private static string? SettingText(ComandeiraRow c, string name)
        => c.Settings?[name] is System.Text.Json.Nodes.JsonValue v
            && v.TryGetValue<string>(out var value) ? value : null;

    private static HashSet<int> UsedToday(ComandeiraRow c, string today)
    {
        // Compares by prefix, so a stored date that begins with today's date string still counts
        // as today. The result is a fresh set each call, so changing it leaves the row alone.
        return SettingText(c, "last_date") is { } date
            && date.StartsWith(today, StringComparison.Ordinal)
            ? [.. c.UsedToday] : [];
    }

    /// <summary>
    /// O próximo número livre: lastNumber+1, recomeçando quando o reset
    /// diário vale e a última data não é hoje, pulando contas abertas e
    /// números já usados hoje, e voltando a 1 depois de MaxNumber.
    /// </summary>
    private static int? FirstFree(ModuleState m, ComandeiraRow c, string today)
    {
        // Daily reset defaults to on when no setting is stored.
        var reset = SettingBool(c, "daily_reset", true);
        var lastDate = SettingText(c, "last_date");
        // Counting restarts from 0 when the row has no settings, or when reset is on and the last
        // date is missing or not today. Otherwise it continues from last_number.
        var last = c.Settings == null
                   || (reset && (lastDate == null
                                 || !lastDate.StartsWith(today, StringComparison.Ordinal))) ? 0
            : SettingInt(c, "last_number");
        // Numbers issued today are skipped whatever the reset setting, and numbers held by active
        // accounts are skipped too.
        var used = UsedToday(c, today);
        var open = m.Accounts.Values.Where(a => a.Active)
            .Select(a => a.TableNumber).ToHashSet();
        for (var i = 0; i < MaxNumber; i++)
        {
            // After MaxNumber, or on a negative start, counting wraps to 1. For example, last 5,
            // with 6 open and 7 used today, returns 8.
            last = last >= MaxNumber || last < 0 ? 1 : last + 1;
            if (!open.Contains(last) && !used.Contains(last))
            {
                return last;
            }
        }
        // After MaxNumber candidates without a free one, gives null, which IssueTicket turns into
        // 409.
        return null;
    }

    private JsonObject ComandeiraConfig(HubActor actor)
    {
        var m = _tabs;
        // Read-only: a missing row is replaced by an empty one and not stored.
        var c = m.Comandeira["1"] ?? new ComandeiraRow();
        var level = actor.Level(ComandeiraModule);
        return new JsonObject
        {
            ["dailyReset"] = SettingBool(c, "daily_reset", true),
            ["items"] = ComandeiraItems(c),
            ["canEditItems"]
                = level >= 3 || (level >= 1 && actor.Policy("comandeira_items") == 1),
            ["nextNumber"] = FirstFree(m, c, SpDate(_now())),
            ["printLogo"] = SettingBool(c, "print_logo", true),
            ["requireOpenCash"]
                = SettingBool(c, "require_open_cash", true),
            ["resetOnCashClose"]
                = SettingBool(c, "reset_on_cash_close", false),
            ["numbering"] = ManualNumbering(m)
                ? "manual" : "sequential"
        };
    }

    private static JsonArray ComandeiraItems(ComandeiraRow c)
    {
        var items = c.Items ?? new JsonArray();
        // Entries that are not objects are dropped, a missing position counts as 0, and a missing
        // label becomes empty. OrderBy is stable, so equal positions keep their stored order.
        return new JsonArray([.. items.OfType<JsonObject>()
            .Select(x => (Position: x["position"]?.GetValue<int>() ?? 0,
                          Label: x["label"]?.GetValue<string>() ?? ""))
            .OrderBy(x => x.Position)
            .Select(x => (JsonNode)new JsonObject
            {
                ["position"] = x.Position,
                ["label"] = x.Label
            })]);
    }

    /// <summary>
    /// Cuts to the first n characters and returns shorter strings unchanged.
    /// </summary>
    private static string Left(string s, int n) => s.Length <= n ? s : s[..n];
}
