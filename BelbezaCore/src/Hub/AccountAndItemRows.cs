/*
 * Holds the account and item row mirrors that System.Text.Json reads and writes. Their defaults
 * apply to keys a payload leaves out. ItemRow derives its open quantity from its counters and
 * splits its promotion and discount cents across partial quantities.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

/// Row mirrors; keys without a matching property land in the Extra bag.
public sealed class AccountRow
{
  public string Id { get; set; } = "";
  public int Number { get; set; }
  public int TableNumber { get; set; }
  public string Status { get; set; } = "open";
  public bool ServiceEnabled { get; set; }
  public int ServiceBp { get; set; }
  public long CoverCents { get; set; }
  public int CoverPeople { get; set; }
  public string WaiterId { get; set; } = "";
  public string WaiterName { get; set; } = "";
  /// <summary>
  /// A row read without a people count starts at one person.
  /// </summary>
  public int People { get; set; } = 1;
  public DateTimeOffset OpenedAt { get; set; }
  public string OpenedBy { get; set; } = "";
  public DateTimeOffset? LastItemAt { get; set; }
  public DateTimeOffset StatusAt { get; set; }
  public DateTimeOffset? ClosedAt { get; set; }
  public string RequestId { get; set; } = "";
  public int Version { get; set; } = 1;
  public string? CancelReason { get; set; }
  public string? MergedInto { get; set; }
  public DateTimeOffset? UnmergedAt { get; set; }
  public DateTimeOffset? UpdatedAt { get; set; }
  public string? UpdatedBy { get; set; }
  /// Nullable so an unknown value stays distinct from false.
  public bool? Individual { get; set; }
  public string? LinkedTableId { get; set; }
  public string? CustomerName { get; set; }
  /// <summary>
  /// System.Text.Json writes these captured keys back out on serialization, so a read-then-write
  /// keeps fields this type does not model.
  /// </summary>
  [JsonExtensionData]
  public Dictionary<string, JsonElement>? Extra { get; set; }
  /// Active covers the open, prebill and closed statuses.
  public bool Active => Status is "open" or "prebill" or "closed";
}

public sealed class ItemRow
{
  public string Id { get; set; } = "";
  public string AccountId { get; set; } = "";
  public string ProductId { get; set; } = "";
  public string Description { get; set; } = "";
  public decimal Quantity { get; set; }
  public long UnitPriceCents { get; set; }
  /// Promotion snapshot; PromoCents is the promotion amount of the whole line.
  public string? PromotionId { get; set; }
  public long PromoCents { get; set; }
  public string? Note { get; set; }
  public string StationId { get; set; }
  public string Kind { get; set; } = "simple";
  public DateTimeOffset CreatedAt { get; set; }
  public int Line { get; set; }
  public string WaiterId { get; set; } = "";
  public string WaiterName { get; set; } = "";
  public string RequestId { get; set; } = "";
  public string? MovedFrom { get; set; }
  public decimal CanceledQty { get; set; }
  public decimal MovedQty { get; set; }
  public decimal PaidQty { get; set; }
  public string? LaunchedBy { get; set; }
  public string? LaunchedByName { get; set; }
  public bool Separate { get; set; }
  public bool ServiceExempt { get; set; }
  public long DiscountCents { get; set; }
  public string? DiscountBy { get; set; }
  public string? DiscountByName { get; set; }
  public DateTimeOffset? DiscountAt { get; set; }
  public string? OriginAccountId { get; set; }
  public int? OriginNumber { get; set; }
  public string? OriginModule { get; set; }
  /// Pizza configuration as opaque JSON.
  public System.Text.Json.Nodes.JsonObject? Pizza { get; set; }
  [JsonExtensionData]
  public Dictionary<string, JsonElement>? Extra { get; set; }
  /// <summary>
  /// Not serialized because it is derived: for example 5 ordered, 1 canceled, 1 moved and 2 paid
  /// leaves 1 open.
  /// </summary>
  [JsonIgnore] public decimal Open => Quantity - CanceledQty - MovedQty - PaidQty;

  /// Integer pro-rata of the promo (decimal division, rounded away from zero).
  public long PromoOf(decimal quantity) =>
    PromoCents == 0 || Quantity == 0 ? 0
      : (long)System.Math.Round(PromoCents * quantity / Quantity,
        MidpointRounding.AwayFromZero);

  /// Pro-rata share of the item discount over `quantity` paid units.
  public long DiscountShare(decimal quantity)
  {
    var open = Open;
    // No discount or nothing open yields 0, which also keeps `open` off the divisor.
    if (DiscountCents <= 0 || open <= 0) return 0;
    // Paying every open unit, or more, takes the whole DiscountCents.
    if (quantity >= open) return DiscountCents;
    // The share is the discount minus the rounded part kept by the units still open. For example,
    // 100 cents with 3 open and 1 paid gives 100 - round(66.67) = 100 - 67 = 33.
    return DiscountCents -
      (long)System.Math.Round(DiscountCents * (open - quantity) / open,
        MidpointRounding.AwayFromZero);
  }
}
