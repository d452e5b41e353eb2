/*
 * Code-behind for the kitchen board: loading calls the view model's ViewLoaded, unloading calls
 * Deactivated, and board size changes report the new width.
 */
using System.Windows;
using System.Windows.Controls;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class KitchenView : UserControl
{
    public KitchenView()
    {
        InitializeComponent();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        (DataContext as KitchenViewModel)?.ViewLoaded();
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        (DataContext as KitchenViewModel)?.Deactivated();
    }

    // Passes the actual board width on to the view model.
    private void Board_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Zero widths are not passed on, so the view model keeps its last nonzero width.
        if (e.NewSize.Width > 0 && DataContext is KitchenViewModel vm)
        {
            vm.BoardWidth = e.NewSize.Width;
        }
    }
}
