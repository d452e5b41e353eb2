/*
 * Decides whether a request target belongs to the hub's tables, tabs, kitchen, comandeira, cash
 * and sales routes, which module it names, which module grants access to it, and whether the
 * store's roster serves that module. DispatchAsync matches the method and path segments of a Route
 * and sends each read through ReadAsync and each write through WriteAsync. Both of these check
 * that the module is ready and that the actor's level is high enough before running the work.
 * Bodies are parsed, with a size limit per route, and catalog data is fetched before that work
 * starts, so the await on the catalog happens outside the gate. Payment goes through PayAsync
 * instead: it commits locally, then ConfirmedAsync lets the cloud's answer replace the local
 * response, reject it, or leave it as it is.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Hub;

public sealed partial class HubTablesEngine : IDisposable
{
    /// <summary>True para qualquer <c>target</c> que cai nestas rotas — mesmo errado, para responder
    /// com o erro certo em vez de “não existe” ou “offline”.</summary>
    public static bool Handles(string target)
    {
        // A null target is treated as empty, and only the part before '?' is tested. Cash and
        // sales also match their bare path, so "/api/app/cash?x=1" matches. "/api/app/cashier"
        // does not match, because it is neither the bare path nor the path followed by a slash.
        var path = Split(target ?? "").Path;
        return path.StartsWith("/api/app/tables/", StringComparison.Ordinal)
            || path.StartsWith("/api/app/tabs/", StringComparison.Ordinal)
            || path.StartsWith("/api/app/kitchen/", StringComparison.Ordinal)
            || path.StartsWith("/api/app/comandeira/", StringComparison.Ordinal)
            || path == "/api/app/cash" || path.StartsWith("/api/app/cash/", StringComparison.Ordinal)
            || path == "/api/app/sales" || path.StartsWith("/api/app/sales/", StringComparison.Ordinal);
    }

    /// <summary>Módulo de acesso exigido por uma rota: gravações de vendas exigem <c>pos</c>; leituras
    /// de vendas e os demais módulos usam o próprio módulo.</summary>
    public static string AccessModuleOf(string module, string method = "POST")
    {
        // Only the sales module is remapped. GET, compared case-insensitively so "get" also
        // counts, keeps the sales module. Any other method, including the default POST used when
        // no method is given, needs "pos" instead.
        if (module != SalesModule) return module;
        return string.Equals(method, "GET", StringComparison.OrdinalIgnoreCase)
            ? SalesModule
            : "pos";
    }

    /// <summary>True para os módulos de caixa e vendas.</summary>
    public static bool OfflineOnly(string module) => module is CashModule or SalesModule;

    /// <summary>Módulo de uma rota (primeiro segmento depois do prefixo), ou null fora destas rotas.</summary>
    public static string? ModuleOf(string target)
        => Handles(target) ? Split(target).Path[Prefix.Length..].Split('/')[0] : null;

    /// <summary>Se a loja serve o módulo.</summary>
    public static bool Serves(string? module, HubRoster? roster) => module switch
    {
        CashModule => roster is not null && roster.Company.Modules.Contains(CashModule, StringComparer.Ordinal),
        SalesModule => roster is not null
            && roster.Company.Modules.Contains(CashModule, StringComparer.Ordinal)
            && roster.Company.Modules.Contains("pos", StringComparer.Ordinal),
        ComandeiraModule => roster is not null
            && roster.Company.Modules.Contains(ComandeiraModule, StringComparer.Ordinal)
            && roster.Company.Modules.Contains("tabs", StringComparer.Ordinal),
        _ => true,
    };

    /// <summary>
    /// Splits at the first '?' only, and the '?' is dropped. For example, "a?b?c" gives ("a",
    /// "b?c"), and a target with no '?' gives an empty query.
    /// </summary>
    private static (string Path, string Query) Split(string target)
    {
        var i = target.IndexOf('?', StringComparison.Ordinal);
        return i < 0 ? (target, "") : (target[..i], target[(i + 1)..]);
    }

    /// <summary>Encaminha cada rota à leitura ou à gravação correspondente.</summary>
    private async Task<HubTablesResponse> DispatchAsync(HubActor actor, ModuleState m, Route r, CancellationToken ct)
    {
        // GET readers need read; status changes and full mutations need write.
        if (r.Is("GET", "live"))
        {
            // The query is parsed here, outside ReadAsync, so a malformed query fails before the
            // gate is entered and before the readiness and level checks run.
            var version = ParseLiveQuery(r.Query);
            // The local function is only called by ReadAsync after it holds the gate and the
            // checks have passed, so the read context is built under the gate.
            HubTablesResponse service() => Live(Ctx.Read(this, actor, m), version);
            return await ReadAsync(actor, m, service, ct).ConfigureAwait(false);
        }
        if (r.Is("GET", "accounts", "*"))
        {
            // Parts[1] is the segment that matched the "*" wildcard; later routes take their other
            // ids from Parts[3] in the same way.
            var id = Param(r.Parts[1], "id");
            HubTablesResponse service() => Ok(LoadAccount(Ctx.Read(this, actor, m), id));
            return await ReadAsync(actor, m, service, ct).ConfigureAwait(false);
        }
        if (r.Is("GET", "waiters"))
        {
            HubTablesResponse service() => Ok(WaitersJson(Ctx.Read(this, actor, m)));
            return await ReadAsync(actor, m, service, ct).ConfigureAwait(false);
        }
        if (r.Is("GET", "waiters", "resolve"))
        {
            var login = ParseResolveQuery(r.Query);
            HubTablesResponse service() => Ok(ResolveWaiter(Ctx.Read(this, actor, m), login));
            return await ReadAsync(actor, m, service, ct).ConfigureAwait(false);
        }
        if (r.Is("GET", "areas"))
        {
            HubTablesResponse service() => Ok(AreasJson(m));
            return await ReadAsync(actor, m, service, ct).ConfigureAwait(false);
        }
        if (r.Is("GET", "stations"))
        {
            // The catalog view for the product ids targeted by the module's routes is awaited
            // before ReadAsync, so no catalog I/O happens while the gate is held.
            var view = await _catalog.ViewAsync(
                m.Routes.Values.Where(x => x.TargetKind == "product").Select(x => x.TargetId).ToList(), ct).ConfigureAwait(false);
            HubTablesResponse service() => Ok(StationsJson(m, view));
            return await ReadAsync(actor, m, service, ct).ConfigureAwait(false);
        }
        if (r.Is("GET", "tickets"))
        {
            var (station, done) = ParseTicketsQuery(r.Query);
            HubTablesResponse service() => Ok(TicketsJson(m, station, done));
            return await ReadAsync(actor, m, service, ct).ConfigureAwait(false);
        }

        if (r.Is("POST", "accounts"))
        {
            // Each route passes its own limit to Body. The limits run from 1024 here to 524288 for
            // merge-many. Opening an account and most other account changes require level 2.
            var input = OpenInput.Parse(Body(r, 1024));
            return await WriteAsync(actor, m, r, 2, ctx => Open(ctx, input), ct).ConfigureAwait(false);
        }
        // Pizza and combo menus are fetched before the transaction, along with the products they reference.
        if (r.Is("POST", "accounts", "*", "items"))
        {
            var id = Param(r.Parts[1], "id");
            var input = LaunchInput.Parse(Body(r, 16384));
            // The ids start with the plain products. Pizza and combo items add their products
            // below, through the menu of their line.
            var ids = input.Items.Where(i => !i.IsPizza && !i.IsCombo).Select(i => i.ProductId).ToList();
            PizzaCatalog? pizza = null, acai = null, sorvete = null, burger = null;
            // Distinct means each line's menu is fetched only once. The null-forgiving Line!
            // assumes that every pizza or combo item carries a line.
            foreach (var line in input.Items.Where(i => i.IsPizza || i.IsCombo).Select(i => i.Line!).Distinct())
            {
                var menu = await _catalog.MenuAsync(line, ct).ConfigureAwait(false);
                // The kind of line chooses which slot the menu fills, and any line that is not
                // açaí, sorvete or burger counts as pizza. The slot is set before the null check,
                // so a missing menu still takes the slot.
                if (line.IsAcai) acai = menu; else if (line.IsSorvete) sorvete = menu; else if (line.IsBurger) burger = menu; else pizza = menu;
                if (menu is null) continue;
                ids.AddRange(menu.Sizes.Select(s => s.ProductId));
                // Combo slots may have no product id; OfType<string> drops those nulls before the
                // ids are added.
                ids.AddRange(menu.Combos.SelectMany(c => c.Slots).Select(s => s.ProductId).OfType<string>());
            }
            var view = await _catalog.ViewAsync(ids.Distinct().ToList(), ct).ConfigureAwait(false);
            // The view is copied with the menus only when at least one menu was found; otherwise
            // the plain catalog view goes to Launch unchanged.
            if (pizza is not null || acai is not null || sorvete is not null || burger is not null)
                view = view with { Pizza = pizza, Acai = acai, Sorvete = sorvete, Burger = burger };
            return await WriteAsync(actor, m, r, 2, ctx => Launch(ctx, id, input, view), ct).ConfigureAwait(false);
        }
        if (r.Is("POST", "accounts", "*", "items", "*", "cancel"))
        {
            var id = Param(r.Parts[1], "id");
            var itemId = Param(r.Parts[3], "itemId");
            var input = Input.Parse(Body(r, 1024));
            var quantity = input.Quantity("quantity");
            var reason = input.Reason("reason");
            var eventId = input.Uuid("eventId", optional: true);
            var ticketId = input.Uuid("ticketId", optional: true);
            input.Strict();
            return await WriteAsync(actor, m, r, 2,
                ctx => CancelItem(ctx, id, itemId, quantity, reason, eventId, ticketId), ct).ConfigureAwait(false);
        }
        if (r.Is("POST", "accounts", "*", "items", "service"))
        {
            var id = Param(r.Parts[1], "id");
            var input = Input.Parse(Body(r, 131072));
            // Between 1 and 2000 ids are accepted. Ids repeated under ordinal comparison are then
            // rejected, so a list like [a, a] fails as invalid "itemIds".
            var itemIds = input.UuidList("itemIds", 1, 2000);
            if (itemIds.Distinct(StringComparer.Ordinal).Count() != itemIds.Count)
                throw Input.Invalid("itemIds");
            // A default of false is passed, and the null-forgiving .Value assumes Bool therefore
            // never returns null here.
            var enabled = input.Bool("serviceEnabled", false)!.Value;
            input.Strict();
            return await WriteAsync(actor, m, r, 2, ctx => ItemsService(ctx, id, itemIds, enabled), ct).ConfigureAwait(false);
        }
        if (r.Is("POST", "accounts", "*", "items", "discount"))
        {
            var id = Param(r.Parts[1], "id");
            var input = DiscountInput.Parse(Body(r, 131072));
            return await WriteAsync(actor, m, r, 2, ctx => ItemsDiscount(ctx, id, input), ct).ConfigureAwait(false);
        }
        if (r.Is("POST", "accounts", "*", "unmerge"))
        {
            var id = Param(r.Parts[1], "id");
            var input = UnmergeInput.Parse(Body(r, 262144));
            // An account cannot be unmerged from itself.
            if (input.FromAccountId == id) throw Input.Invalid("fromAccountId");
            return await WriteAsync(actor, m, r, 2, ctx => Unmerge(ctx, id, input), ct).ConfigureAwait(false);
        }
        // Each status route pairs a path segment with the from and to statuses given to
        // ChangeStatus. The first segment that matches wins.
        foreach (var (by, from, to) in StatusRoutes)
            if (r.Is("POST", "accounts", "*", by))
            {
                var id = Param(r.Parts[1], "id");
                return await WriteAsync(actor, m, r, 2, ctx => ChangeStatus(ctx, id, from, to), ct).ConfigureAwait(false);
            }
        if (r.Is("PATCH", "accounts", "*"))
        {
            var id = Param(r.Parts[1], "id");
            var input = Input.Parse(Body(r, 1024));
            // The people count must be at least 1, while coverPeople may be 0. Both fields are
            // optional.
            var people = input.Int("people", 1, MaxPeople, optional: true);
            var coverPeople = input.Int("coverPeople", 0, MaxPeople, optional: true);
            var service = input.Bool("serviceEnabled", optional: true);
            // hasName lets Patch tell a missing customerName apart from one that was sent. When
            // the field is absent, customerName stays null and hasName is false.
            var hasName = input.Has("customerName");
            var customerName = hasName ? input.CustomerName("customerName") : null;
            input.Strict();
            return await WriteAsync(actor, m, r, 2,
                ctx => Patch(ctx, id, people, coverPeople, service, hasName, customerName), ct).ConfigureAwait(false);
        }
        // The old move and transfer routes answer 410 with the FeatureRemoved code instead of
        // falling through to 404.
        if (r.Is("POST", "accounts", "*", "move") || r.Is("POST", "accounts", "*", "transfer"))
            throw new HubTablesException(410, FeatureRemoved, new JsonObject { ["message"] = FeatureRemovedMessage });
        if (r.Is("POST", "accounts", "*", "move-items"))
        {
            var id = Param(r.Parts[1], "id");
            var input = MoveItemsInput.Parse(Body(r, 16384));
            // Moving items to the same account, or listing the same item id twice, fails as
            // invalid_body.
            if (input.ToAccountId == id || input.Items.Select(i => i.ItemId).Distinct(StringComparer.Ordinal).Count() != input.Items.Count)
                throw new HubTablesException(400, "invalid_body");
            // A new account with no table number is only allowed in the tabs module; in any other
            // module it fails as invalid "newAccount".
            if (input.NewAccount is { TableNumber: null } && !m.IsTabs)
                throw Input.Invalid("newAccount");
            return await WriteAsync(actor, m, r, 2, ctx => MoveItemsRoute(ctx, id, input), ct).ConfigureAwait(false);
        }
        if (r.Is("POST", "accounts", "*", "merge"))
        {
            var id = Param(r.Parts[1], "id");
            var input = MergeInput.Parse(Body(r, 262144));
            if (input.FromAccountId == id)
                throw new HubTablesException(400, "invalid_body");
            return await WriteAsync(actor, m, r, 2,
                ctx => Merge(ctx, id, [input.FromAccountId], input.Ids), ct).ConfigureAwait(false);
        }
        if (r.Is("POST", "accounts", "*", "merge-many"))
        {
            var id = Param(r.Parts[1], "id");
            var input = MergeManyInput.Parse(Body(r, 524288));
            // The target cannot appear among its own sources, and no source may appear twice.
            if (input.FromAccountIds.Contains(id) || input.FromAccountIds.Distinct(StringComparer.Ordinal).Count() != input.FromAccountIds.Count)
                throw Input.Invalid("fromAccountIds");
            return await WriteAsync(actor, m, r, 2, ctx => Merge(ctx, id, input.FromAccountIds, input.Ids), ct).ConfigureAwait(false);
        }
        if (r.Is("POST", "accounts", "*", "finish"))
        {
            var id = Param(r.Parts[1], "id");
            return await WriteAsync(actor, m, r, 2, ctx => Finish(ctx, id), ct).ConfigureAwait(false);
        }
        // Só aba: pendura numa mesa pelo id ou pelo número.
        if (m.IsTabs && r.Is("POST", "accounts", "*", "link"))
        {
            var id = Param(r.Parts[1], "id");
            var input = Input.Parse(Body(r, 1024));
            string? table = null; int? number = null;
            // {"tableNumber":5} with no tableId links to table number 5. If tableId is present,
            // including alongside tableNumber, the tableId path is taken. That path accepts null
            // or a missing value, and then passes null to Link.
            if (input.Root.TryGetProperty("tableNumber", out _) && !input.Root.TryGetProperty("tableId", out _))
                number = input.Int("tableNumber", 1, MaxNumber);
            else
                table = input.Uuid("tableId", optional: true, nullable: true);
            input.Strict();
            return await WriteAsync(actor, m, r, 2,
                ctx => number is not null ? LinkNumber(ctx, id, number.Value) : Link(ctx, id, table), ct).ConfigureAwait(false);
        }
        // Resetting the numbering needs level 3 and exists only for tabs. In other modules the
        // request falls through to not_found.
        if (m.IsTabs && r.Is("POST", "numbering", "reset"))
        {
            return await WriteAsync(actor, m, r, 3, ResetNumbering, ct).ConfigureAwait(false);
        }
        if (r.Is("POST", "accounts", "*", "cancel"))
        {
            var id = Param(r.Parts[1], "id");
            var input = Input.Parse(Body(r, 1024));
            var reason = input.Reason("reason");
            input.Strict();
            return await WriteAsync(actor, m, r, 2, ctx => CancelAccount(ctx, id, reason), ct).ConfigureAwait(false);
        }

        // The preview is a local read; paying commits locally and then asks the cloud to confirm.
        if (r.Is("POST", "accounts", "*", "pay", "preview"))
        {
            var id = Param(r.Parts[1], "id");
            // The preview is a POST but goes through ReadAsync, so it needs only the read level
            // and writes nothing.
            var input = PreviewInput.Parse(Body(r, 32768));
            HubTablesResponse service() => Ok(PayPreview(Ctx.Read(this, actor, m), id, input));
            return await ReadAsync(actor, m, service, ct).ConfigureAwait(false);
        }

        if (r.Is("POST", "accounts", "*", "pay"))
        {
            var id = Param(r.Parts[1], "id");
            var input = PayInput.Parse(Body(r, 32768));
            // The payment methods are fetched before the commit, for the same reason the catalog
            // is fetched early for launches.
            var catalogMethods = await _catalog.PaymentMethodsAsync(ct).ConfigureAwait(false);
            return await PayAsync(actor, m, r, id, new PayContext(input, catalogMethods), ct).ConfigureAwait(false);
        }

        // A station is also the device's routing context; accepting only a bare device id would
        // let a valid login in one station claim tickets for another.
        if (r.Is("POST", "tickets", "claim"))
        {
            // The claim takes 1 to 20 station ids and a trimmed device name of 1 to 80 characters.
            // It needs only level 1 and is committed with logged set to false.
            var input = Input.Parse(Body(r, 2048));
            var stations = input.UuidList("stationIds", 1, 20);
            var device = input.TrimmedText("device", 1, 80);
            input.Strict();
            return await WriteAsync(actor, m, r, 1, ctx => Claim(ctx, stations, device), ct, logged: false).ConfigureAwait(false);
        }

        if (r.Is("POST", "tickets", "*", "done"))
        {
            var id = Param(r.Parts[1], "id");
            // Marking a ticket done needs only level 1, the same as claiming.
            return await WriteAsync(actor, m, r, 1, ctx => TicketDone(ctx, id), ct).ConfigureAwait(false);
        }

        // Voz, configurações, áreas e estações ainda não gravam pela central.
        if (r.Is("POST", "voice") || r.Is("PUT", "settings")
            || r.Is("POST", "areas") || r.Is("PATCH", "areas", "*") || r.Is("DELETE", "areas", "*")
            || r.Is("POST", "stations") || r.Is("PATCH", "stations", "*")
            || r.Is("DELETE", "stations", "*") || r.Is("PUT", "stations", "*", "routes"))
            throw NotOffline();
        // Any method and path that matched no branch above ends here as 404.
        throw new HubTablesException(404, "not_found");
    }

    /// <summary>Erro para as ações que a central da loja ainda não faz sem internet.</summary>
    internal static HubTablesException NotOffline()
        => new(503, "not_supported_offline", new JsonObject { ["message"] = NotOfflineMessage });

    /// <summary>Pagamento em dois tempos: grava local e, quando a gravação gerou operação, pede a
    /// confirmação da nuvem.</summary>
    private async Task<HubTablesResponse> PayAsync(HubActor actor, ModuleState m, Route r, string id, PayContext pc, CancellationToken ct)
    {
        // The callback passed to CommitAsync sets op. It stays null when the commit produced no
        // operation, and then the local response is returned without asking the cloud.
        HubOp? op = null;
        // The pre-check repeats WriteAsync's check at level 2, but Pay is committed through
        // CommitAsync directly so the generated operation can be captured.
        var local = await CommitAsync(actor, m, r,
            () => { Ready(m); if (actor.Level(m.Module) < 2) throw new HubTablesException(403, "forbidden"); },
            ctx => Pay(ctx, id, pc), m.Module, true, ct, true,
            o => op = o).ConfigureAwait(false);
        return op is null ? local
            : await ConfirmedAsync(local, op, m.Module, ct).ConfigureAwait(false);
    }

    /// <summary>Resposta da confirmação da nuvem: aplicada, substitui a local e atualiza o módulo em
    /// segundo plano; recusada, atualiza o módulo antes, avisa <paramref name="rejected"/> e devolve o
    /// erro da nuvem; pendente, sem confirmação ou com falha, fica a resposta local.</summary>
    private async Task<HubTablesResponse> ConfirmedAsync(HubTablesResponse local, HubOp op, string? module,
        CancellationToken ct, Action<string?>? rejected = null)
    {
        // With no confirmer, with the cloud known to be offline, or when the call fails with one of the listed errors, the local
        // result stands as the answer.
        if (Confirm is null || CloudOffline?.Invoke() == true) return local;
        // The listed exceptions, including cancellation, are swallowed and the local response is
        // kept. Any other exception propagates to the caller.
        HubReplayItem? cloud;
        try { cloud = await Confirm(op, ct).ConfigureAwait(false); }
        catch (Exception ex) when (ex is ApiException or System.Net.Http.HttpRequestException
            or OperationCanceledException or JsonException or InvalidOperationException or SqliteException) { return local; }
        if (cloud is null) return local;
        // A duplicate takes the status of the original. For example, Status "duplicate" with
        // OriginalStatus null is handled as "applied".
        var status = cloud.Status == "duplicate" ? cloud.OriginalStatus ?? "applied" : cloud.Status;
        if (status == "applied" && cloud.Response is { ValueKind: JsonValueKind.Object } response)
        {
            // The cloud response is re-parsed so it can be edited; "offline" is set to false on
            // the copy before it is returned.
            var body = (JsonObject)JsonNode.Parse(response.GetRawText())!;
            body["offline"] = false;
            // RefreshModule is read once into a local, so the null check and the call use the same
            // delegate. The refresh runs on its own task and is not awaited, so the applied
            // response comes back without waiting.
            if (module is not null) { var refresh = RefreshModule; if (refresh is not null) _ = Task.Run(() => RefreshQuietly(refresh, module)); }
            // The cloud's HTTP status is used when it has one; otherwise the status of the local
            // response is kept.
            return new HubTablesResponse(cloud.HttpStatus ?? local.Status, body.ToJsonString());
        }
        if (status == "rejected")
        {
            // Unlike the applied case, the refresh is awaited here, so the module is updated
            // before the caller receives the rejection.
            if (module is not null && RefreshModule is { } refresh) await RefreshQuietly(refresh, module).ConfigureAwait(false);
            rejected?.Invoke(cloud.Code);
            // The cloud's object body is passed through as it is. Without one, the body becomes
            // {"error": code}, or "rejected" when there is no code, with status 409 unless the
            // cloud gave one.
            var body = cloud.Response is { ValueKind: JsonValueKind.Object } r
                ? r.GetRawText() : new JsonObject { ["error"] = cloud.Code ?? "rejected" }.ToJsonString();
            return new HubTablesResponse(cloud.HttpStatus ?? 409, body);
        }
        return local;   // pendente: segue o otimistico até o pull trazer a conclusão
    }

    /// <summary>
    /// The refresh runs with CancellationToken.None, so it is not tied to the request that started
    /// it. Only the listed exception types are swallowed.
    /// </summary>
    private static async Task RefreshQuietly(Func<string, CancellationToken, Task> refresh, string module)
    {
        try { await refresh(module, CancellationToken.None).ConfigureAwait(false); }
        catch (Exception ex) when (ex is ApiException or JsonException or SqliteException
            or System.Net.Http.HttpRequestException or OperationCanceledException or InvalidOperationException) { }
    }

    /// <summary>Leituras sob o gate: exige o módulo pronto e o nível de leitura do ator.</summary>
    private async Task<HubTablesResponse> ReadAsync(HubActor actor, ModuleState m, Func<HubTablesResponse> read, CancellationToken ct)
    {
        // The gate is entered before the try block, so the finally only releases a gate that was
        // actually entered. If EnterAsync throws, nothing is released.
        await EnterAsync(ct).ConfigureAwait(false);
        try
        {
            Ready(m);
            // Level 1 is enough for reads. Writes ask WriteAsync for level 1, 2 or 3, depending on
            // the route.
            if (actor.Level(m.Module) < 1) throw new HubTablesException(403, "forbidden");
            return read();
        }
        finally { _gate.Release(); }
    }

    /// <summary>Gravações: exigem o módulo pronto e o nível pedido antes de gravar.</summary>
    private Task<HubTablesResponse> WriteAsync(HubActor actor, ModuleState m, Route r, int level,
        Func<Ctx, HubTablesResponse> write, CancellationToken ct, bool logged = true)
        => CommitAsync(actor, m, r,
            () => { Ready(m); if (actor.Level(m.Module) < level) throw new HubTablesException(403, "forbidden"); },
            write, m.Module, true, ct, logged);

}
