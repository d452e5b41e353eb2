using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Belbeza.Core.Data;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

/// <summary>
/// POS screen: product search with a results list and ticket lines.
/// </summary>
public partial class PosView : UserControl
{
    // Focus actions of this view's search box; the shared FocusSearch/FocusSearchAtEnd hold the active page's ones
    readonly Action _focus;
    /// <summary>
    /// Places the caret at the end instead of selecting the text.
    /// </summary>
    readonly Action _focusEnd;

    /// <summary>
    /// Static and shared by all pages: only the latest visible page's search box receives focus.
    /// </summary>
    public static Action? FocusSearch { get; set; }

    public static Action? FocusSearchAtEnd { get; set; }

    public PosView()
    {
        InitializeComponent();
        Unloaded += OnUnloaded;
        // Caret to the end: edits append at the tail instead of replacing the text
        _focusEnd = () => Dispatcher.BeginInvoke(DispatcherPriority.Input, () =>
        {
            Search.Focus();
            // With the caret at the end, further typing appends to the existing query.
            Search.CaretIndex = Search.Text.Length;
        });
        _focus = () => Dispatcher.BeginInvoke(DispatcherPriority.Input, () => { Search.Focus(); Search.SelectAll(); });
        // The newest PosView takes over the shared actions right away, before it is even loaded.
        FocusSearch = _focus;
        FocusSearchAtEnd = _focusEnd;
    }

    PosViewModel? Vm => DataContext as PosViewModel;

    void OnLoaded(object sender, RoutedEventArgs e)
    {
        FocusSearch?.Invoke();
        Watch(Vm?.Services);          // refocus once an app-wide dialog closes
    }

    // Watch the app-wide dialog; unsubscribed in Unloaded (below)
    void Watch(Services.AppServices? services)
    {
        if (_services is not null || services is null) return;
        _services = services;
        _services.PropertyChanged += OnServicesChanged;
    }

    void OnUnloaded(object sender, RoutedEventArgs e)
    {
        if (_services is not null) _services.PropertyChanged -= OnServicesChanged;
        _services = null;
    }

    void OnServicesChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(Services.AppServices.Dialog)) return;
        // Goes through the shared action, which may point at another page's search box.
        if (Vm?.Services.Dialog is null && IsVisible) FocusSearch?.Invoke();
    }
    Services.AppServices? _services;

    // Whichever page becomes visible takes over the shared focus actions
    void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (!IsVisible) return;
        FocusSearch = _focus;
        FocusSearchAtEnd = _focusEnd;
        FocusSearch();
    }

    // Enter submits the typed query; Down moves into the results list
    async void Search_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        var vm = Vm;
        if (vm is null) return;
        if (e.Key == Key.Enter)
        {
            e.Handled = true;
            // Handled before the await, since later setting has no effect on routing.
            if (await vm.SubmitAsync()) vm.CloseBrowse();
        }
        else if (e.Key == Key.Down && ResultsList.Items.Count > 0)
        {
            e.Handled = true;
            ResultsList.SelectedIndex = 0;
            (ResultsList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem)?.Focus();
        }
        // Other keys propagate to the main window
    }

    void Results_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (ResultsList.SelectedItem is LocalProduct p && Vm is { } vm)
        {
            vm.AddCommand.Execute(p);
            ResultsList.SelectedItem = null;
            // The selection is cleared but the query stays, unlike the pizzeria page.
            FocusSearch?.Invoke();   // search box keeps focus after add
        }
    }

    // Ticket lines: a click on a row opens the line editor
    void Line_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // A click on the row's button leaves the line editor closed.
        if (e.OriginalSource is DependencyObject origin && FindParent<System.Windows.Controls.Button>(origin) is not null) return;   // its X, not the row editor
        if ((sender as FrameworkElement)?.DataContext is CartRow row) Vm?.EditLineCommand.Execute(row);
    }

    // Category tiles: a click picks the category, a second click on it closes the browse
    void Tile_Click(object sender, MouseButtonEventArgs e)
    {
        if ((sender as FrameworkElement)?.DataContext is CategoryTile tile) Vm?.ClickTile(tile);
    }

    static T? FindParent<T>(DependencyObject? d) where T : DependencyObject
    {
        while (d is not null)
        {
            if (d is T t) return t;
            // The visual tree is walked; a non-Visual content element climbs through the logical
            // tree to its visual host.
            d = d is Visual or System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
        }
        return null;
    }

    void Results_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            // Enter with nothing selected is not handled and bubbles on.
            var selected = ResultsList.SelectedItem as LocalProduct;
            if (selected is not null && Vm is { } vm)
            {
                vm.AddCommand.Execute(selected);
                e.Handled = true;
                FocusSearch?.Invoke();
            }
        }
    }
}
