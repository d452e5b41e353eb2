/*
 * Logs in through a remote hub client and maps its error codes onto the same offline failure codes
 * the in-process login uses. An unlisted error becomes offline_hub_unreachable when the outcome is
 * marked unreachable; otherwise it is passed on as it came, or as "error" when it is null. A login
 * whose role is refused is logged out on the client before it fails with offline_role.
 */
using System.Security.Cryptography;
using Belbeza.Core.Hub.Client;

namespace Belbeza.Core.Hub;

/// <summary>Tablet/celular: login pelo cliente do hub remoto.</summary>
public sealed class HubRemoteAuthenticator : IOfflineAuthenticator
{
    private readonly HubClient _client;

    public HubRemoteAuthenticator(HubClient client) => _client = client;

    public async Task<OfflineLoginResult> LoginAsync(string who, string password, CancellationToken ct = default)
    {
        var outcome = await _client.LoginAsync(who, password, ct).ConfigureAwait(false);
        if (!outcome.Ok)
            return outcome.Error switch
            {
                "no_hub" or "disabled" => OfflineLoginResult.Fail("offline_no_hub"),
                "hub_unreachable" => OfflineLoginResult.Fail("offline_hub_unreachable"),
                "hub_not_ready" => OfflineLoginResult.Fail("offline_hub_not_ready"),
                "login_locked" => OfflineLoginResult.Fail("login_locked", outcome.Until),
                "invalid_login" or "invalid_body" => OfflineLoginResult.Fail("invalid_login"),
                _ => outcome.Unreachable
                    ? OfflineLoginResult.Fail("offline_hub_unreachable")
                    : OfflineLoginResult.Fail(outcome.Error ?? "error"),
            };

        var r = outcome.Result!;
        if (!OfflineLogin.RoleAllowed(r.Role))
        {
            await _client.LogoutAsync(ct).ConfigureAwait(false);
            return OfflineLoginResult.Fail("offline_role");
        }

        // LocalToken stays unset here: LogoutAsync ignores the session and asks the client to log
        // out.
        return new OfflineLoginResult(new HubMe(r.User, r.Role, r.Company, r.Access, r.Policies, r.Device));
    }

    public Task LogoutAsync(OfflineLoginResult session, CancellationToken ct = default)
        => _client.LogoutAsync(ct);
}
