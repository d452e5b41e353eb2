namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// One line in the priced group's price block: a label and its display
/// value. <see cref="Accent"/> marks the line for highlighting.
/// </summary>
public sealed record PriceLine(string Label, string Value, bool Accent = false);
