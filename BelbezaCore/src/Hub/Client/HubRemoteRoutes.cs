using System.Text.Json;
using System.Text.Json.Nodes;
using Belbeza.Core.Api;

namespace Belbeza.Core.Hub.Client;

/// <summary>
/// Roteia requisições do app para o hub pela LAN. <see cref="Modules"/> (tables, tabs,
/// comandeira, kitchen) lista o que este cliente sabe rotear; o hub precisa estar pareado E
/// ANUNCIAR o módulo para que a rota vá até ele. Além deles, <c>cash</c> e as rotas de venda.
/// </summary>
public sealed class HubRemoteRoutes : IApiLocalRoutes
{
    public const string Prefix = "/api/app/";
    public static readonly string[] Modules = ["tables", "tabs", "comandeira", "kitchen"];

    public const string OfflineCode = "hub_offline";
    public const string OfflineMessage = "Sem conexão com o computador da loja. Confira se ele está ligado, com o BELBEZA aberto, e se este computador está na mesma rede.";
    public const string LoginRequiredCode = "hub_login_required";
    public const string LoginRequiredMessage = "Confirme sua senha na faixa do topo (\"Computador da loja\") para usar o computador da loja, inclusive sem internet.";

    private readonly HubClient _hub;
    /// <summary>Este roteador só atende os módulos cujo <c>HubTablesEngine.OfflineOnly</c> coincide com este valor.</summary>
    private readonly bool _cashOnly;

    /// <param name="cashOnly">Seleciona quais módulos este roteador atende.</param>
    public HubRemoteRoutes(HubClient client, bool cashOnly = false)
    {
        _hub = client;
        _cashOnly = cashOnly;
    }

    /// <summary>Módulo da rota, ou <c>null</c> se o hub é alheio a ela.
    /// - <c>/api/app/cash</c> e <c>/api/app/cash/*</c> são o módulo <c>cash</c>.
    /// - As rotas de venda reconhecidas por <c>HubTablesEngine</c> são o módulo <c>sales</c>.
    /// - Os demais módulos vêm de <see cref="Modules"/>; de <c>kitchen</c>, só as rotas que o hub atende.</summary>
    public static string? ModuleOf(string method, string target)
    {
        // The query string is stripped before matching. A null target is treated as empty.
        int q = (target ?? "").IndexOf('?', StringComparison.Ordinal);
        var path = q < 0 ? target ?? "" : target![..q];
        if (!path.StartsWith(Prefix, StringComparison.Ordinal)) return null;
        var rest = path[Prefix.Length..];
        // Cash is matched before sales and the listed modules, so no cash route is claimed by
        // another module.
        if (rest == "cash" || rest.StartsWith("cash/", StringComparison.Ordinal)) return "cash";
        if (HubTablesEngine.IsSaleRoute(method, path) || HubTablesEngine.IsSaleReadRoute(method, path)) return "sales";
        var slash = rest.IndexOf('/', StringComparison.Ordinal);
        // A path with no module segment, such as "/api/app/tables", has no module.
        if (slash <= 0) return null;
        var module = rest[..slash];
        if (!Modules.Contains(module, StringComparer.Ordinal)) return null;
        // Kitchen routes the hub does not serve stay with the cloud.
        if (module == "kitchen" && !HubTablesEngine.KitchenServes(method, path)) return null;
        return module;
    }

    /// <summary>Contas e tickets da comandeira nunca caem na nuvem quando o hub recusa a operação
    /// offline; as demais rotas podem.</summary>
    internal static bool CloudFallbackAllowed(string target) => !target.Contains("/accounts", StringComparison.Ordinal) && !target.Contains("/comandeira/tickets", StringComparison.Ordinal);

    public async Task<LocalApiResponse?> TryHandleAsync(string method, string path, string? body, CancellationToken ct = default)
    {
        // O que o hub anunciou decide, nunca o banco local.
        if (!_hub.Active
            || ModuleOf(method, path) is not { } module) return null;
        // Each router answers only the modules whose OfflineOnly matches its cashOnly flag. For
        // every other module it returns null.
        if (HubTablesEngine.OfflineOnly(module) != _cashOnly) return null;      // cada frente, seu roteador
        // A module the hub did not announce is left to the cloud even when it is routable.
        if (!_hub.Features.Contains(module, StringComparer.Ordinal)) return null;   // o hub não anunciou este módulo

        // Falta a SESSÃO do operador: pede a senha.
        if (!_hub.HasSession) return Error(401, LoginRequiredCode);

        HubRawResponse res;
        // The method is upper-cased because it is part of the signed payload.
        try { res = await _hub.SendAsync(method.ToUpperInvariant(), path, body, true, ct).ConfigureAwait(false); }
        catch (HubUnreachableException) { throw new ApiException(OfflineCode, OfflineMessage); }

        // An error code is parsed only for statuses of 400 and above. Successful bodies pass
        // through untouched.
        switch (res.Status >= 400 ? HubClient.ErrorOf(res.Body)?.Error : null)
        {
            case "operator_required":
                // token inválido: apaga e pede senha outra vez.
                _hub.ClearSession();
                return Error(401, LoginRequiredCode);
            case "not_served_by_hub":
                // o hub não atende mais a rota: refaz o alcance na PRÓXIMA requisição e manda esta
                // pela nuvem.
                _hub.MarkStale();
                // Null means this router does not handle the request, so it goes elsewhere.
                return null;
            case "not_supported_offline":
                // só cai na nuvem com 503 e fora das rotas que não admitem fallback.
                if (res.Status == 503 && CloudFallbackAllowed(path)) return null;
                break;
        }
        // Every other status and body from the hub is returned unchanged.
        return new LocalApiResponse(res.Status, res.Body);
    }

    private static LocalApiResponse Error(int status, string code)
        => new(status, new JsonObject { ["error"] = code }.ToJsonString());
}
