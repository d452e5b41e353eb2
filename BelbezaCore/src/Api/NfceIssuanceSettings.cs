using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>IDs oficiais da loja (contrato do server). Nullable: default do server = Goiânia/GO ou São Paulo/SP por UF.</summary>
public record NfceIssuanceSettings(
    [property: JsonPropertyName("cPais")] int? CPais,
    [property: JsonPropertyName("cMunFG")] int? CMunFG,
    [property: JsonPropertyName("cLocEmit")] int? CLocEmit);
