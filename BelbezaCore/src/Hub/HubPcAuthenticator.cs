/*
 * Logs a member in against a hub login service and roster that live in the same process, and turns
 * the service's error codes into offline login failures. The service and the roster are fetched
 * through delegates on every call, so if either is absent at that moment the result is
 * offline_no_hub. A successful login whose role is refused, or that finds no current roster, is
 * logged out again so its token does not stay open. LogoutAsync ends the session only when it
 * carries a local token.
 */
using System.Security.Cryptography;
using Belbeza.Core.Hub.Client;

namespace Belbeza.Core.Hub;

/// <summary>PC/Windows/Linux: login contra o host in-process.</summary>
public sealed class HubPcAuthenticator : IOfflineAuthenticator
{
    private readonly Func<HubLoginService?> _logins;
    private readonly Func<HubRosterStore?> _roster;
    private readonly string _deviceId;

    public HubPcAuthenticator(Func<HubLoginService?> logins, Func<HubRosterStore?> roster, string deviceId)
    {
        _logins = logins;
        _roster = roster;
        _deviceId = deviceId;
    }

    public Task<OfflineLoginResult> LoginAsync(string who, string password, CancellationToken ct = default)
        => Task.Run(() => Login(who, password), ct);

    private OfflineLoginResult Login(string who, string password)
    {
        var logins = _logins();
        var roster = _roster();
        if (logins is null || roster is null)
            return OfflineLoginResult.Fail("offline_no_hub");

        var res = logins.Login(_deviceId, who, password);
        switch (res.Error)
        {
            case "no_roster":
                return OfflineLoginResult.Fail("offline_hub_not_ready");
            case "login_locked":
                return OfflineLoginResult.Fail("login_locked", res.Until);
            // Any other non-null error becomes invalid_login; a null error falls through to the
            // success path.
            case not null:
                return OfflineLoginResult.Fail("invalid_login");
        }
        var m = res.Member!;
        if (!OfflineLogin.RoleAllowed(m.Role))
        {
            logins.Logout(_deviceId, res.Token!);
            return OfflineLoginResult.Fail("offline_role");
        }

        var cur = roster.Current;
        if (cur is null)
        {
            logins.Logout(_deviceId, res.Token!);
            return OfflineLoginResult.Fail("offline_role");
        }
        return new OfflineLoginResult(OfflineLogin.HubMeOf(m, cur, roster.Device(_deviceId)), LocalToken: res.Token);
    }

    public Task LogoutAsync(OfflineLoginResult session, CancellationToken ct = default)
    {
        if (session.LocalToken is { } token)
            _logins()?.Logout(_deviceId, token);
        return Task.CompletedTask;
    }
}
