namespace Belbeza.Core.Hub;

// ---------------------------------------------------------------------------
// Estações + áreas + rotas (catálogo de quem recebe ticket de quê).
// ---------------------------------------------------------------------------

public sealed record AreaRow(string Id, string PrinterIp, int PrinterPort)
{
    public int Position { get; init; }
    public DateTimeOffset? DeletedAt { get; init; }
}
