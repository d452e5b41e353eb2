using System;
using System.Collections.Generic;

namespace Belbeza.Core.Kitchen;

public sealed record KitchenTicketPrinter(string Id, string Name, int PaperMm);

/// <summary>
/// One line of a kitchen ticket; CanceledQty and Reason default to null, so only cancellation
/// tickets need to set them.
/// </summary>
public sealed record KitchenTicketItem(
    string Id,
    decimal Quantity,
    string Description,
    string? Note,
    string? ComboName,
    KitchenPizzaInfo? Pizza,
    decimal? CanceledQty = null,
    string? Reason = null);

/// <summary>
/// Kind, Number and Label are carried as given, and nothing here checks them.
/// </summary>
public sealed record KitchenTicketPayload(
    string Kind,
    string OrderId,
    int Number,
    string Source,
    string Label,
    int? AccountNumber,
    string? WaiterName,
    DateTimeOffset CreatedAt,
    DateTimeOffset DueAt,
    int PrepMinutes,
    KitchenTicketSector Sector,
    KitchenTicketPrinter Printer,
    IReadOnlyList<KitchenTicketItem> Items)
{
    /// <summary>
    /// The kitchen test ticket for a printer: one line saying it is ready for the sector
    /// (<paramref name="sectorName"/>, or "Cozinha"); due fifteen minutes after <paramref name="at"/>.
    /// </summary>
    public static KitchenTicketPayload Test(string? sectorName, string printerName, int paperMm, string note, DateTimeOffset at) =>
        new("order", "teste", 0, "pos", "TESTE", null, null, at, at.AddMinutes(15), 15,
            new KitchenTicketSector("teste", sectorName ?? "Cozinha", "kitchen"),
            new KitchenTicketPrinter("teste", printerName, paperMm),
            [new KitchenTicketItem("teste", 1, "Teste de impressão da Cozinha", note, null, null)]);
}
