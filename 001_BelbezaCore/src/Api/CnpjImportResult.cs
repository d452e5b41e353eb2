using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// RazaoSocial is required. The address parts may be missing.
/// </summary>
public record CnpjImportResult(
    [property: JsonPropertyName("razaoSocial")] string RazaoSocial,
    [property: JsonPropertyName("cep")] string? Cep,
    [property: JsonPropertyName("rua")] string? Rua,
    [property: JsonPropertyName("bairro")] string? Bairro,
    [property: JsonPropertyName("cidade")] string? Cidade,
    [property: JsonPropertyName("uf")] string? Uf);
