using System.Text.Json;
using Belbeza.Core.Api;

namespace Belbeza.Core.Hub;

/// <summary>
/// Base de referência PDVs e membros da loja: a última cópia que a nuvem confirmou, guardada no banco da
/// central e renovada por <see cref="RefreshAsync"/>.
/// </summary>
public sealed class HubRosterStore : IDisposable
{
    private readonly HubDb _db;
    private readonly IHubCloud _cloud;
    private readonly Func<DateTimeOffset> _now;
    private readonly SemaphoreSlim _gate = new(1, 1);
    private volatile HubRoster? _current;

    public HubRosterStore(HubDb db, IHubCloud cloud, Func<DateTimeOffset>? now = null)
    {
        _db = db;
        _cloud = cloud;
        _now = now ?? (() => DateTimeOffset.UtcNow);
        // If the saved record can't be read, both Current and LastFetchedAt stay null, so a
        // refresh asks the cloud with no known version.
        if (_db.Roster() is (_, var json, var fetchedAt))
        {
            try
            {
                _current = Parse(json);
                LastFetchedAt = DateTimeOffset.FromUnixTimeMilliseconds(fetchedAt);
            }
            catch (JsonException)
            {
                // Cópia quebrada no disco: a próxima consulta confirmada na nuvem troca por uma inteira.
                _current = null;
            }
        }
    }

    /// <summary>
    /// Base da loja; null antes da primeira cópia válida.
    /// </summary>
    public HubRoster? Current => _current;

    /// <summary>Momento UTC da última confirmação da nuvem (inclusa a resposta sem mudança).</summary>
    public DateTimeOffset? LastFetchedAt { get; private set; }

    /// <summary>
    /// Disparado fora do gate quando uma consulta bem-sucedida traz uma versão diferente da anterior.
    /// </summary>
    public event EventHandler<HubRoster>? Changed;

    /// <summary>
    /// Consulta a nuvem com a versão já conhecida; true quando a versão mudou.
    /// </summary>
    public async Task<bool> RefreshAsync(CancellationToken ct = default)
    {
        // The gate allows one refresh at a time, so two calls can't each save a different version
        // or fire Changed out of order.
        await _gate.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            string? known = _current?.Version;
            HubRosterFetch fetch = await _cloud.RosterAsync(known, ct).ConfigureAwait(false);
            // The time is read after the call returns, so it is the moment the cloud answered.
            long now = _now().ToUnixTimeMilliseconds();
            if (fetch.NotModified)
            {
                // A nuvem só diz "não mudou" para a versão que a central já tem em mãos: aqui sem cópia é resposta fora de contrato.
                if (_current is null)
                {
                    throw new ApiException("invalid_response", "Resposta inesperada do servidor.");
                }
                // The stored JSON and version are left as they are; only the fetched-at time moves
                // forward.
                _db.TouchRoster(now);
                LastFetchedAt = DateTimeOffset.FromUnixTimeMilliseconds(now);
                return false;
            }
            HubRoster roster = Parse(fetch.Json);
            // A versão anunciada na resposta tem de casar com a do corpo recebido.
            if (fetch.Version is { } named && named != roster.Version)
            {
                throw new ApiException("invalid_response", "Resposta inesperada do servidor.");
            }
            // The database is saved before _current and the event, so a failed save throws before
            // memory moves ahead of disk.
            _db.SaveRoster(roster.Version, fetch.Json, now);
            LastFetchedAt = DateTimeOffset.FromUnixTimeMilliseconds(now);
            // The first valid copy after start (known null) always counts as a change.
            bool changed = roster.Version != known;
            _current = roster;
            if (changed)
            {
                // Changed is raised while the gate is still held, and a handler's exception passes
                // to the caller of RefreshAsync.
                Changed?.Invoke(this, roster);
            }
            return changed;
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>Aparelho da base pelo id do PDV; null fora da base.</summary>
    public HubRosterDevice? Device(string id)
    {
        // The reference is read into a local once, so a refresh happening in the middle can't mix
        // two versions in one lookup.
        HubRoster? roster = _current;
        return roster?.Devices.FirstOrDefault(d => d.Id == id);
    }

    /// <summary>Membro da loja pelo id da conta; null fora da base.</summary>
    public HubRosterMember? Member(string userId)
    {
        HubRoster? roster = _current;
        return roster?.Members.FirstOrDefault(m => m.UserId == userId);
    }

    public void Dispose() => _gate.Dispose();

    internal static HubRoster Parse(string json)
    {
        HubRoster parsed = JsonSerializer.Deserialize(json, HubJson.Default.HubRoster)
            ?? throw new JsonException("roster vazio");
        // An empty version also counts as incomplete, because that version is what is sent to the
        // cloud as the known one.
        if (string.IsNullOrEmpty(parsed.Version) || parsed.Company is null || parsed.Devices is null || parsed.Members is null)
        {
            throw new JsonException("roster incompleto");
        }
        return parsed;
    }
}
