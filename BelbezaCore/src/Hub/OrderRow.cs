using System.Text.Json.Nodes;

namespace Belbeza.Core.Hub;

/// <summary>A sale closed on an account: totals, who sold it, the cash session and the sale document.</summary>
public sealed class OrderRow
{
    public string Id { get; set; } = "";
    public string AccountId { get; set; } = "";
    public int Number { get; set; }
    public string Status { get; set; } = "";
    public long TotalCents { get; set; }
    public long ServiceCents { get; set; }
    public long CoverCents { get; set; }
    public int CoverPeople { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string CreatedBy { get; set; } = "";
    public string? SellerName { get; set; }
    public string? CashSessionId { get; set; }
    public string? RequestId { get; set; }
    public JsonObject? HubSale { get; set; }
}
