namespace Belbeza.Core.Api;

/// <summary>
/// Vendedor que efetuou a venda: Id do usuário e nome pronto pra exibição.
/// </summary>
public sealed record SaleWaiter(string UserId, string Name);
