using System.Net.Http.Json;
using System.Net.Quic;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Serialization;
using Belbeza.Core.Api;
using Belbeza.Core.Security;

namespace Belbeza.Core.Hub.Client;

/// <summary>Cache do par do servidor: dados de referência para conectar e confiar.</summary>
public sealed record HubClientCache(string DeviceId, string PublicKey, IReadOnlyList<string> LanAddrs,
    int Port, string Spki, long Epoch, string? LastIp = null, IReadOnlyList<string>? Features = null);

/// <summary>Resposta crua do hub.</summary>
public sealed record HubRawResponse(int Status, string Body);

/// <summary>Resultado do login no par: Ok, ou motivo. <see cref="Unreachable"/> indica falta de conexão.</summary>
public sealed record HubLoginOutcome(bool Ok, string? Error = null, bool Unreachable = false,
    HubLoginResult? Result = null, DateTimeOffset? Until = null);

/// <summary>Sem conexão com o hub.</summary>
public sealed class HubUnreachableException : Exception
{
    /// <summary>
    /// Default message is user-facing Portuguese text shown when no connection to the shop computer
    /// exists.
    /// </summary>
    public HubUnreachableException() : base("Sem conexão com o computador da loja.") { }
    public HubUnreachableException(string message) : base(message) { }
    public HubUnreachableException(string message, Exception inner) : base(message, inner) { }
}
