namespace Belbeza.Core.Kitchen;

/// <summary>
/// Una impresora de cocina registrada en Caja + las estaciones (sectores) que enruta.
/// </summary>
public sealed record KitchenPrinter(
    string Id,
    string DeviceId,
    string DeviceName,
    string? LocalKey,
    string Name,
    string Kind,
    string Address,
    string Model,
    /// <summary>Ancho de papel en mm.</summary>
    int PaperMm,
    /// <summary>Última vez que la impresora reportó presencia.</summary>
    DateTimeOffset LastSeenAt,
    bool Online,
    IReadOnlyList<string> SectorIds,
    bool Hub = false,
    /// <summary>Nombre de fábrica (OEM).</summary>
    string? DetectedName = null,
    /// <summary>Renombre manual del usuario.</summary>
    string? CustomName = null,
    string? Mac = null,
    string? Hostname = null,
    bool? Reachable = null);

/// <summary>
/// Replaces the stations a printer routes; Copies is optional and may be null.
/// </summary>
public sealed record KitchenPrinterSectorsInput(
    IReadOnlyList<string> SectorIds,
    int? Copies = null);

/// <summary>
/// Acts on one kitchen order, limited to the given stations and tied to an event id.
/// </summary>
public sealed record KitchenOrderActionInput(
    IReadOnlyList<string> SectorIds,
    string EventId);
