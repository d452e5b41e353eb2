namespace Belbeza.Core.Printing;

/// One instruction of the comandeira ticket, in pixels from its top-left corner.
public abstract record TicketOp;

/// A filled black rectangle — the rules and separators of the page.
public sealed record TicketFill(int X, int Y, int Width, int Height) : TicketOp;

/// A rectangle outline, with no fill: the boxes to mark with an X and the frames
/// around the blocks.
public sealed record TicketBox(int X, int Y, int Width, int Height, int Stroke) : TicketOp;

/// A line of type, with the block it is placed in and its alignment there.
public sealed record TicketText(int X, int Y, int Width, int Height, string Text, int Pt, bool Bold, TicketAlign Align) : TicketOp;

/// The slot reserved for the shop's logo (see the layout's `logo` param).
public sealed record TicketLogo(int X, int Y, int Width, int Height) : TicketOp;
