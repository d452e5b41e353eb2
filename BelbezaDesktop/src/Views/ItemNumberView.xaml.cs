/*
 * Code-behind for item-number entry: after loading it focuses Num, and Enter goes through
 * ViewHelpers to the view model's confirm command.
 */
using System.Windows;
using System.Windows.Input;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class ItemNumberView
{
    public ItemNumberView() => InitializeComponent();

    private void OnLoaded(object sender, RoutedEventArgs e) => ViewHelpers.FocusLater(Num);

    private void OnEnter(object sender, KeyEventArgs e) =>
        ViewHelpers.Enter(e, (DataContext as ItemNumberViewModel)?.ConfirmCommand);
}
