using Belbeza.Core.Kitchen.Network;

namespace Belbeza.Core.Kitchen;

/// <summary>Uma linha das impressoras da loja: a local e, se existir, a do cardápio.</summary>
public sealed record StorePrinterRow(KitchenPrinter? Printer, NetPrinterEntry? Local, bool? Here = null)
{
    /// <summary>
    /// Either Printer or Local must be set; with both null these members throw.
    /// </summary>
    public string Key => Printer?.Id ?? "local:" + Local!.LocalKey;
    public string? LocalKey => Printer?.LocalKey ?? Local!.LocalKey;
    public string Name => Printer?.Name ?? Local!.Name;
    /// <summary>IDs de setor da impressora do cardápio; vazio para a só local.</summary>
    public IReadOnlyList<string> SectorIds => Printer?.SectorIds ?? Array.Empty<string>();
    /// <summary>
    /// Local reachability comes first, then the Here answer, then the menu printer's own flag; with
    /// nothing known it is offline.
    /// </summary>
    public bool Online => Local?.Online ?? Here ?? Printer?.Online ?? false;
    /// <summary>
    /// A row with only a local printer has not been added to the menu yet.
    /// </summary>
    public bool New => Printer is null;
}
