using System.Text.Json.Serialization;
using System.Text.Json;

namespace Belbeza.Core.Kitchen;

/// <summary>Sectores asignados a una impresora y, opcionalmente, sus copias.</summary>
public sealed record KitchenPrinterSectorsInput(
    IReadOnlyList<string> SectorIds,
    int? Copies = null);
