namespace Belbeza.Desktop.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;

/// <summary>
/// The Orçamentos page's view model.
/// </summary>
public sealed partial class QuotesViewModel : ObservableObject
{
    /// <summary>
    /// Holds no state yet; the page binds to an empty model.
    /// </summary>
    public QuotesViewModel()
    {
    }
}
