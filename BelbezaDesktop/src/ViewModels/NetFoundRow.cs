/*
 * Wraps one printer found by a network scan as an editable row before it is added. The constructor
 * matches a model from the scan description, derives a default name from that model or the
 * address, and sets a status when the printer is already registered. CanAdd combines those flags
 * with the editable name and the busy flag, and Name and Busy notify CanAdd so the add control
 * refreshes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Belbeza.Core.Kitchen.Network;
using Belbeza.Core.Printing;

namespace Belbeza.Desktop.ViewModels;

/// <summary>Uma impressora encontrada no scan de rede, como linha editável: nome,
/// largura e adicionar.</summary>
public sealed partial class NetFoundRow : ObservableObject
{
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanAdd))]
    private string? _name;

    /// <summary>Modelo casado pela descrição da impressora, se houver.</summary>
    [ObservableProperty]
    private PrinterModel? _model;

    [ObservableProperty] private string _paper = "80";
    [ObservableProperty] private string? _status;

    /// <summary>Adição em andamento para esta linha.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanAdd))]
    private bool _busy;

    public NetFoundRow(NetPrinterFound found, bool registered)
    {
        Found = found;
        Registered = registered;
        Model = PrinterModels.Match(null, null, found.Description);
        // When no model matches, the name comes from the endpoint address, so a new row always
        // starts with a non-blank name.
        Name = Model?.DisplayName ?? $"Impressora {found.Endpoint.Address}";
        Status = registered ? "Já cadastrada na central." : null;
    }

    public NetPrinterFound Found { get; }
    public bool Registered { get; }
    public string Address => NetPrinterAddress.Format(Found.Endpoint);
    public string MacText => Found.Mac is null ? "   ·   sem MAC" : "   ·   MAC " + Found.Mac.ToUpperInvariant();

    /// <summary>
    /// Office is checked first, then an ESC/POS reply, then the raw description, and finally the
    /// open-port text.
    /// </summary>
    public string Description => Found.Office
        ? "Impressora de escritório (não imprime ticket da cozinha)"
        : Found.EscPos == true
            ? "Impressora de cupom (respondeu ESC/POS)" + (Found.Description is null ? "" : " — " + Found.Description)
            : Found.Description ?? "Porta 9100 aberta (não respondeu à identificação)";

    /// <summary>De escritório: não há onde adicionar.</summary>
    public bool Office => Found.Office;

    /// <summary>
    /// For example, a registered printer named "Cozinha" stays false even while not busy.
    /// </summary>
    public bool CanAdd => !Office && !Busy && !Registered && !string.IsNullOrWhiteSpace(Name);
}
