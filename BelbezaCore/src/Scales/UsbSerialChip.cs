namespace Belbeza.Core.Scales;

/// <summary>
/// Un chip puente USB-serie conocido: su par VENDOR:PRODUCT y el nombre con el que se muestra.
/// </summary>
public sealed record UsbSerialChip(ushort Vendor, ushort Product, string Name);
