using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Belbeza.Core;
using Belbeza.Core.Data;

namespace Belbeza.Core.Api;

/// <summary>Request envelope for registering a settlement (command path).</summary>
/// <param name="RequestId">Client idempotency key (UUID).</param>
/// <param name="AmountCents">Amount paid, in cents.</param>
/// <param name="Method">Method id (built-in or from the payment_methods catalog).</param>
/// <param name="PaidOn">Payment date (YYYY-MM-DD, optional).</param>
/// <param name="Note">Settlement memo.</param>
public sealed record SettlementInput(
    string RequestId,
    long AmountCents,
    string Method,
    string PaidOn,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string Note);
