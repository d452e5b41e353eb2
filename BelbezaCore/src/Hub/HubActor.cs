namespace Belbeza.Core.Hub;

/// <summary>
/// O "quem" de uma ação no Sync Hub: quem agiu (<see cref="Member"/>) e, quando a ação é
/// operacional do PDV, de qual terminal veio (<see cref="DeviceId"/>).
/// <para>Imutável por desenho: as duas identidades (usuário e terminal) andam juntas para
/// nunca saírem dessincronizadas.</para>
/// <para><see cref="UserId"/> e os níveis vêm da credencial de transporte (<see cref="HubRosterMember"/>).</para>
/// </summary>
public sealed record HubActor(HubRosterMember Member, string? DeviceId)
{
    /// <summary>Id preservado no histórico local.</summary>
    public string UserId => Member.UserId;

    /// <summary>Nível concedido (0..15) para um módulo; <c>0</c> se ausente.</summary>
    public int Level(string module) => Member.Level(module);

    /// <summary>Subfunção local (0/1/2); tolerante a dado desconhecido.</summary>
    public int Policy(string id) => Member.Policies != null
        && Member.Policies.TryGetValue(id, out var v)
        ? v
        : 0;

    /// <summary>Nome do usuário no histórico (nunca vazio, ≤100 chars).</summary>
    public static string UserName(HubRosterMember m)
    {
        // Whitespace-only names count as missing; the name is trimmed, while login and email are
        // used untrimmed.
        var name = m.Name?.Trim();
        if (!string.IsNullOrEmpty(name)) return Left(name, 100);
        if (!string.IsNullOrEmpty(m.Login)) return Left(m.Login, 100);
        // An email that starts with '@' yields an empty local part, which falls through to "-".
        var fallback = (m.Email ?? "").Split('@')[0];
        return Left(fallback.Length > 0 ? fallback : "-", 100);
    }

    /// <summary>Campo "autorizado por" (cancelamento/reabertura/sangria): nunca vazio.</summary>
    public static string ActorName(HubRosterMember m)
    {
        // Unlike UserName, login is skipped and the whole email is kept; with no name or email the
        // result is "-".
        var name = m.Name?.Trim();
        return Left(string.IsNullOrEmpty(name) ? (m.Email ?? "-") : name, 100);
    }

    /// <summary>
    /// Truncation counts UTF-16 chars, so a surrogate pair at position n can be split.
    /// </summary>
    internal static string Left(string s, int n) => s.Length <= n ? s : s[..n];
}
