namespace Belbeza.Core.Hub;

using Belbeza.Core.Api;
using Belbeza.Core.Kitchen;

/// <summary>Entrada offline pelo computador central da loja: códigos de erro, mensagens e o /me montado a partir do roster do hub.</summary>
public static class OfflineLogin
{
    /// <summary>Qualquer papel não vazio pode tentar a entrada offline.</summary>
    public static bool RoleAllowed(string role) => !string.IsNullOrEmpty(role);

    /// <summary>O papel do usuário não permite entrar pelo caminho offline.</summary>
    public const string RoleNotAllowed = "offline_role";

    /// <summary>Este aparelho ainda não conhece o computador central da loja.</summary>
    public const string NoHub = "offline_no_hub";

    /// <summary>O computador central não respondeu.</summary>
    public const string HubUnreachable = "offline_hub_unreachable";

    /// <summary>O computador central respondeu, mas ainda não recebeu os usuários da loja.</summary>
    public const string HubNotReady = "offline_hub_not_ready";

    /// <summary>Tempo máximo de espera pelo cloud antes de cair no caminho offline.</summary>
    public static readonly TimeSpan CloudTimeout = TimeSpan.FromSeconds(5);

    /// <summary>O cloud está fora do ar: sem rede, ou 502 a 504.</summary>
    public static bool CloudUnreachable(ApiException e) => e.Offline || e.Status is >= 502 and <= 504;

    /// <summary>
    /// Returns null when there is no error. An unknown code falls into a generic message that
    /// includes the code itself.
    /// </summary>
    public static string? Message(OfflineLoginResult r, Func<DateTimeOffset, DateTimeOffset>? toLocal = null) => r.Error switch
    {
        null => null,
        "invalid_login" => ApiMessages.Of("invalid_login", 401),
        "login_locked" when r.Until is { } until => "Muitas tentativas erradas. Tente de novo às " + (toLocal ?? Sp)(until).ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture) + ".",
        "login_locked" => ApiMessages.Of("login_locked", 429),
        RoleNotAllowed => "Sem internet: este usuário não pode entrar pelo computador da loja. Entre quando a internet voltar.",
        NoHub => "Sem internet. Este computador ainda não conhece o computador central da loja: entre uma vez com internet.",
        HubUnreachable => "Sem internet e sem resposta do computador central da loja. Confira se ele está ligado, com o BELBEZA aberto, e na mesma rede.",
        HubNotReady => "Sem internet. O computador central ainda não recebeu os usuários da loja: ele precisa ter ficado ligado com internet ao menos uma vez.",
        _ => "Sem internet: não foi possível entrar pelo computador da loja (" + r.Error + ").",
    };

    public static DateTimeOffset Sp(DateTimeOffset at) => KitchenTiming.Sp(at);

    /// <summary>/me do aparelho montado no hub: a empresa do último /me em cache, com nome e papel do roster; sem cache, só o que o roster tem.</summary>
    public static MeInfo Me(HubMe me, MeCompany? cachedCompany)
    {
        var rc = me.Company;
        // The cached company is reused only when it has the same id as the roster's company. Name,
        // trade name and role always come from the roster, so a stale cache never overrides them.
        MeCompany company = cachedCompany is not null && cachedCompany.Id == rc.Id
            ? cachedCompany with { Name = rc.Name, TradeName = rc.TradeName, Role = me.Role }
            : new MeCompany(rc.Id, rc.Name, rc.TradeName, "", me.Role, null, null, null, null, null, null, null, null, null, null, null, null, false, null);
        // An empty name counts as missing, just like null.
        var name = me.User.Name is { Length: > 0 } n ? n : me.User.Login ?? me.User.Email; // sem nome, o login; sem login, o e-mail
        return new MeInfo(new MeUser(me.User.Id, me.User.Email, name), company, me.Access, me.Policies, rc.Modules, null, me.Device is { } d ? new MeDevice(d.Id, d.Name, d.Modules) : null);
    }

    /// <summary>HubMe de um membro do roster, com o aparelho quando houver.</summary>
    public static HubMe HubMeOf(HubRosterMember m, HubRoster roster, HubRosterDevice? device) => new(new HubUser(m.UserId, m.Name, m.Email, m.Login), m.Role, new HubCompanyInfo(roster.Company.Id, roster.Company.Name, roster.Company.TradeName, roster.Company.Modules), m.Access ?? EmptyAccess, m.Policies ?? EmptyPolicies, device is null ? null : new HubMeDevice(device.Id, device.Name, device.Modules));

    /// <summary>
    /// Shared empty maps stand in for members with no access or policy data, so HubMe never carries
    /// null here.
    /// </summary>
    static readonly IReadOnlyDictionary<string, ModuleAccess> EmptyAccess = new Dictionary<string, ModuleAccess>();
    static readonly IReadOnlyDictionary<string, int> EmptyPolicies = new Dictionary<string, int>();
}
