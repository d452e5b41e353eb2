namespace Belbeza.Core.Hub;

// ---------------------------------------------------------------------------
// Orders
// ---------------------------------------------------------------------------

public sealed record OrderRow
{
    /// <summary>
    /// The empty-string defaults keep these non-nullable strings from being null when an object is
    /// made without setting them; with DefaultIgnoreCondition.Never every property is always
    /// written, so a missing field serializes as "" rather than null.
    /// </summary>
    public string Id { get; set; } = "";
    public string ItemId { get; set; } = "";
    /// <summary>
    /// AllowReadingFromString in HubRowsJson lets this read either 1250 or "1250"; a value above
    /// int.MaxValue fails deserialization instead of wrapping.
    /// </summary>
    public int PriceCents { get; set; }
    public string Status { get; set; } = "";
    public string PlacedBy { get; set; } = "";
    public long PlacedAt { get; set; }
}
