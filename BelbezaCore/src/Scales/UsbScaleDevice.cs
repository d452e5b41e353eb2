namespace Belbeza.Core.Scales;

/// <summary>
/// Un dispositivo USB del inventario según el catálogo: su par VENDOR:PRODUCT, su nombre,
/// el driver que usa y el modelo del catálogo al que corresponde.
/// </summary>
public sealed record UsbScaleDevice(
    ushort Vendor,
    ushort Product,
    // Nombre que lo identifica.
    string Name,
    // Driver del dispositivo, si se conoce.
    string? Driver,
    // Modelo del catálogo al que corresponde, si se conoce.
    string? ModelId);
