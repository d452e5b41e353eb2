using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>Checkbox de um dia da semana da regra temporal.</summary>
public sealed partial class WeekdayOption(PromotionEditorViewModel owner, int day) : ObservableObject
{
    public int Day { get; } = day;
    public string Label => Promotions.WeekdayLabel[Day];

    /// <summary>
    /// Reads the owner's state on every get, so the checkbox holds no copy; Refresh must be called
    /// after the owner's days change or the view keeps the old value.
    /// </summary>
    public bool Checked => owner.HasDay(Day);

    [RelayCommand]
    private void Toggle() => owner.ToggleDay(Day);

    public void Refresh() => OnPropertyChanged(nameof(Checked));
}

/// <summary>
/// Opção de categoria para o <c>BelbezaComboBox</c> do editor de promoção. O id
/// identifica a categoria (ou é o sentinela "fechamento"); <see cref="Name"/>, quando
/// preenchido, vira a forma com distribuição automática entre itens da vitrine.
/// </summary>
public sealed record PromoCategoryOption(string Id, string Label, string Name)
{
    /// <summary>
    /// The combo box shows ToString, so the label, not the record's default dump, is what appears.
    /// </summary>
    public override string ToString() => Label;
}

public sealed partial class CategoryChip(PromotionEditorViewModel owner, string id, string name, int count) : ObservableObject
{
    public string Id { get; } = id;
    public string Name { get; } = name;
    /// <summary>
    /// Count is fixed at construction; a changed count needs a new chip.
    /// </summary>
    public string Text { get; } = $"{name} · {count}";

    [RelayCommand]
    private void Remove() => owner.RemoveCategory(this);
}
