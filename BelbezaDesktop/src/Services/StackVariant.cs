namespace Belbeza.Desktop.Services;

/// <summary>
/// Posições de montagem de um lanche: fatias, guarnição, topo do pão e frente, com e sem guarnição.
/// </summary>
public sealed record StackVariant(IReadOnlyList<double> Slots, double GarnishY, double BunTopY,
    double BunTopYNoGarnish, double FrontY, double FrontYNoGarnish);
