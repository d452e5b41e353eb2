/*
 * Represents one menu entry tied to a route, with selection read from and written to the shared
 * shell; bindings learn of selection changes only through Refresh.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using Belbeza.Core;
using Sections = Belbeza.Core.Sections;
using System.Windows.Media;

namespace Belbeza.Desktop.ViewModels;

public sealed class MenuItemViewModel : ObservableObject
{
    private ShellViewModel _shell;

    public MenuItemViewModel(Route route, string label, string icon, ShellViewModel shell, Route? parent = null)
    {
        _shell = shell;
        Route = route;
        Label = label;
        Icon = (Geometry)Application.Current.FindResource(icon);
        Parent = parent;
    }

    public Route Route { get; }

    public string Label { get; }

    public Geometry Icon { get; }

    public Route? Parent { get; }

    public string Module => Sections.ModuleOf(Route);

    public int Depth { get; set; }

    /// <summary>
    /// Setting true opens the route through the shell, while setting false does nothing, so an
    /// entry is deselected only when another route becomes current.
    /// </summary>
    public bool IsSelected
    {
        get => _shell.Current == Route;
        set
        {
            if (value)
                _shell.Open(Route);
        }
    }

    internal void Refresh() => OnPropertyChanged(nameof(IsSelected));
}
