using System.Text.Json.Nodes;

namespace Belbeza.Core.Hub;

/// <summary>A station (praça) of the store; a deleted one keeps its row.</summary>
public sealed class StationRow
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public int Position { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
