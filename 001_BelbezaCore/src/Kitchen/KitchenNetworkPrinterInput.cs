using System.Text.Json.Serialization;
using System.Text.Json;

namespace Belbeza.Core.Kitchen;

/// <summary>
/// Kind defaults to the Windows kind when a request omits it, and every other field may be left
/// out. The Detected* fields are kept apart from Name and Model.
/// </summary>
public sealed record KitchenNetworkPrinterInput(
    string Target,
    string Kind = KitchenPrinter.KindWindows,
    string? Address = null,
    string? Model = null,
    string? Name = null,
    IReadOnlyList<string>? SectorIds = null,
    int? Copies = null,
    string? DetectedName = null,
    string? DetectedModel = null,
    int? DetectedPaperMm = null,
    string? Hostname = null);
