/*
 * Code-behind for the line editor: after loading it focuses the discount or quantity field, Enter
 * triggers the view model's save command through ViewHelpers, and edited text keeps its caret at
 * the end.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class LineEditorView
{
    public LineEditorView() => InitializeComponent();

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Focus the discount field when requested and allowed, otherwise the quantity.
        ViewHelpers.FocusLater(DataContext is LineEditorViewModel vm && vm.FocusDiscount && vm.CanDiscount ? Disc : Qty);
    }

    private void OnEnter(object sender, KeyEventArgs e) =>
        ViewHelpers.Enter(e, (DataContext as LineEditorViewModel)?.SaveCommand);

    private void MoveCaretToEnd(object sender, TextChangedEventArgs e) => ViewHelpers.CaretToEnd(sender);
}
