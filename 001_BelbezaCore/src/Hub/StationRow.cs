using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

public sealed class StationRow
{
    public long Id { get; set; }
    public string AreaCode { get; set; } = null!;
    public int StationNumber { get; set; }
    public string Name { get; set; } = null!;
    /// <summary>
    /// Named "api_key_hash" in JSON. The row stores the hash, never the key itself.
    /// </summary>
    public string ApiKeyHash { get; set; } = null!;
    /// <summary>
    /// Kept as an int, so the JSON carries a number such as 0 or 1, not a boolean.
    /// </summary>
    public int Active { get; set; }
    public long CreatedAt { get; set; }
    /// <summary>
    /// Null until the station is first seen.
    /// </summary>
    public long? LastSeen { get; set; }
}
