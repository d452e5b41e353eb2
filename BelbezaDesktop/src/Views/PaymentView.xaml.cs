/*
 * Loads the XAML controls, and on each data context change moves the DiscountFocusRequested
 * subscription from the old PaymentViewModel to the new one. Each request focuses the Discount box
 * and selects its text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class PaymentView : UserControl
{
    public PaymentView() => InitializeComponent();

    // F9 asks for the discount box: it takes the focus with its text selected
    void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is PaymentViewModel old) old.DiscountFocusRequested -= OnDiscountFocusRequested;
        if (e.NewValue is PaymentViewModel vm) vm.DiscountFocusRequested += OnDiscountFocusRequested;
    }

    /// <summary>
    /// Queued on the dispatcher at Input priority rather than run inside the raising handler.
    /// </summary>
    void OnDiscountFocusRequested(object? sender, EventArgs e) =>
        Dispatcher.BeginInvoke(DispatcherPriority.Input, () => { Discount.Focus(); Discount.SelectAll(); });
}
