namespace Belbeza.Core.Api;

/// <summary>Garçom de uma conta: identificação, nome, papel e login opcional.</summary>
public sealed record TableWaiter(string UserId, string Name, string Role, string? Login = null);
