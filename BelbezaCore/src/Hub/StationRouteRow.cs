using System.Text.Json.Nodes;

namespace Belbeza.Core.Hub;

/// <summary>Routes a product or category to a station.</summary>
public sealed class StationRouteRow
{
    public string TargetKind { get; set; } = "";
    public string TargetId { get; set; } = "";
    public string StationId { get; set; } = "";
    public bool Removed { get; set; }
}
