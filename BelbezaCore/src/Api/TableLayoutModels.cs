namespace Belbeza.Core.Api;

/// <summary>
/// Embedded table/tab view models for the Mesas screen.
/// `TableLink` lives here rather than in Belbeza.Store so the JSON contract
/// stays owned by Belbeza.Core (layering rule: Store holds repos/migrations,
/// never controllers).
/// </summary>
public sealed record TableLink(string TableId, int TableNumber);

/// <summary>
/// One row of the compact open-tabs list inside the table edit dialog.
/// `Individual` marks per-cover participant tabs so the desk sees which
/// covers have paid and which stay pending.
/// </summary>
public sealed record TableLinkedTab(string Id, int Number, string Status, string WaiterName, int People, bool Individual, long DueCents);
