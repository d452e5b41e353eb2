using System.Text.Json.Nodes;

namespace Belbeza.Core.Hub;

/// <summary>What happened to an item (cancel, transfer...): how much, why, by whom and where it went.</summary>
public sealed class ItemEventRow
{
    public string Id { get; set; } = "";
    public string ItemId { get; set; } = "";
    public string AccountId { get; set; } = "";
    public string Kind { get; set; } = "";
    public decimal Quantity { get; set; }
    public string? Reason { get; set; }
    public string? ToAccount { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string CreatedBy { get; set; } = "";
    public string? CreatedByName { get; set; }
    public long DiscountCents { get; set; }
}
