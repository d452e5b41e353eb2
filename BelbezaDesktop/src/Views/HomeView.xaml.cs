/*
 * Code-behind for the home view; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace Belbeza.Desktop.Views;

public partial class HomeView : UserControl
{
    public HomeView() => InitializeComponent();
}
