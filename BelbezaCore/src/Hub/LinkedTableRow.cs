/*
 * Record for a linked table holding its id, number and status; as a record, two rows with equal
 * values compare equal.
 */
namespace Belbeza.Core.Hub;

// ---------------------------------------------------------------------------
// Mesas vinculadas
// ---------------------------------------------------------------------------

public sealed record LinkedTableRow
{
    public string Id { get; set; } = "";
    public int TableNumber { get; set; }
    public string Status { get; set; } = "";
}
