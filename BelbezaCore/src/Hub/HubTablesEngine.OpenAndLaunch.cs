using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;
using Belbeza.Core.Sales;
using static Belbeza.Core.Sales.Tables;

namespace Belbeza.Core.Hub;

public sealed partial class HubTablesEngine
{
// ------- Abrir mesa/tab ---------------------------
    private AccountRow InsertAccount(
        Ctx ctx, string id, string requestId, int tableNumber, int people,
        int coverPeople, string waiterId, bool individual, string? linkedTableId,
        bool tableBusyHidden = false, bool givenTabNumber = false)
    {
        var m = ctx.M;
        // The active-account cap is checked before any number is reserved or a waiter is looked
        // up, so a full board fails with table_limit before anything else is validated.
        if (ActiveCount(m) >= KitchenBoardMax)
            throw new HubTablesException(409, "table_limit",
                new JsonObject { ["max"] = KitchenBoardMax });
        var sign = m.SettingsRow;
        var number = NextNumber(ctx, false);
        // In tabs mode the table number is assigned here unless manual numbering supplied it, so
        // any caller value is overwritten in automatic mode.
        if (m.IsTabs && !givenTabNumber) tableNumber = NextTabNumber(ctx);
        // individual => 1 cliente, siempre
        if (m.IsTabs && individual) people = 1;

        string waiterName;
        if (waiterId == ctx.Me)
            waiterName = HubActor.UserName(ctx.Member);
        else
        {
            // nombre actual de la vigente (es necesario que exista)
            waiterName = Waiters(ctx).FirstOrDefault(w => w.Item1 == waiterId).Item2
                ?? throw new HubTablesException(400, "waiter_not_found");
        }
        var serviceEnabled = FeeEnabled(sign?.ServiceEnabled ?? true, sign?.ServiceBp ?? 1000);
        var coverCents = (sign?.CoverEnabled == true) ? sign!.CoverCents : 0L;
        var a = new AccountRow
        {
            Id = id, Number = number, TableNumber = tableNumber, Status = "open",
            WaiterId = waiterId, WaiterName = waiterName, People = people,
            ServiceEnabled = serviceEnabled, ServiceBp = serviceEnabled ? (sign?.ServiceBp ?? 1000) : 0,
            CoverCents = coverCents, CoverPeople = coverCents > 0 ? Math.Min(coverPeople, people) : 0,
            OpenedAt = ctx.Now, OpenedBy = ctx.Me, StatusAt = ctx.Now, RequestId = requestId,
            Version = 1, UpdatedAt = ctx.Now, UpdatedBy = ctx.Me,
        };
        if (m.IsTabs)
        {
            a.Individual = individual;
            a.LinkedTableId = linkedTableId;
            if (linkedTableId != null && (!HasAccess("tables") || !HasAccess("tabs")
                || !LinkOk(linkedTableId)))
                throw new HubTablesException(400, "tab_link_invalid");
            // This repeats the clamp after the row is built, so an individual tab always has
            // exactly one person and at most one cover person.
            if (individual && a.People != 1) a.People = 1;
            if (a.CoverPeople > a.People) a.CoverPeople = a.People;
        }
        // antes del 409: un número retenido por una unión viva no puede abrirse aquí
        NotHeld(m, a.TableNumber);
        // In tabs mode any active account blocks the number; in tables mode only open or prebill
        // ones do, so paid, canceled and merged accounts free it.
        if (tableBusyHidden
            || m.Accounts.Values.Any(x => x.TableNumber == a.TableNumber && (m.IsTabs
                ? x.Active : x.Status is "open" or "prebill")))
            throw new HubTablesException(409, "table_busy");
        // The id conflict is checked last, after every business 409, so a reused id only fails
        // once the request would otherwise succeed.
        if (m.Accounts.Rows.ContainsKey(id)) throw IdConflict();
        m.Touch(m.Accounts, a);
        ctx.Accounts.Add(a.Id);
        return a;
    }

    /// <summary>Ocupación de número con la invisibilidad de cuentas:
    /// en ningún caso devuelve los datos de una cuenta ajena (ni su id).</summary>
    private static bool BusyNumber(Ctx ctx, int number, string? except = null)
    {
        var m = ctx.M;
        var other = m.Accounts.Values.FirstOrDefault(a => a.TableNumber == number
            && a.Id != except && (m.IsTabs ? a.Active : a.Status is "open" or "prebill"));
        if (other == null) return false;
        // Only a visible holder gets its account id in the 409; for an invisible one the caller
        // just learns the number is busy, and InsertAccount later throws table_busy with no
        // details.
        if (ctx.Visible(other))
            throw new HubTablesException(409, "table_busy",
                new JsonObject { ["accountId"] = other.Id });
        return true;
    }

    /// <summary>Mesa vigente hacia la que apunta la unión: la cuenta <c>merged</c> la tiene
    /// como <c>merged_into</c>, y si también cerró se llega siguiendo las uniones.</summary>
    internal static AccountRow? MergeRoot(ModuleState m, AccountRow a)
    {
        if (a.Status != "merged" || a.UnmergedAt != null || a.MergedInto == null) return null;
        for (var hops = 0; ;)
        {
            var root = m.Accounts[a.MergedInto];
            if (root == null) return null;
            if (root.Active) return root;
            if (root.Status != "merged" || root.UnmergedAt != null || root.MergedInto == null)
                return null;
            // Past 100 hops the chain is treated as broken, so a merged_into cycle returns null
            // instead of looping forever.
            if (++hops > 100) return null;  // defensa contra ciclos
            a = root;
        }
    }

    /// <summary>Unión viva sobre este número: estaba ocupado, distinto error. Es
    /// la que absorbió la mesa —la guardada o, si cerró, la mesa viva a la que apunta—; se
    /// devuelve esa porque es la única viva y lo que se muestra.</summary>
    internal static (AccountRow Merged, AccountRow Root)? MergedHold(ModuleState m, int number)
        => m.Accounts.Values
            .Where(a => a.TableNumber == number && a.Status == "merged" && a.UnmergedAt == null)
            .Select(a => (Merged: a, Root: MergeRoot(m, a)))
            .Where(x => x.Root != null)
            .OrderByDescending(x => x.Merged.StatusAt).ThenBy(x => x.Merged.Id,
                StringComparer.Ordinal)
            .FirstOrDefault()
        is (AccountRow mg, AccountRow rt) ? (mg, rt) : null;

    internal static HubTablesException MergedError(ModuleState m, int number, AccountRow root)
        => new(409, "table_merged", new JsonObject
        {
            ["number"] = number,
            ["intoNumber"] = root.TableNumber,
            ["intoAccountId"] = root.Id,
            ["message"] = MergedText(number, root.TableNumber, m.IsTabs),
        });

    /// <summary>El número está bloqueado por una unión viva: Delivery y POS distinguen este
    /// 409 del genérico y dejan su banner indefinido, sin llamarlo «mesa ocupada».</summary>
    private static void NotHeld(ModuleState m, int number)
    {
        if (MergedHold(m, number) is { } hold) throw MergedError(m, number, hold.Root);
    }

    /// <summary>Cuenta viva sobre un número (<c>tables</c>): si varias conviven (caso
    /// herido), gana la abierta más reciente; empate → id menor.
    /// <c>table_not_open</c> si no hay ninguna; <c>table_merged</c> si la unión bloquea el
    /// número. Sin permiso de <c>tables</c>, el número no se resuelve.</summary>
    private string TableByNumber(int number)
    {
        // Hilos `closed` también: un hilo de tab cierra al pagarse, pero la mesa a la
        // que va es la misma y solo al cerrar se suelta —hasta entonces, tab nuevo al anterior.
        IEnumerable<(string Id, int Number, DateTimeOffset At)> rows = _tables.Loaded
            ? _tables.Accounts.Values.Where(t => t.Active)
                .Select(t => (t.Id, t.TableNumber, t.OpenedAt))
            : _tabs.LinkedTables.Values
                .Where(t => t.Status is "open" or "prebill" or "closed")
                .Select(t => (t.Id, t.TableNumber, DateTimeOffset.MinValue));
        // Without tables access the lookup is skipped and the call ends in table_merged or
        // table_not_open, so the number is never resolved to an id.
        if (HasAccess("tables"))
        {
            var hit = rows.Where(t => t.Number == number)
                .OrderByDescending(t => t.At).ThenBy(t => t.Id, StringComparer.Ordinal)
                .FirstOrDefault();
            if (hit.Id != null) return hit.Id;
        }
        if (_tables.Loaded && MergedHold(_tables, number) is { } hold)
            throw MergedError(_tables, number, hold.Root);
        throw new HubTablesException(400, "table_not_open", new JsonObject { ["tableNumber"] = number });
    }

    /// <summary>Cuentas unidas a esta con la unión viva (sin deshacer), por número de mesa
    /// y luego por número de cuenta.</summary>
    internal static IEnumerable<AccountRow> MergedFrom(ModuleState m, string id)
        => m.Accounts.Values
            .Where(x => x.MergedInto == id && x.Status == "merged" && x.UnmergedAt == null)
            .OrderBy(x => x.TableNumber).ThenBy(x => x.Number);

    /// <summary>Auto-cierre. Pagada si hay un pedido despachado y nada queda
    /// abierto ni pendiente; cancelada si está desierta (sin depósitos ni asignaciones) y hay
    /// motivo. Null si no cierra. Corre dentro del comando dueño.</summary>
    private string? AutoClose(Ctx ctx, AccountRow acc, string? cancelReason)
    {
        var m = ctx.M;
        if (!acc.Active) return null;
        var due = Due(m, acc);
        // An open quantity blocks closing; in tables mode so do active linked tabs.
        if (due.OpenQty > 0
            || (!m.IsTabs && ActiveLinks(acc.Id) > 0)) return null;  // table_has_open_tabs
        // Paga un pedido despachado (completed) y todo lo devengado cubierto; si quedaba un
        // cobro pendiente no caemos en «desierta», ni cobramos dinero que no entró.
        if (m.Orders.Values.Any(o => o.AccountId == acc.Id && o.Status == "completed"))
        {
            // A pending cover or a nonzero deposit balance keeps a completed account open; it
            // never falls through to the deserted-cancel path.
            if (due.CoverLeft > 0 || due.DepositsCents != 0) return null;
            SetStatus(ctx, acc, "paid");
            return "paid";
        }
        // Desierta: sin depósitos y ningún ítem de la cuenta tiene asignaciones.
        if (cancelReason == null) return null;
        if (m.Deposits.Values.Any(x => x.AccountId == acc.Id)) return null;
        var items = m.Items.Values.Where(i => i.AccountId == acc.Id).Select(i => i.Id)
            .ToHashSet(StringComparer.Ordinal);
        if (m.Allocations.Values.Any(x => items.Contains(x.ItemId))) return null;
        SetStatus(ctx, acc, "canceled", cancelReason);
        return "canceled";
    }

    /// <summary>Destino de cierre bloqueado: 409 con la cuenta afectada.</summary>
    private static HubTablesException TargetLocked(AccountRow a)
        => new(409, "target_locked", new JsonObject { ["accountId"] = a.Id });

/// HubTablesEngine.Open — abrir mesa/tab.
    private HubTablesResponse Open(Ctx ctx, OpenInput b)
    {
        var m = ctx.M;
        // Request ids are idempotency keys: a repeat replays the stored account with 200 and is
        // not logged, but if the caller cannot see that account it gets duplicate_request instead
        // of another caller's data.
        var dup = m.Accounts.Values.FirstOrDefault(a => a.RequestId == b.RequestId);
        if (dup != null)
        {
            if (!ctx.Visible(dup)) throw new HubTablesException(409, "duplicate_request");
            ctx.Logged = false;
            return Ok(LoadAccount(ctx, dup.Id), 200);
        }
        // Tabs default to individual when not specified, and tables are never individual.
        var individual = m.IsTabs ? (b.Individual ?? true) : false;
        var people = individual ? 1 : (b.People ?? 1);
        var waiterId = b.WaiterId ?? ctx.Me;
        var busy = false;
        var manual = ManualNumbering(m);
        if (!m.IsTabs || manual)
        {
            if (b.TableNumber is null) throw Input.Invalid("tableNumber");
            busy = BusyNumber(ctx, b.TableNumber.Value);
            // When the number is already busy, the merge check is skipped and InsertAccount raises
            // table_busy; otherwise a live merge is reported here first.
            if (!busy) NotHeld(m, b.TableNumber.Value);
        }
        // El vínculo llega por número (contrato público) o por id (callers internos).
        var linkTable = m.IsTabs && b.LinkedTableNumber is int ln
            ? TableByNumber(ln)
            : b.LinkedTableId;
        var id = b.Id ?? Uuid7.New(ctx.Now);
        var a = InsertAccount(ctx, id, b.RequestId, b.TableNumber ?? 1, people,
            b.CoverCharged == false ? 0 : people, waiterId, individual, linkTable,
            busy, manual);
        a.CustomerName = b.CustomerName;
        ctx.Body["id"] = a.Id;
        if (m.IsTabs) ctx.Body["tableNumber"] = a.TableNumber;
        // Delivery y POS crean su pedido con «mesa libre para mí, oculta»: autorizan
        // sin buscar, sin listar ausencias y sin revelar quién la tenía.
        return ctx.Visible(a)
            ? Ok(LoadAccount(ctx, a.Id), 201)
            : Ok(new JsonObject
            {
                ["id"] = a.Id, ["visible"] = false, ["waiterId"] = a.WaiterId,
                ["tableNumber"] = m.IsTabs && !manual ? null : a.TableNumber,
            }, 201);
    }

/// HubTablesEngine.Launch — lanzar pedido.
    private HubTablesResponse Launch(Ctx ctx, string id, LaunchInput b, HubCatalogView catalog)
    {
        var m = ctx.M;
        var waiterId = b.WaiterId ?? ctx.Me;
        // idempotencia: se decide ÓRDENES +1 o el original; los ítems se devuelven
        // igual (el POS los ignora tras 429/503 para no duplicar).
        var dup = m.Items.Values.Where(i => i.RequestId == b.RequestId).ToList();
        // A replay only counts when an earlier item with this request id belongs to an account the
        // caller can see; otherwise the loop below raises a conflict.
        if (dup.Any(i => m.Accounts[i.AccountId] is { } da && ctx.Visible(da)))
        {
            ctx.Logged = false;
            return LaunchResult(ctx, id, waiterId, null, 200);
        }
        var a = Lock(ctx, id);
        // Lanzar "a una mesa" unida a otra: el 409 lleva la mesa viva.
        if (a.Status == "merged" && MergeRoot(m, a) is { } mergedRoot)
            throw MergedError(m, a.TableNumber, mergedRoot);
        // No lanzan las cerradas NI las unidas: si la unión llega mientras se pide, el comando
        // recibe table_locked y el hito de unión va antes en el evento.
        if (a.Status != "open")
            throw new HubTablesException(409, "table_locked", new JsonObject { ["status"] = a.Status });
        var actor = HubActor.UserName(ctx.Member);
        // El plan es el listado aplanado: un combo o una pizza-arma es una línea por ítem,
        // nunca un ítem padre; cada una lleva su lote y su estación.
        var plan = new List<(LaunchItemInput In, PizzaLaunchRow? P)>();
        for (var l = 0; l < b.Items.Count; l++)
        {
            var item = b.Items[l];
            if (item.IsPizza || item.IsCombo)
                foreach (var p in PizzaRows(ctx, item, l + 1, catalog))
                    plan.Add((item, p));
            else
                plan.Add((item, null));
        }
        // The 200-line limit applies after combos and pizzas are expanded, so a few combo lines
        // can exceed it.
        if (plan.Count > 200)
            throw new HubTablesException(400, "too_many_items", new JsonObject { ["max"] = 200 });

        var items = new List<ItemRow>();
        for (int i = 0; i < plan.Count; i++)
        {
            var (li, pr) = plan[i];
            var row = new ItemRow
            {
                Id = (pr == null ? li.Id : pr.Id) ?? Uuid7.New(ctx.Now),
                AccountId = id, ProductId = pr?.ProductId ?? li.ProductId,
                Quantity = pr?.Quantity ?? li.Quantity, Note = pr == null ? li.Note : null,
                CreatedAt = ctx.Now, RequestId = b.RequestId, Line = i + 1,
                LaunchedBy = ctx.Me, LaunchedByName = actor,
            };
            // mesero dueño: yo, o el indicado (masivo) — vigente que atiende
            if (waiterId == ctx.Me) { row.WaiterId = ctx.Me; row.WaiterName = actor; }
            else
            {
                row.WaiterId = waiterId;
                row.WaiterName = Waiters(ctx).FirstOrDefault(w => w.Item1 == waiterId).Item2
                    ?? throw new HubTablesException(400, "waiter_not_found");
            }
            if (!catalog.Products.TryGetValue(row.ProductId, out var p))
                throw new HubTablesException(400, "product_not_found");
            if (!p.Active) throw new HubTablesException(400, "product_inactive");
            if (pr != null)
            {
                // A catalog product used as a part takes its list price, which is stored back into
                // the part's context; other parts keep the price computed for them.
                if (pr.Pizza["kind"]?.GetValue<string>() == "product")
                {
                    if ((p.Kind ?? "simple") != "simple")
                        throw PizzaInvalid("combo_product", i + 1, li.Line);
                    row.UnitPriceCents = p.PriceCents ?? throw new HubTablesException(
                        409, "price_required");
                    row.Description = p.Description;
                    // el contexto guarda la tarifa de lista del producto
                    pr.Pizza["listPriceCents"] = row.UnitPriceCents;
                }
                else
                {
                    row.UnitPriceCents = pr.UnitPriceCents;
                    row.Description = pr.Description;
                }
                row.Kind = "simple";
                row.Separate = true;  // cada parte va en su propia línea
                row.Pizza = pr.Pizza;
            }
            else
            {
                row.UnitPriceCents = p.PriceCents ?? throw new HubTablesException(409, "price_required");
                var kind = p.Kind ?? "simple";
                // Combos must have whole quantities; 2.5 is rejected.
                if (kind == "combo" && li.Quantity != decimal.Truncate(li.Quantity))
                    throw new HubTablesException(400, "invalid_body");
                row.Description = p.Description;
                row.Kind = kind;
                row.Separate = !p.Groupable;
                // mejor promoción una vez por línea
                if (kind == "simple")
                {
                    // Quantity is passed in thousandths, so 1.5 becomes 1500.
                    var pm = catalog.Promotions.Best(p.Id, Round(li.Quantity * 1000),
                        row.UnitPriceCents, ctx.Now);
                    if (pm is { DiscountCents: > 0 })
                    { row.PromotionId = pm.Id; row.PromoCents = pm.DiscountCents; }
                }
            }
            // estación por ruta del producto, categoría, categoría padre
            row.StationId = StationFor(m, p, catalog);
            // This check sits inside the loop so that the product and waiter validation errors
            // above take priority over the conflict.
            if (i == 0 && dup.Count > 0) throw new HubTablesException(409, "conflict");
            if (m.Items.Rows.ContainsKey(row.Id) || items.Any(c => c.Id == row.Id)) throw IdConflict();
            items.Add(row);
        }
        foreach (var row in items) m.Touch(m.Items, row);
        AfterInsertItems(ctx, a, items, b.Tickets);
        KitchenFromLaunch(ctx, a, items, catalog);
        // `ids` en los combos, `id` en las demás líneas del pedido.
        var bodyItems = ctx.BodyIds ? ctx.Body["items"]!.AsArray() : new JsonArray();
        for (var i = 0; i < b.Items.Count && ctx.BodyIds; i++)
        {
            // A combo's rows are found by reference to its input line, since one input can expand
            // into several items.
            var rows = items.Where((_, k) => ReferenceEquals(plan[k].In, b.Items[i]))
                .Select(c => c.Id).ToList();
            if (b.Items[i].IsCombo) bodyItems[i]!["ids"] =
                new JsonArray(rows.Select(x => (JsonNode)x).ToArray());
            else bodyItems[i]!["id"] = rows[0];
        }
        return LaunchResult(ctx, id, waiterId, a.TableNumber, 201);
    }

    private HubTablesResponse LaunchResult(
        Ctx ctx, string id, string waiterId, int? tableNumber, int status)
    {
        var acc = ctx.M.Accounts[id];
        if (acc == null || !ctx.Visible(acc))
            return Ok(new JsonObject
            {
                ["id"] = id, ["visible"] = false, ["waiterId"] = waiterId,
                ["tableNumber"] = tableNumber,
            }, status);
        return Ok(LoadAccount(ctx, id), status);
    }

    private static string? PizzaNote(ItemRow i) => i.Pizza?["note"] is JsonValue v
        && v.TryGetValue<string>(out var s) ? s : null;

    /// <summary>Estación del producto: su ruta, su <c>category_id</c>, la de la
    /// categoría padre; la que aparece antes gana. Una estación borrada cuenta como ausente.
    /// El padre se busca en la foto del catálogo.</summary>
    private static string? StationFor(ModuleState m, HubProduct p, HubCatalogView catalog)
    {
        bool Live(StationRouteRow r) => !r.Removed
            && m.Stations[r.StationId] is { DeletedAt: null };
        // Lookup order is the product route, then its category, then the parent category; a
        // removed route or a deleted station falls through to the next, and null means no station.
        var own = m.Routes["product|" + p.Id];
        if (own != null && Live(own)) return own.StationId;
        if (p.CategoryId is { } c)
        {
            var cat = m.Routes["category|" + c];
            if (cat != null && Live(cat)) return cat.StationId;
            if (catalog.CategoryParents.TryGetValue(c, out var par) && par != null)
            {
                var parR = m.Routes["category|" + par];
                if (parR != null && Live(parR)) return parR.StationId;
            }
        }
        return null;
    }
}
