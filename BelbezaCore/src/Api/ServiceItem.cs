using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Every field is nullable, so a missing quantity or price stays null, not zero.
/// </summary>
public sealed class ServiceItem
{
    public string? Description { get; set; }
    public double? Qty { get; set; }
    public double? ValueUnit { get; set; }
    public string? Obs { get; set; }
}
