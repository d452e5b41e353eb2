namespace Belbeza.Core.Api;

/// <summary>Resultado da importação de um CNPJ.</summary>
public sealed record CnpjImportResult(CnpjRegistry Registry, CreditsInfo Credits);

/// <summary>
/// Request body holding the CNPJ to import as a single string.
/// </summary>
public sealed record CnpjImportInput(string Cnpj);
