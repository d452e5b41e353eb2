namespace Belbeza.Core.Printing;

/// <summary>Uma impressora cadastrada no Windows (spooler), vista do Belbeza.</summary>
/// <param name="Status">Estado atual (campo STATUS do spooler).</param>
/// <param name="Attributes">Atributos da fila (por exemplo WORK_OFFLINE).</param>
public sealed record SpoolerPrinter(
    string Name,
    string Driver,
    string Port,
    uint Status = 0,
    uint Attributes = 0)
{
    /// <summary>Driver ou impressora em erro.</summary>
    public const uint StatusError = 0x00000002;

    /// <summary>Impressora offline.</summary>
    public const uint StatusOffline = 0x00000080;

    /// <summary>Driver indisponível.</summary>
    public const uint StatusNotAvailable = 0x00001000;

    /// <summary>Servidor inacessível.</summary>
    public const uint StatusServerOffline = 0x02000000;

    /// <summary>Estado do servidor desconhecido.</summary>
    public const uint StatusServerUnknown = 0x00800000;

    /// <summary>WORK_OFFLINE: o Windows usa a fila offline (só grava, nunca entrega).</summary>
    public const uint AttributeWorkOffline = 0x00000400;
}
