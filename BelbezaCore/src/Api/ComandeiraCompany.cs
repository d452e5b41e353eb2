namespace Belbeza.Core.Api;

/// <summary>
/// A identidade da loja para o cabeçalho dos comprovantes da comandeira:
/// nome, nome fantasia, CNPJ, endereço, cidade e telefone.
/// </summary>
public sealed record ComandeiraCompany(
    string? Name,
    string? TradeName,
    string? Document,
    string? Address,
    string? City,
    string? Phone);
