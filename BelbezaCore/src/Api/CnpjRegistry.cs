namespace Belbeza.Core.Api;

/// <summary>Dados cadastrais retornados pela consulta CNPJ.</summary>
public sealed record CnpjRegistry(
    string Document,
    string Name,
    string? TradeName,
    string? Phone,
    string? Email,
    string? PostalCode,
    string Street,
    string? Number,
    string? Complement,
    string? District,
    string City,
    string State);
