using System.Linq;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// Linha de rede do central: a definição <see cref="StorePrinterCard"/> com
/// seus cartões de setor.
/// </summary>
public sealed record HubNetPrinterRow(StorePrinterCard Card)
{
    /// <summary>
    /// These members only forward to Card; record equality compares rows by Card.
    /// </summary>
    public string Name => Card.Name;

    public string Details => Card.Details;

    public bool Online => Card.Online;

    public string Seen => Card.Seen;

    /// <summary>"Nenhum setor ligado." ou "Setores: A, B" dos ligados.</summary>
    public string SectorsText => Card.Printer.SectorIds.Count == 0
        ? "Nenhum setor ligado."
        : "Setores: " + string.Join(", ", Card.Sectors.Where(c => c.On).Select(c => c.Name));
}
