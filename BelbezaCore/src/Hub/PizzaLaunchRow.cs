using System.Text.Json;
using System.Text.Json.Nodes;

namespace Belbeza.Core.Hub;

/// Pizza launch item: order columns plus the pizza configuration.
internal sealed record PizzaLaunchRow(
  string Id, string ProductId, decimal Quantity, long UnitPriceCents,
  string Description, JsonObject Pizza);
