namespace Belbeza.Core.Scales;

/// <summary>O que o bloco de valor de uma etiqueta de balança traz.</summary>
public enum ScaleLabelKind
{
    /// <summary>O bloco final é o valor a pagar, em centavos.</summary>
    Total,
    /// <summary>O bloco final é o peso, em gramas.</summary>
    Weight,
}