using System.Text.Json;

namespace Belbeza.Core.Hub;

/// <summary>Operação a gravar no diário do Hub antes de ser replicada para a nuvem.</summary>
/// <param name="Accounts">Contas locais tocadas pela request.</param>
public sealed record HubOpDraft(
    string OpId, long At, string UserId, string? DeviceId,
    string Method, string Path, string? Body, string Module,
    IReadOnlyCollection<string> Accounts);

/// <summary>Conjunto de mudanças de um módulo com a versão local e a da nuvem.</summary>
public sealed record HubCommit(
    string Module,
    IEnumerable<(string Path, string? ContentType, string? Body)> Changes,
    long Version, long CloudVersion);
