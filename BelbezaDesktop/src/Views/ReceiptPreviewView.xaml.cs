/*
 * Code-behind for the receipt preview; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Belbeza.Desktop.Views;

public partial class ReceiptPreviewView : UserControl
{
    public ReceiptPreviewView()
    {
        InitializeComponent();
    }
}
