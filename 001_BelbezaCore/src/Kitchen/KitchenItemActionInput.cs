using System.Text.Json.Serialization;
using System.Text.Json;

namespace Belbeza.Core.Kitchen;

/// <summary>
/// Action and Reason share the same shape as KitchenOrderActionInput but are serialized as separate
/// types.
/// </summary>
public sealed record KitchenItemActionInput(
    string Action,
    string? Reason = null);
