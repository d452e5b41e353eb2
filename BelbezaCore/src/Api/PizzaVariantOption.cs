using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Both strings start empty, not null, when the JSON leaves them out.
/// </summary>
public sealed class PizzaVariantOption
{
    public string SizeId { get; set; } = "";
    public string Name { get; set; } = "";
}
