using System.Text.Json.Serialization;
using System.Text.Json;

namespace Belbeza.Core.Kitchen;

/// <summary>
/// Estado de una impresora para el panel de configuración de cocina: sus datos, los sectores a
/// los que está asignada y si está en línea.
/// </summary>
public sealed partial record KitchenPrinter(
    string Id, string DeviceId, string? DeviceName, string LocalKey, string Name, string Kind,
    string? Address, string? Model, int PaperMm, DateTimeOffset LastSeenAt, bool Online,
    IReadOnlyList<string> SectorIds,
    bool Hub = false,
    string? DetectedName = null,
    string? CustomName = null,
    string? Mac = null,
    string? Hostname = null,
    // null = no se sabe si la impresora es alcanzable.
    bool? Reachable = null
);
