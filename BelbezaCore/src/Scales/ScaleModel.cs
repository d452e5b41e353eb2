using System.Text.Json;

namespace Belbeza.Core.Scales;

/// <summary>
/// Un modelo de báscula del catálogo. Se mantiene aparte de <see cref="ScaleProtocol"/>
/// a propósito: el protocolo (las tramas) se reutiliza para varios modelos de una misma
/// marca; el modelo sólo referencia el protocolo por su id.
/// </summary>
public sealed record ScaleModel(
    // Identificador estable y único.
    string Id,
    // Marca tal cual se muestra ("Jadever", "Life Way").
    string Brand,
    // Nombre del modelo ("JPB-A60", "44701").
    string Name,
    // Id del protocolo que habla (ScaleProtocol.Id).
    string ProtocolId,
    // Parámetros serie óptimos, o null si no hay default recomendado.
    SerialSettings? Serial,
    // true = homologado (recomendable).
    bool Homologated,
    // De dónde sale la info (el JSON no admite comentarios, por eso va aquí).
    string? Source,
    // Pista que ayuda a identificar bien el modelo.
    string? Hint,
    // Paso a paso para configurar el aparato y validarlo.
    IReadOnlyList<string>? Guide)
{
    /// <summary>
    /// Brand and Name joined by one space, so "Jadever" and "JPB-A60" give "Jadever JPB-A60".
    /// </summary>
    public string DisplayName => $"{Brand} {Name}"; // marca y modelo
    /// <summary>
    /// Looked up on every read rather than stored, so record equality and copies carry only
    /// ProtocolId.
    /// </summary>
    public ScaleProtocol Protocol => ScaleCatalog.Protocol(ProtocolId); // el protocolo que habla

    /// <summary>
    /// Replaces the record's generated ToString, which would list every member, with just brand and
    /// name.
    /// </summary>
    public override string ToString() => DisplayName;
}
