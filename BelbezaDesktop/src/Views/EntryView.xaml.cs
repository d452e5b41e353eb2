using System.Windows.Controls;

namespace Belbeza.Desktop.Views;

public partial class EntryView : UserControl
{
    /// <summary>
    /// Code-behind for the entry screen; its only logic is keeping the caret at the end.
    /// </summary>
    public EntryView() => InitializeComponent();

    // Keep the caret at the end of the text while typing.
    private void CaretEnd(object sender, TextChangedEventArgs e) => ViewHelpers.CaretToEnd(sender);
}
