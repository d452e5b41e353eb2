using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>O resultado de interpretar o dígito no lugar da mesa</summary>
public sealed record TransferTarget(TransferTargetKind Kind, int Number = 0, string? AccountId = null);
