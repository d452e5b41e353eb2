namespace Belbeza.Desktop.ViewModels;

/// <summary>One sale of the day for the dashboard list.</summary>
public sealed record RecentRow(
    string Id, string Number, string When, string Items,
    string Total, bool Canceled);
