using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;
using Belbeza.Core.Scales;

namespace Belbeza.Desktop.Services;

/// <summary>
/// Uma porta COM do Windows e os dados que a identificam. O <see cref="Vendor"/>/
/// <see cref="Product"/> são o VID/PID da placa USB-serial que está entregando a porta.
/// </summary>
public sealed record ScalePort(
    string Port,
    string InstanceId,
    string? FriendlyName,
    ushort? Vendor,
    ushort? Product,
    string? Chip = null,
    UsbScaleDevice? Device = null)
{
    /// <summary>Título da porta, montado pelo catálogo de balanças.</summary>
    public string Title => ScaleCatalog.PortTitle(Port, FriendlyName, Vendor, Product);

    /// <summary>O modelo do aparelho reconhecido, quando há um.</summary>
    public string? ModelHint => Device?.ModelId;

    /// <summary>
    /// The USB form appears only when both Vendor and Product are present. Each is written as four
    /// uppercase hex digits with zero padding, so Vendor 0x1A and Product 0x2B3 give "USB
    /// 001A:02B3". If either is missing, FriendlyName is used, and the fixed Portuguese text is
    /// used when that is null.
    /// </summary>
    public string Detail =>
        Vendor is { } v && Product is { } p ? $"USB {v:X4}:{p:X4}" : FriendlyName ?? "Porta serial do computador";
}

/// <summary>
/// Uma balança reconhecida: a porta, as configurações de protocolo e uma leitura tirada dela.
/// </summary>
public sealed record DetectedScale(ScalePort Port, ScaleSettings Settings, ScaleReading Sample);

/// <summary>
/// A última leitura da balança: o peso, a troca com o aparelho, o erro e o momento.
/// </summary>
public sealed record ScaleLive(ScaleWeight? Weight, ScaleExchange? Exchange, string? Error, DateTime At);
