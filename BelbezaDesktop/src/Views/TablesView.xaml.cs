/*
 * Sets the tables view model's Columns from the host width at about 170 px per column, clamped to
 * 2–12 (900 px gives 5), on resize and DataContext change, and calls Deactivated on unload.
 */
using System.Windows;
using System.Windows.Controls;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class TablesView : UserControl
{
    public TablesView()
    {
        InitializeComponent();
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
        => (DataContext as TablesViewModel)?.Deactivated();

    private void GridHost_SizeChanged(object sender, SizeChangedEventArgs e)
        => UpdateColumns(e.NewSize.Width);

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        => UpdateColumns(GridHost?.ActualWidth ?? 0);

    private void UpdateColumns(double width)
    {
        // A zero width before layout is ignored, leaving Columns unchanged.
        if (width <= 0) return;
        // Aproveita a largura disponível: ~170px por coluna.
        if (DataContext is TablesViewModel vm)
            vm.Columns = Math.Clamp((int)(width / 170), 2, 12);
    }
}
