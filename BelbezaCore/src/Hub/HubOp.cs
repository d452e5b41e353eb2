namespace Belbeza.Core.Hub;

/// <summary>
/// Uma operação registrada no log do hub.
/// </summary>
public sealed record HubOp(
    long Epoch,
    long Seq,
    string OpId,
    long At,
    string UserId,
    string DeviceId,
    string Method,
    string Path,
    string Body,
    string Module,
    string Accounts,
    string Status,
    string? Code = null,
    string? Response = null);
