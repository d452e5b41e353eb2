using System.Windows;
using System.Windows.Controls;

namespace Belbeza.Desktop.Views;

public partial class NewEntryView : UserControl
{
    public NewEntryView() => InitializeComponent();

    /// <summary>
    /// The description field gets focus first when the screen opens.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e) => ViewHelpers.FocusLater(Desc);

    // Keep the active field's caret at the end of its text.
    private void CaretEnd(object sender, TextChangedEventArgs e) => ViewHelpers.CaretToEnd(sender);
}
