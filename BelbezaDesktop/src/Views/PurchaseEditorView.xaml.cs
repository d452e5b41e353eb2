/*
 * Code-behind for the purchase editor that hands each text change to ViewHelpers.CaretToEnd.
 */
using System.Windows.Controls;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class PurchaseEditorView : UserControl
{
    public PurchaseEditorView()
    {
        InitializeComponent();
    }

    private void CaretEnd(object sender, TextChangedEventArgs e) => ViewHelpers.CaretToEnd(sender);
}
