using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed class SalesReportDay
{
    /// <summary>
    /// The raw JSON is kept as a JsonElement on read, as with other object-typed members.
    /// </summary>
    public object? Hours { get; set; }
    public string? RefreshedAt { get; set; }
}
