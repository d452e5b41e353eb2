/*
 * Immutable record holding a user's id, email and name, compared by value.
 */
namespace Belbeza.Core.Api;

public sealed record MeUser(string Id, string Email, string Name);
