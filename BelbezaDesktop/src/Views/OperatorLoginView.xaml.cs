using System.Windows;
using System.Windows.Controls;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class OperatorLoginView : UserControl
{
    public OperatorLoginView() => InitializeComponent();

    /// <summary>
    /// A PasswordBox does not bind its text, so each change is handed to the view model here.
    /// </summary>
    void Password_Changed(object sender, RoutedEventArgs e)
    {
        if (DataContext is OperatorLoginViewModel vm) vm.Password = Password.Password;
    }
}
