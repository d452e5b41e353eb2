/*
 * Holds a labelled menu group with an icon and its items for binding, plus an observable expanded
 * flag that starts true.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Belbeza.Desktop.ViewModels;

public sealed partial class MenuGroupViewModel : ObservableObject
{
    public MenuGroupViewModel(string label, string icon, IReadOnlyList<MenuItemViewModel> items)
    {
        Label = label;
        // The icon string is a resource key, so a missing key or a resource that is not a Geometry
        // throws here.
        Icon = (Geometry)Application.Current.FindResource(icon);
        Items = items;
        expanded = true;
    }

    public string Label { get; }

    public Geometry Icon { get; }

    public IReadOnlyList<MenuItemViewModel> Items { get; }

    [ObservableProperty]
    private bool expanded;
}
