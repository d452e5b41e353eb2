using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// AsFornecedor is always sent, false included.
/// </summary>
public record CnpjImportInput(
    [property: JsonPropertyName("cnpj")] string Cnpj,
    [property: JsonPropertyName("asFornecedor")] bool AsFornecedor = false);
