/*
 * Keeps the light or dark theme choice in a SecretStore under "theme" and applies it by adding or
 * removing a dark resource dictionary and swapping the Logo resource. Apply also re-runs
 * Visuals.Apply so that theme-dependent shadows follow the new theme. It raises Changed only when
 * asked to and the normalized value actually changed.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Belbeza.Core.Security;

namespace Belbeza.Desktop.Services;

public static class Theme
{
    public const string Light = "light";
    public const string Dark = "dark";
    public const string StoreKey = "theme";

    public static string Current { get; private set; } = Light;
    public static bool IsDark => Current == Dark;
    public static event EventHandler? Changed;

    private static ResourceDictionary? _dark;

    /// <summary>
    /// Anything other than a trimmed, case-insensitive "dark" is light: " DARK " gives dark, while
    /// null or "blue" gives light.
    /// </summary>
    public static string Normalize(string? value) =>
        string.Equals(value?.Trim(), Dark, StringComparison.OrdinalIgnoreCase) ? Dark : Light;

    public static string Saved(SecretStore store)
    {
        ArgumentNullException.ThrowIfNull(store);
        return Normalize(store.Get(StoreKey));
    }

    public static void Load(SecretStore store) => Apply(Saved(store), notify: false);

    public static void Save(SecretStore store, string theme)
    {
        ArgumentNullException.ThrowIfNull(store);
        var selected = Normalize(theme);
        // Claro é o padrão: some do cofre em vez de gravar um valor que o load teria de reconhecer.
        store.Set((StoreKey, selected == Light ? null : selected));
        Apply(selected, notify: true);
    }

    public static void Apply(string theme, bool notify)
    {
        var selected = Normalize(theme);
        // This is compared before Current is overwritten; afterwards it would always be false.
        var changed = selected != Current;
        Current = selected;

        if (Application.Current?.Resources is { } res)
        {
            Attach(res);
            Visuals.Apply(Visuals.Mode, notify: false);
        }
        if (notify && changed)
            Changed?.Invoke(null, EventArgs.Empty);
    }

    internal static void Attach(ResourceDictionary res)
    {
        ArgumentNullException.ThrowIfNull(res);
        Collection<ResourceDictionary> merged = res.MergedDictionaries;
        // The instance is cached so Remove finds the same object. Removing and then re-adding
        // leaves at most one copy, placed last so its keys override those of earlier dictionaries.
        _dark ??= new ResourceDictionary { Source = new Uri("pack://application:,,,/BELBEZA;component/Themes/Dark.xaml") };
        merged.Remove(_dark);
        if (IsDark)
            merged.Add(_dark);

        // A "Logo" que o XAML lê troca para a versão negativa na folha escura.
        res["Logo"] = res[IsDark ? "Brand.Logo.Negative" : "Brand.Logo"];
    }
}
