namespace Belbeza.Core.Hub;

// ---------------------------------------------------------------------------
// Estações + áreas + rotas (catálogo de quem recebe ticket de quê).
// ---------------------------------------------------------------------------

/// <summary>An area of the floor plan: its name, its range of table numbers and its place.</summary>
public sealed class AreaRow
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public int FromNumber { get; set; }
    public int ToNumber { get; set; }
    public int Position { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
