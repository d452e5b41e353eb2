/*
 * Code-behind for a customer picker: focus starts in the search box, Down or Enter there moves
 * into the result list, and a click or Enter on a list entry hands that customer option to the
 * view model's pick command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class CustomerPickerView : UserControl
{
    public CustomerPickerView() => InitializeComponent();

    private CustomerPickerViewModel? Vm => DataContext as CustomerPickerViewModel;

    private void OnLoaded(object sender, RoutedEventArgs e) => ViewHelpers.FocusLater(Search);

    private void Search_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key is Key.Down or Key.Enter && List.Items.Count > 0)
        {
            e.Handled = true;
            // With exactly one match, Enter picks it at once instead of moving into the list.
            if (e.Key == Key.Enter && List.Items.Count == 1)
            {
                Vm?.PickCommand.Execute(List.Items[0]);
                return;
            }
            // Select and focus the first entry; if its container is not yet generated, only the
            // selection changes.
            List.SelectedIndex = 0;
            (List.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem)?.Focus();
        }
    }

    private void List_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (List.SelectedItem is Core.Api.CustomerOption customer)
        {
            Vm?.PickCommand.Execute(customer);
        }
    }

    private void List_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter && List.SelectedItem is Core.Api.CustomerOption customer)
        {
            e.Handled = true;
            Vm?.PickCommand.Execute(customer);
        }
    }
}
