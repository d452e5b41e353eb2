/*
 * Holds one purchase line as an immutable record, with money amounts in whole cents.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Belbeza.Core.Shared;

namespace Belbeza.Core.Api;

/// <summary>
/// Quantity may be fractional; TotalCents is stored as given, not computed from the other fields.
/// </summary>
public sealed record PurchaseItem(int Line, string ProductId, string Description, double Quantity, long UnitCostCents, long DiscountCents, long TotalCents);
