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

    /// <summary>The cloud's last cash snapshot: the sessions the cloud has taken in.</summary>
    public HubCashSnapshot? Acked { get; set; }

    /// <summary>The cloud's acknowledgement of a session: its entry in the cloud's cash snapshot, or null.</summary>
    public HubCashSessionBaseline? Ack(string sessionId) => Acked?.Sessions.FirstOrDefault(s => s.Id == sessionId);
}
