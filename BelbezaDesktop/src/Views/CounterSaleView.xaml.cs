using System.Windows;
using System.Windows.Controls;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class CounterSaleView : UserControl
{
    public CounterSaleView() => InitializeComponent();

    // Back from a dialog stacked over the sale: the search box takes the focus again
    void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is CounterSaleViewModel old) old.FocusRequested -= OnFocusRequested;
        if (e.NewValue is CounterSaleViewModel vm) vm.FocusRequested += OnFocusRequested;
    }

    void OnFocusRequested(object? sender, EventArgs e) => PosView.FocusSearch?.Invoke();
}
