using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

public sealed class CountersRow
{
    public int Account { get; set; }
    /// <summary>
    /// Required on the wire in practice: a JSON null here fails to read, while a missing field
    /// leaves 0.
    /// </summary>
    public int Ticket { get; set; }
    public int? TabNumber { get; set; }
    public string? TabDay { get; set; }
    /// <summary>
    /// Only this row type marks Extra as extension data, so unknown JSON fields on a counters
    /// record land here and are written back as top-level fields. On the other row types Extra is
    /// an ordinary property that travels as a nested "extra" object.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement> Extra { get; set; } = new();
}
