namespace Belbeza.Core.Scales;

/// <summary>
/// Catálogo de básculas normalizado: protocolos, modelos, chips puente USB-serie,
/// parámetros serie de detección y dispositivos USB.
/// </summary>
internal sealed record ScaleCatalogData(
    IReadOnlyList<ScaleProtocol> Protocols,
    IReadOnlyList<ScaleModel> Models,
    IReadOnlyList<UsbSerialChip> Chips,
    IReadOnlyList<SerialSettings> Detection,
    IReadOnlyList<UsbScaleDevice> Devices);
