using System.Windows.Media;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// One ingredient row in the "ADD INGREDIENTS" group card: toggleable icon
/// tile + add/drag-to-cart surface. <c>IsOn</c> mirrors "sits in the basket"
/// for the active article. <see cref="Toggle"/> hands the row to the
/// callback supplied by the owner.
/// </summary>
public sealed partial class IngredientToggle(string id, string name,
    Action<IngredientToggle> toggle) : ObservableObject
{
    /// <summary>
    /// Held rather than invoked in the constructor, so the owner can pass a lambda that captures
    /// itself.
    /// </summary>
    private readonly Action<IngredientToggle> _toggle = toggle;

    /// <summary>The ingredient's SKU id — what the basket adds.</summary>
    public string Id { get; } = id;

    public string Name { get; } = name;

    /// <summary>The live product photo, or null when the source has none —
    /// the tile then shows the initial instead.</summary>
    public ImageSource? Icon { get; init; }

    /// <summary>
    /// Computed once from an init-only Icon, so it raises no change notification and needs none.
    /// </summary>
    public bool HasIcon => Icon is not null;

    /// <summary>First letter of the name — the tile fallback when no photo.</summary>
    public string Initial => Name.Length is 0 ? "•"
        : Name[..1].ToUpperInvariant();

    /// <summary>Display price ("£ 0.39"), or empty when the source has none.</summary>
    public string Price { get; init; } = "";

    /// <summary>Whether this ingredient is currently added to the basket for
    /// the active article.</summary>
    [ObservableProperty]
    public partial bool IsOn { get; set; }

    /// <summary>
    /// The generator exposes this as ToggleCommand; the row never flips IsOn itself, so the owner's
    /// callback decides the basket change and sets IsOn.
    /// </summary>
    [RelayCommand]
    private void Toggle() => _toggle(this);
}
