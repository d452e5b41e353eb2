/*
 * Code-behind that only loads this view's XAML content, nothing more.
 */
using System.Windows.Controls;

namespace Belbeza.Desktop.Views;

public partial class HubRejectedView : UserControl
{
    public HubRejectedView()
    {
        InitializeComponent();
    }
}
