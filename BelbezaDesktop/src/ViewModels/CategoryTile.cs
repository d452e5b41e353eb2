/*
 * A category tile whose IsSelected calls the current-id delegate on each read. Call Refresh after
 * the selection changes so bindings re-read it.
 */
using System;

namespace Belbeza.Desktop.ViewModels;

public sealed class CategoryTile(string id, string label, TilePaint paint, Func<string> current) : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    public string Id { get; } = id;
    public string Label { get; } = label;
    public TilePaint Paint { get; } = paint;
    public bool IsSelected => current() == Id;
    public void Refresh() => OnPropertyChanged(nameof(IsSelected));
}
