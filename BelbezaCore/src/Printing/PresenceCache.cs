using System.Collections.Concurrent;

namespace Belbeza.Core.Printing;

/// <summary>
/// Cinco segundos (por padrão) de vida para cada sondagem: sondar USB (enumera aparelhos),
/// serial (abre a porta) e TCP (conecta na rede) a cada pedido vira lentidão.
///
/// Falha conta como ausente: um Status que lança derrubaria a tela de Aparelhos inteira.
/// </summary>
public sealed class PresenceCache
{
    private readonly Func<DateTimeOffset> _now;
    /// <summary>
    /// Each entry stores the task itself, so concurrent callers share one probe, and the time the
    /// probe started.
    /// </summary>
    private readonly ConcurrentDictionary<string, (DateTimeOffset At, Task<bool> Value)> _entries;

    public PresenceCache(Func<DateTimeOffset>? now = null, TimeSpan? ttl = null)
    {
        _now = now ?? (() => DateTimeOffset.UtcNow);
        Ttl = ttl ?? TimeSpan.FromSeconds(5);
        // Keys are case-sensitive: "USB001" and "usb001" are cached separately.
        _entries = new(StringComparer.Ordinal);
    }

    /// <summary>Por quanto tempo uma resposta vale.</summary>
    public TimeSpan Ttl { get; }

    /// <summary>
    /// Devolve a resposta da chave dentro do TTL OU a de um pedido ainda em voo: duas telas pedindo
    /// o mesmo aparelho não disparam duas enumerações de USB. Com <paramref name="fresh"/> sempre sonda de novo.
    /// </summary>
    public Task<bool> GetAsync(string key, Func<Task<bool>> probe, bool fresh = false)
    {
        ArgumentNullException.ThrowIfNull(key);
        ArgumentNullException.ThrowIfNull(probe);

        var now = _now();
        if (!fresh && _entries.TryGetValue(key, out var current))
        {
            // Sondagem em voo sempre vale; concluída, só dentro do TTL.
            if (!current.Value.IsCompleted || now - current.At < Ttl)
            {
                return current.Value;
            }
        }

        var task = Safe(probe);
        // Overwrites without checking, so two racing callers can each start a probe; the last one
        // written is what later callers see.
        _entries[key] = (now, task);
        return task;
    }

    /// <summary>Último resultado conhecido, mesmo vencido. Null se ainda não há resultado.</summary>
    public bool? Last(string key)
    {
        // Faulted or cancelled tasks report null, like an unknown key; Safe turns probe exceptions
        // into false, so only cancellation ends up here.
        return _entries.TryGetValue(key, out var e) && e.Value.IsCompletedSuccessfully ? e.Value.Result : null;
    }

    /// <summary>
    /// Vence todas as respostas já concluídas, mantendo os resultados para <see cref="Last"/>:
    /// a próxima consulta sonda de novo. Sondagens ainda em voo continuam valendo.
    /// </summary>
    public void Expire()
    {
        foreach (var key in _entries.Keys)
        {
            if (_entries.TryGetValue(key, out var e) && e.Value.IsCompleted)
            {
                // MinValue makes now - At exceed any TTL, forcing a new probe while keeping the
                // task for Last.
                _entries[key] = (DateTimeOffset.MinValue, e.Value);
            }
        }
    }

    /// <summary>
    /// Exceptions become false, so a cached task always completes successfully unless memory runs
    /// out.
    /// </summary>
    private static async Task<bool> Safe(Func<Task<bool>> probe)
    {
        try
        {
            return await probe().ConfigureAwait(false);
        }
        catch (Exception exc) when (exc is not OutOfMemoryException)
        {
            // Na dúvida diz que está desligado. OutOfMemory propaga.
            return false;
        }
    }
}
