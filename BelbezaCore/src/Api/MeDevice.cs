/*
 * Immutable record holding a device id, name and list of module names.
 */
namespace Belbeza.Core.Api;

/// <summary>
/// Equality compares Modules by list reference, not by contents.
/// </summary>
public sealed record MeDevice(string Id, string Name, IReadOnlyList<string> Modules);
