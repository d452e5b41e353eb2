using System.Text.Json.Serialization;
using System.Text.Json;

namespace Belbeza.Core.Kitchen;

public sealed record KitchenOrderActionInput(
    string Action,
    string? Reason = null);
