/*
 * Declares immutable records that carry kitchen printer, sector and ticket-claim data; they hold
 * values only and define no behavior.
 */
namespace Belbeza.Core.Kitchen;

/// <summary>
/// Every field defaults to null, so an instance can name only the fields it sets.
/// </summary>
public sealed record KitchenPrinterUpdateInput(string? Name = null, IReadOnlyList<string>? SectorIds = null, int? Copies = null);

/// <summary>
/// Hostname and Online default to null; the other six fields are required.
/// </summary>
public sealed record KitchenDevicePrinter(
    string LocalKey,
    string Name,
    string Kind,
    string Address,
    string Model,
    int PaperMm,
    string? Hostname = null,
    bool? Online = null);

public sealed record KitchenDevicePrintersInput(IReadOnlyList<KitchenDevicePrinter> Printers);

public sealed record KitchenDevicePrinterLink(string Id, string LocalKey, string Name, IReadOnlyList<string> SectorIds, string? CustomName = null);

public sealed record KitchenDevicePrintersResult(bool PrintEnabled, IReadOnlyList<KitchenDevicePrinterLink> Printers, IReadOnlyList<KitchenSector> Sectors);

public sealed record KitchenClaimInput(int? Max = null, int? LeaseSeconds = null, string? DeviceId = null);

public sealed record KitchenTicketSector(string Id, string Name, string Kind);
