namespace Belbeza.Core.Sales;

/// <summary>Resultado de uma cotação: o valor cotado ou o motivo da recusa.</summary>
public sealed record PizzaResult<T>(T Value, string? Reason)
    where T : class
{
    /// <summary>
    /// Success means only that there is no reason; Value is not checked.
    /// </summary>
    public bool Ok => Reason is null;
}
