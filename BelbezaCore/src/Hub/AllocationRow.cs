using System.Text.Json.Nodes;

namespace Belbeza.Core.Hub;

/// <summary>The quantity of an item an order paid, with the item discount it took.</summary>
public sealed class AllocationRow
{
    public string OrderId { get; set; } = "";
    public string ItemId { get; set; } = "";
    public decimal Quantity { get; set; }
    public long DiscountCents { get; set; }
}
