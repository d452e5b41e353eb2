namespace Belbeza.Core.Printing;

/// Horizontal placement of a run of text inside its block.
public enum TicketAlign { Left, Center, Right }