namespace Belbeza.Core.Api;

/// <summary>Um pedido de mesa como a impressora de comanda precisa vê-lo: carimbado com o nº da mesa, garçom, data/hora e estação de preparo.</summary>
public sealed record TableTicket(
    string Id,                 /* id do pedido */
    int Number,                /* nº do pedido */
    string StationId,          /* estação que imprime */
    string StationName,
    int TableNumber,           /* nº da mesa */
    string WaiterName,         /* garçom */
    string Kind,
    IReadOnlyList<TableTicketLine> Lines,
    string CreatedAt,          /* data + hora do pedido */
    string? ClaimedAt,
    string? DoneAt);

/// <summary>Um item da comanda/pedido: descrição, quantidade, observação e pizza opcional.</summary>
public sealed record TableTicketLine(string Description, double Quantity, string? Note, TablePizza? Pizza = null);
