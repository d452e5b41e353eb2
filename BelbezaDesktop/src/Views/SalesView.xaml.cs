using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class SalesView : UserControl
{
    public SalesView() => InitializeComponent();

    SalesViewModel? Vm => DataContext as SalesViewModel;

    // A reloaded list starts again at its first row
    void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is SalesViewModel old) old.ScrollToTop -= OnScrollToTop;
        if (e.NewValue is SalesViewModel vm) vm.ScrollToTop += OnScrollToTop;
    }

    void OnScrollToTop(object? sender, EventArgs e)
    {
        if (List.Items.Count > 0) List.ScrollIntoView(List.Items[0]);
    }

    // A click on a row opens the sale's detail
    void List_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (List.SelectedItem is SaleListRow row) Vm?.OpenCommand.Execute(row);
    }

    // A click on a sortable header sorts on the server; a second click reverses it
    void Header_Click(object sender, RoutedEventArgs e)
    {
        if (e.OriginalSource is GridViewColumnHeader { Tag: string column }) Vm?.SortBy(column);
    }
}
