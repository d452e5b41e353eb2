using CommunityToolkit.Mvvm.Input;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// A progress chip on the wizard band: a pizza or a combo, and where
/// it stands.
/// </summary>
public sealed record ComboTab(
    int Position,
    string Label,
    string Detail,
    bool IsPizza,
    bool IsActive,
    bool IsComplete,
    IRelayCommand Select);
