/*
 * Saved printer result: target, kind, local key, optional name and sector ids.
 */
using System.Text.Json.Serialization;
using System.Text.Json;

namespace Belbeza.Core.Kitchen;

public sealed record KitchenPrinterSaved(
    string Target, string Kind,
    string LocalKey,
    string? Name,
    IReadOnlyList<string> SectorIds);
