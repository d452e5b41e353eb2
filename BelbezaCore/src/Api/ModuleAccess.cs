/*
 * Holds one integer access level in an immutable record compared by value.
 */
namespace Belbeza.Core.Api;

public sealed record ModuleAccess(int Level);
