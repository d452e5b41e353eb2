/*
 * Mutable summary row for one sale. Every field but Total is nullable, and Total is a double
 * rather than a decimal.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed class CashSaleResumo
{
    public string? Id { get; set; }
    public int? Number { get; set; }
    public string? Status { get; set; }
    public double Total { get; set; }
    public string? CreatedAt { get; set; }
}
