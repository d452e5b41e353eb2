namespace Belbeza.Core.Api;

/// <summary>Número de mesa a vincular.</summary>
public sealed record TableLinkNumberInput(
    int TableNumber);
