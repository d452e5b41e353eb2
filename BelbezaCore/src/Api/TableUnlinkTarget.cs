using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>destino do corpo do unlink-mesa: table|suffix|row (suffix/row
/// como NEGATIVO no PDV; o servidor re-absolutiza).</summary>
public sealed class TableUnlinkTarget
{
    public string? Type { get; set; }
    /// <summary>
    /// Per the summary, suffix and row numbers go as negative values and the server makes them
    /// absolute again. Table numbers keep their sign.
    /// </summary>
    public int? Number { get; set; }
}
