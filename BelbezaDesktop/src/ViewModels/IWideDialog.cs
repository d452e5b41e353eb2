namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// A dialog that fills the page (a full sale or launch screen): the dialog host does not cap
/// its width.
/// </summary>
public interface IWideDialog
{
}
