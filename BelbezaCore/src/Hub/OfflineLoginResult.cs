/*
 * Carries an offline login outcome: a HubMe on success, or an error with an optional until time.
 */
using System.Security.Cryptography;
using Belbeza.Core.Hub.Client;

namespace Belbeza.Core.Hub;

/// <summary>Resultado do login offline → `Me` completo.</summary>
public sealed record OfflineLoginResult(
    HubMe? Me,
    string? Error = null,
    DateTimeOffset? Until = null,
    string? LocalToken = null)
{
    /// <summary>
    /// Success needs both no error and a Me, so a result carrying neither is not Ok.
    /// </summary>
    public bool Ok => Error is null && Me is not null;

    public static OfflineLoginResult Fail(string error, DateTimeOffset? until = null) =>
        new(null, error, until);
}
