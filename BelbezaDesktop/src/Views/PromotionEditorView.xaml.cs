/*
 * Forwards editor UI events to the PromotionEditorViewModel in DataContext: it focuses the name
 * box on load for new promotions only, and turns Enter in the product box into an add-from-query
 * call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class PromotionEditorView : UserControl
{
    public PromotionEditorView()
    {
        InitializeComponent();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (DataContext is PromotionEditorViewModel vm && vm.IsNew)
        {
            ViewHelpers.FocusLater(NameBox);
        }
    }

    private void CaretEnd(object sender, TextChangedEventArgs e) => ViewHelpers.CaretToEnd(sender);

    private async void ProductBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter || DataContext is not PromotionEditorViewModel vm) return;
        // Set before the await, because event routing carries on once the handler yields.
        e.Handled = true;
        await vm.AddFromQueryAsync().ConfigureAwait(true);
    }
}
