using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// One combo as shown on the picker: its name, its price, what it
/// holds, and the command that picks it.
/// </summary>
public sealed record ComboCard(
    PizzaCombo Combo,
    string Price,
    string Contents,
    IRelayCommand Pick)
{
    /// <summary>
    /// Read from Combo on each access; it is not a stored field, so record equality never compares
    /// it.
    /// </summary>
    public string Name => Combo.Name;
}
