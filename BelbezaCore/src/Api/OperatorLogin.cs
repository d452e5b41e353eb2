/*
 * Immutable records that carry an operator's email and password in, and a token string back out.
 */
namespace Belbeza.Core.Api;

public sealed record OperatorLoginInput(string Email, string Password);
public sealed record OperatorLoginResult(string Token);
