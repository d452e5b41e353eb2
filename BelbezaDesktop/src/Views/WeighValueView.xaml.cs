/*
 * Code-behind that only loads this user control's layout from its XAML.
 */
using System.Windows.Controls;

namespace Belbeza.Desktop.Views;

public partial class WeighValueView : UserControl
{
    public WeighValueView() => InitializeComponent();
}
