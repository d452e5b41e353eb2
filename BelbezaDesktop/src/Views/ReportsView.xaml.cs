/*
 * Code-behind for the reports view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Belbeza.Desktop.Views;

public partial class ReportsView : UserControl
{
    public ReportsView()
    {
        InitializeComponent();
    }
}
