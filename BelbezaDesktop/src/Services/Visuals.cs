/*
 * Decides whether visual effects are on, from a mode stored under "visual" in a SecretStore, and
 * publishes the result as IsRich plus a set of application resources. Apply resolves the mode,
 * writes the shadow and card-line resources, adds or removes a high-quality dictionary, and then
 * calls Theme.Attach so the dark dictionary ends up last. The animation helpers do nothing unless
 * IsRich is set.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Belbeza.Core.Security;

namespace Belbeza.Desktop.Services;

/// <summary>
/// Três modos de efeitos visuais: o <c>auto</c> decide pela capacidade da máquina (placa,
/// núcleos e memória); o <c>rich</c> liga sombras, linhas e animações; o <c>lite</c> os
/// desliga. A diferença de efeitos está no ResourceDictionary, não nas árvores de janelas
/// — o código consulta <see cref="IsRich"/> e nada mais muda.
/// </summary>
public static class Visuals
{
    public const string Auto = "auto";
    public const string Rich = "rich";
    public const string Lite = "lite";

    public static string Mode { get; private set; } = Auto;
    public static bool IsRich { get; private set; }
    public static event EventHandler? Changed;

    private static ResourceDictionary? _high;

    public static bool HardwareSupportsRich
    {
        get
        {
            // The rendering tier sits in the high word, so shifting by 16 leaves 0, 1 or 2. All
            // three checks must pass, for example tier 2 with 8 cores and 8 GiB.
            var tier = RenderCapability.Tier >> 16;
            var memoryGb = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024d * 1024 * 1024);
            return tier >= 2 && Environment.ProcessorCount >= 4 && memoryGb >= 6;
        }
    }

    public static void Load(SecretStore store)
    {
        ArgumentNullException.ThrowIfNull(store);
        // With no stored value the mode is Rich, so the hardware is consulted only when auto or an
        // unrecognized value was saved.
        Apply(store.Get("visual") ?? Rich, notify: false);
    }

    public static void Save(SecretStore store, string mode)
    {
        ArgumentNullException.ThrowIfNull(store);
        store.Set(("visual", mode));
        Apply(mode, notify: true);
    }

    public static void Apply(string mode, bool notify)
    {
        // Matching is exact, so "RICH" or null becomes auto.
        Mode = mode is Rich or Lite ? mode : Auto;
        // Só o "auto" pergunta ao hardware.
        IsRich = Mode == Rich || (Mode == Auto && HardwareSupportsRich);

        var res = Application.Current.Resources;

        // Recursos que não podem ser estáticos no XAML: dependem do tema ativo.
        var dark = Theme.IsDark;
        // When effects are off, the shadow keys stay present with a null value. CardLine is
        // removed instead, so its lookup falls through to any other dictionary that defines it.
        res["CardShadow"] = IsRich ? Shadow(26, 6, dark ? 0.35 : 0.09, dark) : null;
        res["SheetShadow"] = IsRich ? Shadow(56, 18, dark ? 0.6 : 0.28, dark) : null;
        if (IsRich)
            res["CardLine"] = Frozen(dark ? Color.FromRgb(0x2B, 0x34, 0x3F) : Color.FromRgb(0xEA, 0xE7, 0xE0));
        else
            res.Remove("CardLine");

        Collection<ResourceDictionary> md = res.MergedDictionaries;
        _high ??= new ResourceDictionary { Source = new Uri("pack://application:,,,/BELBEZA;component/Themes/HighQuality.xaml") };
        // The Contains check keeps repeated Apply calls from merging the dictionary twice.
        if (IsRich && !md.Contains(_high))
            md.Add(_high);
        if (!IsRich)
            md.Remove(_high);

        // This runs last so the dark dictionary is re-added after the high-quality one and its
        // keys win where both define them.
        Theme.Attach(res);
        // Unlike Theme, Changed fires on every notifying call, even when IsRich did not change.
        if (notify)
            Changed?.Invoke(null, EventArgs.Empty);
    }

    private static DropShadowEffect Shadow(double blur, double depth, double opacity, bool dark)
    {
        var e = new DropShadowEffect
        {
            BlurRadius = blur,
            ShadowDepth = depth,
            Direction = 270,
            Opacity = opacity,
            Color = dark ? Colors.Black : Color.FromRgb(0x1B, 0x25, 0x32),
        };
        e.RenderingBias = RenderingBias.Performance;
        // A frozen effect is immutable and can be shared by every element that uses the resource.
        e.Freeze();
        return e;
    }

    private static SolidColorBrush Frozen(Color c)
    {
        var b = new SolidColorBrush(c);
        b.Freeze();
        return b;
    }

    /// <summary>Entrada com subida e fade-in. Em Lite, não toca.</summary>
    public static void EnterAnimation(UIElement element, double fromY = 10, int ms = 180)
    {
        ArgumentNullException.ThrowIfNull(element);
        if (!IsRich)
            return;
        var ease = new CubicEase { EasingMode = EasingMode.EaseOut };
        var transform = new TranslateTransform(0, fromY);
        // This replaces any transform the element already had. The element starts fromY units
        // lower, 10 by default, and rises to 0 while fading in over ms.
        element.RenderTransform = transform;
        element.BeginAnimation(UIElement.OpacityProperty,
            new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(ms)) { EasingFunction = ease });
        transform.BeginAnimation(TranslateTransform.YProperty,
            new DoubleAnimation(fromY, 0, TimeSpan.FromMilliseconds(ms)) { EasingFunction = ease });
    }

    /// <summary>Pequeno pulo de escala. Em Lite, não toca.</summary>
    public static void PopAnimation(FrameworkElement element)
    {
        ArgumentNullException.ThrowIfNull(element);
        if (!IsRich)
            return;
        // De 0,96 a 1 em ease-out, com leve rebote.
        var ease = new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = 0.3 };
        var scale = new ScaleTransform(0.96, 0.96);
        // Centering the origin makes the 0.96-to-1 scale grow from the middle. The fade ends at
        // 140 ms, before the 200 ms scale settles.
        element.RenderTransformOrigin = new Point(0.5, 0.5);
        element.RenderTransform = scale;
        var dur = TimeSpan.FromMilliseconds(200);
        element.BeginAnimation(UIElement.OpacityProperty,
            new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(140)));
        scale.BeginAnimation(ScaleTransform.ScaleXProperty,
            new DoubleAnimation(0.96, 1, dur) { EasingFunction = ease });
        scale.BeginAnimation(ScaleTransform.ScaleYProperty,
            new DoubleAnimation(0.96, 1, dur) { EasingFunction = ease });
    }
}
