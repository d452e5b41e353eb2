using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Belbeza.Core.Data;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

/// <summary>
/// Pizzeria operator screen
/// </summary>
public partial class PizzeriaView : UserControl
{
    // Hands focus back to the search box in products mode, otherwise to the view itself
    readonly Action _focusSearch;
    /// <summary>
    /// Set by DataContextChanged; null until a PizzeriaViewModel is assigned, and every handler
    /// checks it before use.
    /// </summary>
    PizzeriaViewModel? _vm;
    /// <summary>
    /// Holds at most one subscription at a time, so a second Loaded does not subscribe twice.
    /// </summary>
    Services.AppServices? _services;

    public PizzeriaView()
    {
        InitializeComponent();
        Unloaded += OnUnloaded;
        // Deferred at Input priority so focus lands after the current layout and input pass, not
        // while a click or key is still being routed.
        _focusSearch = () => Dispatcher.BeginInvoke(DispatcherPriority.Input, () =>
        {
            if (_vm?.IsProductsMode == true) { Search.Focus(); Search.SelectAll(); }
            else Keyboard.Focus(this);
        });

        // The view itself can take keyboard focus, so the window's shortcuts keep working when no text box has it
        Focusable = true;
        // No dotted focus rectangle appears when the view itself holds focus.
        FocusVisualStyle = null;

        // Follow the view model to play the fly-out after each add
        DataContextChanged += (_, e) =>
        {
            // Unhook the old model first, or a swapped DataContext would still fire fly-outs from
            // the previous model.
            if (_vm is not null) _vm.Added -= OnAdded;
            _vm = e.NewValue as PizzeriaViewModel;
            if (_vm is not null) _vm.Added += OnAdded;
        };
    }

    // After an add, the active board plays its fly-out animation
    void OnAdded(object? sender, EventArgs e)
    { if (_vm?.IsStack == true) Stack.FlyOut(); else Board.FlyOut(); }

    void OnLoaded(object sender, RoutedEventArgs e)
    {
        // The shared static actions now point at this page, so PosView callers refocus the
        // pizzeria search instead of their own box.
        PosView.FocusSearch = _focusSearch;
        PosView.FocusSearchAtEnd = _focusSearch;
        _focusSearch();
        Watch(_vm?.Pos.Services);             // refocus once an app-wide dialog closes
    }

    // Watch the app-wide dialog; unsubscribed in Unloaded (below)
    void Watch(Services.AppServices? services)
    {
        // Already watching, or no services yet: nothing to do.
        if (_services is not null || services is null) return;
        _services = services;
        _services.PropertyChanged += OnServicesChanged;
    }

    void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // Drop the handler so the long-lived services object does not keep this view alive.
        if (_services is not null) _services.PropertyChanged -= OnServicesChanged;
        _services = null;
    }

    void OnServicesChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(Services.AppServices.Dialog)) return;
        // Refocus only when the dialog has just closed and this page is the one on screen.
        if (_vm?.Pos.Services.Dialog is null && IsVisible) _focusSearch();
    }

    // Whichever page becomes visible takes over the shared focus actions
    void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Hiding changes nothing; the page that becomes visible claims the focus actions.
        if (!IsVisible) return;
        PosView.FocusSearch = _focusSearch;
        PosView.FocusSearchAtEnd = _focusSearch;
        _focusSearch();
    }

    // A click on a slot selects it
    void Slot_Click(object sender, MouseButtonEventArgs e)
    {
        // A button inside the slot handles its own click
        if (e.OriginalSource is DependencyObject origin && FindParent<Button>(origin) is not null) return;
        // The slot's own command does the selecting; the view only forwards the click.
        if ((sender as FrameworkElement)?.DataContext is FlavorSlot slot) slot.SelectCommand.Execute(null);
    }

    // Flavour search box: Enter picks the first match, Escape clears, Down leaves the box
    void FlavorSearch_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // No editor means no flavour slot is being edited, so the keys pass through unhandled.
        var slot = _vm?.Editor; if (slot is null) return;
        if (e.Key == Key.Enter)
        {
            e.Handled = true;
            // Focus leaves the box either way, so the window's number keys act on the order again.
            if (slot.PickFirst()) slot.Search = "";   // accepted; otherwise the typed text stays
            Keyboard.Focus(this);
        }
        else if (e.Key is Key.Escape or Key.Down)
        {
            e.Handled = true;
            // Down keeps the typed text; only Escape clears it.
            if (e.Key == Key.Escape) slot.Search = "";
            Keyboard.Focus(this);
        }
    }

    void Note_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key is Key.Enter or Key.Escape)
        {
            e.Handled = true;
            Keyboard.Focus(this);            // without this the window-level number keys would type into the note box
            // Focus moves first, then the add runs.
            if (e.Key == Key.Enter) _vm?.AddToOrderCommand.Execute(null);
        }
    }

    async void Search_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        var vm = _vm; if (vm is null) return;
        if (e.Key == Key.Enter)
        {
            // Handled before the await, since the event has finished routing by the time the
            // submit completes.
            e.Handled = true;
            // Submits the typed query; a successful submit closes the browse list
            if (await vm.Pos.SubmitAsync()) vm.Pos.CloseBrowse();
        }
        else if (e.Key == Key.Down && ResultsList.Items.Count > 0)
        {
            // Only moves when results exist, or focus would land on an empty list.
            e.Handled = true; ResultsList.SelectedIndex = 0;
            (ResultsList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem)?.Focus();
        }
        else if (e.Key == Key.Escape && vm.Pos.Query.Length > 0)
        { e.Handled = true; vm.Pos.Query = ""; }
        // Otherwise Escape propagates to the main window
    }

    void AddSelected()
    {
        // Needs both a product row and a view model; a click on empty list space selects nothing
        // and adds nothing.
        if (ResultsList.SelectedItem is LocalProduct p && _vm is { } vm)
        {
            vm.Pos.AddCommand.Execute(p);
            // Clearing the selection lets the same product be picked again straight away.
            ResultsList.SelectedItem = null;
            vm.Pos.Query = "";               // after a result is added, the search box empties
            _focusSearch();
        }
    }

    void Results_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => AddSelected();

    void Results_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        { e.Handled = true; AddSelected(); }
        else if (e.Key == Key.Escape)
        { e.Handled = true; _focusSearch(); }       // the cursor back to the search box
    }

    /// <summary>
    /// Applies a discount to the last ticket line.
    /// </summary>
    void Discount_Click(object sender, RoutedEventArgs e) => _vm?.Pos.EditLast(discount: true);

    // A click outside text boxes and lists takes focus away from a focused text box, back to the view
    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        base.OnPreviewMouseLeftButtonDown(e);
        if (e.OriginalSource is not DependencyObject origin) return;
        // Clicks inside text boxes or lists keep their normal focus behaviour.
        if (FindParent<TextBox>(origin) is not null || FindParent<ListBox>(origin) is not null) return;
        if (Keyboard.FocusedElement is TextBox) Dispatcher.BeginInvoke(DispatcherPriority.Input, () => Keyboard.Focus(this));
    }

    static T? FindParent<T>(DependencyObject? d) where T : DependencyObject
    {
        while (d is not null)
        {
            if (d is T t) return t;
            // Content elements such as Run are not Visuals, so the walk switches to the logical
            // tree for them.
            d = d is System.Windows.Media.Visual or System.Windows.Media.Media3D.Visual3D
                ? VisualTreeHelper.GetParent(d)
                : LogicalTreeHelper.GetParent(d);
        }
        return null;
    }

    // +1 for the grid's 1-based tile labels
    public static readonly IValueConverter PlusOne = new PlusOneConverter();
    sealed class PlusOneConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            => value is int i ? (i + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) : "";
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => Binding.DoNothing;
    }

    // Tile grid columns from the available width: about 150 px per tile, 2 to 8 columns
    public static readonly IValueConverter TileColumns = new TileColumnsConverter();
    sealed class TileColumnsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double w = value is double d ? d : 0;
            // Example: 700 px gives 4 columns; 200 px gives 1, raised to 2; 1500 px gives 10,
            // capped at 8.
            return w > 0 ? Math.Clamp((int)(w / 150), 2, 8) : 4;   // ~150px target tile; first pass w unset -> default
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => Binding.DoNothing;
    }
}
