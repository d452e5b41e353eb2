namespace Belbeza.Core.Scales;

/// <summary>
/// Value is cents for Total and grams for Weight; Grams casts to int, which is enough for the at
/// most 12 digits that fit in a label only while a weight field has up to 9 digits.
/// </summary>
public sealed record ScaleLabelValue(string ProductCode, ScaleLabelKind Kind, long Value)
{
    /// <summary>O total, em centavos, quando a etiqueta o traz.</summary>
    public long? Cents => Kind == ScaleLabelKind.Total ? Value : null;

    /// <summary>O peso, em gramas, quando a etiqueta o traz.</summary>
    public int? Grams => Kind == ScaleLabelKind.Weight ? (int)Value : null;
}
