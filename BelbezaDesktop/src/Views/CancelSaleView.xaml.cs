/*
 * Code-behind for a user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Belbeza.Desktop.Views;

public partial class CancelSaleView : UserControl
{
    public CancelSaleView() => InitializeComponent();
}
