using System.Windows;
using System.Windows.Controls;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class ShellView : UserControl
{
    public ShellView() => InitializeComponent();

    // The accepted password is cleared from the box, which does not bind its text
    void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is ShellViewModel old) old.HubPasswordAccepted -= OnHubPasswordAccepted;
        if (e.NewValue is ShellViewModel vm) vm.HubPasswordAccepted += OnHubPasswordAccepted;
    }

    void OnHubPasswordAccepted(object? sender, EventArgs e) => HubPasswordBox.Clear();

    void HubPassword_Changed(object sender, RoutedEventArgs e)
    {
        if (DataContext is ShellViewModel vm) vm.HubPassword = HubPasswordBox.Password;
    }

    // One button enters and leaves the PDV
    void Pdv_Click(object sender, RoutedEventArgs e) => (DataContext as ShellViewModel)?.TogglePdv();
}
