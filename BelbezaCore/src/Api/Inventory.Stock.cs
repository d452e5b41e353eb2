/*
 * Stock movement request and result records, plus the minimum-quantity update.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed record StockMovementInput(string RequestId, string ProductId, string Kind, double Quantity, long? UnitCostCents = null, string? Note = null);
public sealed record StockMovementResult(StockRow Stock, bool Changed);
/// <summary>
/// JsonIgnore with Never makes a null MinQuantity still serialize as an explicit null.
/// </summary>
public sealed record StockMinInput([property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] double? MinQuantity);
