/*
 * Declares offline login, where LoginAsync returns an OfflineLoginResult that LogoutAsync later
 * takes as its session argument.
 */
using System.Security.Cryptography;
using Belbeza.Core.Hub.Client;

namespace Belbeza.Core.Hub;
/// <summary>Porta única do login offline.</summary>
public interface IOfflineAuthenticator
{
    Task<OfflineLoginResult> LoginAsync(string who, string password, CancellationToken ct = default);
    Task LogoutAsync(OfflineLoginResult session, CancellationToken ct = default);
}
