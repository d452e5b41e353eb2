using System.Text.Json.Nodes;

namespace Belbeza.Core.Hub;

/// <summary>
/// The cash slice of the authority state: the drawer sessions, the till
/// movements, the closures and the sales, on the row-store base.
/// </summary>
internal sealed class CashState : RowStore
{
    public const string Name = "cash";

    public RowTable<CashSessionRow> Sessions { get; } =
        new("sessions", r => r.Id, HubCashJson.Default.CashSessionRow);
    public RowTable<CashMovementRow> Movements { get; } =
        new("movements", r => r.Id, HubCashJson.Default.CashMovementRow);
    public RowTable<CashClosureRow> Closures { get; } =
        new("closures", r => r.Id, HubCashJson.Default.CashClosureRow);
    public RowTable<CashSaleRow> Sales { get; } =
        new("sales", r => r.Id, HubCashJson.Default.CashSaleRow);

    public CashState() : base(Name) => Tables = [Sessions, Movements, Closures, Sales];

    /// <summary>The end of a session as this hub took it: its closure, or null while it is open.</summary>
    public CashClosureRow? Ack(string sessionId) => Closures[sessionId];
}
