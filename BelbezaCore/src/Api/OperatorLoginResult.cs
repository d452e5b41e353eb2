/*
 * Immutable record holding one integer level; two instances compare equal when their levels match.
 */
namespace Belbeza.Core.Api;
public sealed record ModuleAccess(int Level);
