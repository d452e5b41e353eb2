using CommunityToolkit.Mvvm.Input;

namespace Belbeza.Desktop.ViewModels;

/// <summary>A ready-made phrase of the observation picker: a tap adds it to the note.</summary>
public sealed partial class ObservationRow(ObservationPickerViewModel owner, int index, string text)
{
    public string Text { get; } = text;

    [RelayCommand]
    private void Append() => owner.Append(index);
}
