/*
 * Code-behind that only loads the controls declared in XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Belbeza.Desktop.Views;

public partial class PartyEditorView : UserControl
{
    public PartyEditorView() => InitializeComponent();
}
