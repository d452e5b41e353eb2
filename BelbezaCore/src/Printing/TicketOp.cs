using System.Collections.Immutable;

namespace Belbeza.Core.Printing;

/// <summary>Operacao do ticket nao-fiscal em pixels lógicos: a interface desenha em
/// canvas/preview; o host de impressora traduz para ESC/POS. Pixel, e nao caractere,
/// para que preview = recibo.</summary>
public abstract record TicketOp;

/// <summary>Texto em pixels (<c>x</c>/<c>y</c> no topo do envelope).</summary>
public sealed record TicketText(
    int X, int Y, int Width, int Height, string Text, int Size, bool Bold, TicketAlign Align) : TicketOp;

/// <summary>Retângulo contornado (barras de título, caixas de pagamento/ação).</summary>
public sealed record TicketBox(int X, int Y, int Width, int Height, int Stroke) : TicketOp;

/// <summary>Retângulo preenchido em preto (pílulas da seção de pedidos).</summary>
public sealed record TicketFill(int X, int Y, int Width, int Height) : TicketOp;
