using System.Collections.Generic;

namespace Belbeza.Core.Api;

/// <summary>
/// Request body for <c>POST /tables/items/discount</c>. Applies (or clears)
/// a discount on a batch of items and emits one <c>item_updated</c> combined
/// snapshot per affected item.
///
/// Body semantics:
/// <list type="bullet">
///   <item>Empty <c>ItemIds</c> array → explicit 400. Don't accidentally
///     clear-every-item.</item>
///   <item>Mixed-validity <c>ItemIds</c> (some non-UUID) → explicit 400
///     BEFORE any apply.</item>
///   <item>Absent <c>Mode</c> → request the canonical discount-clear path
///     (clears <c>is_discounted</c> + meta on every addressed item).</item>
///   <item><c>Mode: "percent"</c> + <c>Value: 0</c> → still routes to the
///     canonical clear path. <b>0 === no discount.</b></item>
///   <item><c>Mode: "percent"</c> + <c>Value: 100</c> → legal full-comp.
///     Marks <c>80-100% → full_waiter</c>, <c>&lt;80% → percent</c>.</item>
///   <item><c>Mode: "fixed"</c> + <c>Value: 12345</c> → stotinki,
///     legal; server validates against the item's current notional at
///     apply-time.</item>
/// </list>
/// </summary>
/// <param name="ItemIds">
/// List of persistent row UUIDs to apply the discount to. Non-UUID entries
/// cause an explicit 400.
/// </param>
/// <param name="Mode">
/// <c>"percent"</c> or <c>"fixed"</c>, or omitted for the clear path. An
/// unknown string routes to the clear path with a logged warning — the
/// route never 400s on this field alone (clear and mixed-validity already
/// cover the request matrix).
/// </param>
/// <param name="Value">
/// <c>0–100</c> for percent (0 means "same as clear"); stotinki for fixed.
/// <c>0</c> for fixed clears as well.
/// </param>
/// <param name="RequestId">
/// Caller-supplied idempotency key. When set, the engine schedules a
/// structured-log deferred idempotency cache (10-min TTL) keyed by
/// <c>belbeza-discount:&lt;RequestId&gt;</c>. Omitted → no idempotency cache.
/// </param>
public sealed record TableItemDiscountInput(
    IReadOnlyList<string> ItemIds,
    string Mode,
    long Value,
    string? RequestId = null);
