namespace Belbeza.Desktop.ViewModels;

/// <summary>A day in the 30-day bar chart; only some days carry a label on the axis.</summary>
public sealed record DayBar(string Label, string Tooltip, double Height, bool Today);

/// <summary>A row of the latest orders.</summary>
public sealed record RecentRow(string Id, string Number, string When, string Items, string Total, bool Canceled);
