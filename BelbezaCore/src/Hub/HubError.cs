namespace Belbeza.Core.Hub;

/// <summary>
/// Resposta genérica de erro do Hub, com o código do erro em <see cref="Error"/>.
/// <see cref="ServerTime"/> traz a hora do servidor e <see cref="Until"/>, quando presente,
/// o instante até o qual o dispositivo deve esperar.
/// </summary>
public sealed record HubError(
    string? Error,
    long? ServerTime = null,
    DateTimeOffset? Until = null);
