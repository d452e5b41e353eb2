namespace Belbeza.Core.Hub;

using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Belbeza.Core.Kitchen;
using Belbeza.Core.Sales;

public sealed partial class HubTablesEngine : IDisposable
{
    /// <summary>
    /// Entrada das rotas do hub: confere se o módulo está ligado no aparelho e repassa
    /// pra venda, mesa, comandeira, caixa ou estado genérico.
    /// </summary>
    public async Task<HubTablesResponse> HandleAsync(HubTablesRequest req, CancellationToken ct = default)
    {
        // A null request throws before the try, so the caller gets ArgumentNullException rather
        // than a JSON error response.
        ArgumentNullException.ThrowIfNull(req);
        try
        {
            var (path, query) = Split(req.Target);
            if (!path.StartsWith(Prefix, StringComparison.Ordinal)) throw new HubTablesException(404, "not_found");
            var parts = path.Substring(Prefix.Length).Split('/');
            var module = parts[0];
            // Only these module names are routed. Any other first segment after the prefix answers
            // 404 before the roster is read.
            var known = module == "tables" || module == "tabs" || module == "kitchen"
                || module == ComandeiraModule || module == CashModule || module == SalesModule;
            if (!known) throw new HubTablesException(404, "not_found");

            var roster = _roster();
            var deviceModules = roster?.Devices.FirstOrDefault(d => d.Id == req.Actor.DeviceId)?.Modules;
            // Reads and writes can map to different access modules, so the device check uses both
            // the module and the HTTP method. A device that is not in the roster, or a roster that
            // is null, passes null modules to Allows.
            if (!DeviceModules.Allows(deviceModules, AccessModuleOf(module, req.Method)))
                throw new HubTablesException(403, "module_disabled_on_device");

            var route = new Route(req.Method.ToUpperInvariant(), parts.Skip(1).ToArray(), query, req.Body, path, req.InProcess);
            if (module == SalesModule)
                return IsSaleReadRoute(req.Method, path)
                    ? await DispatchSalesReadAsync(req.Actor, route, ct).ConfigureAwait(false)
                    : await DispatchSaleAsync(req.Actor, route, ct).ConfigureAwait(false);
            if (module == "kitchen") return await DispatchKitchenAsync(req.Actor, route, ct).ConfigureAwait(false);
            if (module == ComandeiraModule) return await DispatchComandeiraAsync(req.Actor, route, ct).ConfigureAwait(false);
            if (module == CashModule) return await DispatchCashAsync(req.Actor, route, ct).ConfigureAwait(false);
            // Tables and tabs both go to the generic dispatcher, each with its own state object.
            return await DispatchAsync(req.Actor, State(module), route, ct).ConfigureAwait(false);
        }
        catch (HubTablesException e) { return new HubTablesResponse(e.Status, e.Body().ToJsonString()); }
        catch (Exception e) when (e is not OutOfMemoryException and not StackOverflowException)
        {
            // A cancel is rethrown only when this caller's token asked for it; any other
            // OperationCanceledException is treated as an internal fault and answered with 500.
            if (e is OperationCanceledException && ct.IsCancellationRequested) throw;
            // Erro interno sai 500 com corpo JSON fixo (nunca texto do banco).
            Fault?.Invoke(this, e);
            return new HubTablesResponse(500, new JsonObject { ["error"] = InternalError, ["message"] = InternalMessage }.ToJsonString());
        }
    }

    /// <summary>Resposta igual à da API na nuvem: status e corpo JSON prontos pra repassar.</summary>
    public async Task<HubTablesResponse> DispatchAsync(string target, string method, string deviceId, bool isHub, ReadOnlyMemory<byte> body, CancellationToken ct = default)
    {
        try
        {
            var (path, _) = Split(target ?? "");
            // This entry answers only POST. Any other method gets the same 404 as an unknown path,
            // so the response does not reveal that the route exists.
            if (!string.Equals(method, "POST", StringComparison.OrdinalIgnoreCase)) throw new HubTablesException(404, "not_found");

            // The gate is held from here until the finally, so kitchen changes and their commit
            // never interleave with another request.
            await EnterAsync(ct).ConfigureAwait(false);
            try
            {
                // O tablet só usa a mesa depois da licença comprovar o módulo.
                var roster = _roster();
                if (roster is null || !roster.Company.Modules.Contains("kitchen", StringComparer.Ordinal))
                    throw new HubTablesException(403, "module_inactive");
                if (!_kitchen.Loaded) throw new HubTablesException(503, "hub_not_ready");

                try
                {
                    var res = DeviceRoute(deviceId, isHub, path, body);
                    // The commit happens only when something changed, which lets a route with no
                    // edits skip the database write.
                    if (_kitchen.Dirty.Count > 0)
                        _db.CommitMany(
                            [new HubCommit("kitchen", _kitchen.TakeChanges(), _kitchen.Version, _kitchen.CloudVersion)],
                            _epoch());
                    return res;
                }
                catch
                {
                    // Se a escrita falhou, o que já foi mexido na instância volta do banco.
                    ReloadKitchen();
                    throw;
                }
            }
            finally { _gate.Release(); }
        }
        catch (HubTablesException e) { return new HubTablesResponse(e.Status, e.Body().ToJsonString()); }
    }

    /// <summary>
    /// Leitura da mesa: exige mesa ≥ 1 (ou produtos ≥ 1 quando a leitura é de config) e
    /// o módulo de cozinha ativo na licença; a resposta sai de <paramref name="read"/>.
    /// </summary>
    public async Task<HubTablesResponse> KitchenReadAsync(HubActor actor, bool configRead, Func<HubTablesResponse> read, CancellationToken ct = default)
    {
        await EnterAsync(ct).ConfigureAwait(false);
        try
        {
            if (!_kitchen.Loaded) throw new HubTablesException(503, "hub_not_ready");
            // Product read level alone is enough only for config reads. Every other read needs
            // kitchen level 1 or higher.
            if (actor.Level("kitchen") >= 1 || (configRead && actor.Level("products") >= 1))
            {
                var roster = _roster();
                if (roster is not null && roster.Company.Modules.Contains("kitchen", StringComparer.Ordinal))
                    return read();
            }
            // A missing license module and missing permissions both answer the same 403
            // "forbidden".
            throw new HubTablesException(403, "forbidden");
        }
        finally { _gate.Release(); }
    }
}
