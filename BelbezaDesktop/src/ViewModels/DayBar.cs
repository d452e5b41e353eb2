namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// One day's bar of the sales chart: <see cref="Label"/> its caption,
/// <see cref="Tooltip"/> its hover text, <see cref="Height"/> the bar's height.
/// </summary>
public sealed record DayBar(string Label, string Tooltip, double Height, bool Today);
