namespace Belbeza.Core.Api;

/// <summary>Saldo de créditos consulta CNPJ.</summary>
public sealed record CreditsInfo(int Available);
