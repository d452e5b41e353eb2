/*
 * Code-behind for the quotes view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Belbeza.Desktop.Views;

public partial class QuotesView : UserControl
{
    public QuotesView()
    {
        InitializeComponent();
    }
}
