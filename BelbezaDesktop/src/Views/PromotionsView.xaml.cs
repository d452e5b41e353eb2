/*
 * Opens the selected promotion through OpenCommand on either a list mouse-button event or Enter.
 * Both handlers do nothing unless DataContext is a PromotionsViewModel.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class PromotionsView : UserControl
{
    public PromotionsView()
    {
        InitializeComponent();
    }

    private void List_Open(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is not PromotionsViewModel vm) return;
        vm.OpenCommand.Execute(List.SelectedItem);
    }

    private void List_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter) return;
        if (DataContext is not PromotionsViewModel vm) return;
        vm.OpenCommand.Execute(List.SelectedItem);
    }
}
