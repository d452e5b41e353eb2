namespace Belbeza.Core.Kitchen;

/// <summary>
/// O cartão de uma impressora enquanto é editado: o nome digitado e os setores que ela vai
/// imprimir. Cada mudança dá um rascunho novo; o que salvar sai de <see cref="StorePrinters.Change"/>.
/// </summary>
public sealed record StorePrinterDraft(string Name, IReadOnlyList<string> SectorIds)
{
    /// <summary>O rascunho de partida: o nome e os setores da linha.</summary>
    public static StorePrinterDraft Of(StorePrinterRow row)
    {
        ArgumentNullException.ThrowIfNull(row);
        return new StorePrinterDraft(row.Name, [.. row.SectorIds]);
    }

    /// <summary>Por que a loja recusaria o nome, ou null quando ele serve.</summary>
    public string? NameError => StorePrinters.NameError(Name);

    /// <summary>Os setores ativos que ela ainda não imprime, na ordem dada.</summary>
    public IReadOnlyList<KitchenSector> Available(IReadOnlyList<KitchenSector> sectors)
    {
        ArgumentNullException.ThrowIfNull(sectors);
        return [.. sectors.Where(s => s.Active && !SectorIds.Contains(s.Id))];
    }

    public StorePrinterDraft Rename(string? name) => this with { Name = name ?? "" };

    /// <summary>Um setor a mais, no fim; o que ela já imprime fica como está.</summary>
    public StorePrinterDraft AddSector(string sectorId) =>
        SectorIds.Contains(sectorId) ? this : this with { SectorIds = [.. SectorIds, sectorId] };

    public StorePrinterDraft RemoveSector(string sectorId) =>
        this with { SectorIds = [.. SectorIds.Where(id => id != sectorId)] };
}
