/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Belbeza.Desktop.Views;

public partial class AccessDeniedView : UserControl
{
    public AccessDeniedView() => InitializeComponent();
}
