using System.Text.Json;

namespace Belbeza.Core.Hub;

/// <summary>
/// Store do snapshot de caixa: guarda o último JSON recebido
/// (meta <see cref="MetaKey"/>, persistido) e injeta no <see cref="HubTablesEngine"/>.
/// O store só guarda bytes + parseia.
/// </summary>
public sealed class HubCashStore
{
    HubDb _db;
    IHubCloud _cloud;
    HubTablesEngine _engine;

    public const string MetaKey = "cash_snapshot";

    public HubCashStore(HubDb db, IHubCloud cloud, HubTablesEngine engine)
    {
        _db = db; _cloud = cloud; _engine = engine;
    }

    /// <summary>Carrega o snapshot persistido e injeta no motor (boot, antes de qualquer fetch). JSON inválido
    /// (legado, corrupção) = snapshot vazio no motor.</summary>
    public void Load()
    {
        var json = _db.Meta(MetaKey);
        // With no stored snapshot, nothing is set on the engine.
        if (json is null) return;
        try { _engine.SetCashSnapshot(Parse(json)); }
        catch (JsonException) { _engine.SetCashSnapshot(null); }
    }

    /// <summary>Busca fresca; 304 ou resposta sem JSON = devolve false. Json novo = persiste + injeta.</summary>
    public async Task<bool> RefreshAsync(CancellationToken ct = default)
    {
        // The current version is sent so the cloud can answer 304 when nothing has changed.
        var r = await _cloud.CashAsync(_engine.CashSnapshot?.Version, ct).ConfigureAwait(false);
        if (r.NotModified || r.Json is not { } json) return false;
        // Parsing comes first, so an invalid response throws before anything is stored and the
        // previous snapshot stays in both the database and the engine.
        var snap = Parse(json); // sobe exceção se inválido
        _db.SetMeta(MetaKey, json);
        _engine.SetCashSnapshot(snap);
        return true;
    }

    /// <summary>Parse + validação mínima do contrato: resposta incompleta é recusada.</summary>
    internal static HubCashSnapshot Parse(string json)
    {
        var s = JsonSerializer.Deserialize(json, HubJson.Default.HubCashSnapshot)
                ?? throw new JsonException("foto do caixa vazia");
        // Rejects a missing version, missing sessions, and any null session or session without an
        // id or totals; an empty sessions list is accepted.
        if (string.IsNullOrEmpty(s.Version) || s.Sessions is null || s.Sessions.Any(x => x is null || string.IsNullOrEmpty(x.Id) || x.Totals is null))
            throw new JsonException("foto do caixa incompleta");
        return s;
    }
}
