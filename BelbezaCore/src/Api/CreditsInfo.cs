namespace Belbeza.Core.Api;

/// <summary>Saldo de créditos consulta CNPJ.</summary>
public sealed record CreditsInfo(int Available);

/// <summary>Resultado da importação de um CNPJ.</summary>
public sealed record CnpjImportResult(CnpjRegistry Registry, CreditsInfo Credits);

/// <summary>
/// Request body holding the CNPJ to import as a single string.
/// </summary>
public sealed record CnpjImportInput(string Cnpj);
