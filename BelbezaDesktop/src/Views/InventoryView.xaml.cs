/*
 * Code-behind for the inventory list: a mouse button event wired to List_Open, or Enter in the
 * list, passes the currently selected item, which may be null, to the view model's open command.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class InventoryView : UserControl
{
    public InventoryView() => InitializeComponent();

    private void List_Open(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is InventoryViewModel vm)
        {
            vm.OpenCommand.Execute(List.SelectedItem);
        }
    }

    private void List_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter && DataContext is InventoryViewModel vm)
        {
            vm.OpenCommand.Execute(List.SelectedItem);
        }
    }
}
