using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>POST /me/nfce-inutilize — solicita inutilização de números NFC-e.</summary>
public sealed record NfceInutilizeInput
{
    public List<int>? Numbers { get; init; }
    public string? Justification { get; init; }
}
