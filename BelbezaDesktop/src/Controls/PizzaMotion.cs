/*
 * Provides three attached properties that animate any FrameworkElement they are set on. Hover
 * grows it to 104% on mouse enter and back to 100% on leave, Enter slides and fades it in each
 * time it loads or becomes visible again, and Pop bounces its scale from 1.35 down to 1 when set
 * to true. Every duration reads the static Visuals.IsRich flag when the animation starts. Enter
 * and Pop install a new transform each time, and Hover replaces any transform that is not an
 * unfrozen ScaleTransform, so effects on the same element overwrite each other's RenderTransform.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.Controls;

/// Efeitos de toque attached properties (declarativas, atreladas aos triggers da
/// view igual aos triggers de CSS). Todos respeitam Visuals.IsRich:
/// em modo leve a animação dura cerca de metade do tempo.
public static class PizzaMotion
{
    // ---------------------------------------------------------------- hover

    public static readonly DependencyProperty HoverProperty =
        DependencyProperty.RegisterAttached(
            "Hover", typeof(bool), typeof(PizzaMotion),
            new PropertyMetadata(false, OnHoverChanged));

    public static bool GetHover(DependencyObject d) => (bool)d.GetValue(HoverProperty);
    public static void SetHover(DependencyObject d, bool value) => d.SetValue(HoverProperty, value);

    private static void OnHoverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not FrameworkElement el) return;
        // Handlers are removed before anything else, so setting Hover to true twice never
        // subscribes twice, and turning it off leaves none attached.
        el.MouseEnter -= OnHoverEnter;
        el.MouseLeave -= OnHoverLeave;
        if (e.NewValue is not bool on || !on) return; // desligado sai sem handlers (custo zero)
        el.MouseEnter += OnHoverEnter;
        el.MouseLeave += OnHoverLeave;
    }

    private static void OnHoverEnter(object sender, System.Windows.Input.MouseEventArgs e) =>
        Scale((FrameworkElement)sender, 1.04, 140);

    private static void OnHoverLeave(object sender, System.Windows.Input.MouseEventArgs e) =>
        Scale((FrameworkElement)sender, 1.0, 180);

    private static void Scale(FrameworkElement el, double to, int ms)
    {
        // A ScaleTransform already on the element, such as one left by Pop, is reused; a frozen
        // one cannot be animated, so it is replaced with a new centered transform, as is any other
        // transform type.
        if (el.RenderTransform is not ScaleTransform st || st.IsFrozen)
        {
            st = new ScaleTransform(1, 1);
            el.RenderTransform = st;
            el.RenderTransformOrigin = new Point(.5, .5);
        }
        // In light mode the duration is halved with integer division: enter goes from 140 ms to 70
        // ms, and leave from 180 ms to 90 ms.
        var dur = TimeSpan.FromMilliseconds(Visuals.IsRich ? ms : ms / 2);
        var ease = new CubicEase { EasingMode = EasingMode.EaseOut };
        // These animations set only a target value, so leaving in the middle of a grow starts
        // shrinking from the current scale.
        st.BeginAnimation(ScaleTransform.ScaleXProperty,
            new DoubleAnimation(to, dur) { EasingFunction = ease });
        st.BeginAnimation(ScaleTransform.ScaleYProperty,
            new DoubleAnimation(to, dur) { EasingFunction = ease });
    }

    // ---------------------------------------------------------------- enter
    // Entrada direcional de camada: translada + fade. Positivo = sobe vindo de
    // baixo; negativo = entra pela direita.

    public static readonly DependencyProperty EnterProperty =
        DependencyProperty.RegisterAttached(
            "Enter", typeof(double), typeof(PizzaMotion),
            new PropertyMetadata(0d, OnEnterChanged));

    public static double GetEnter(DependencyObject d) => (double)d.GetValue(EnterProperty);
    public static void SetEnter(DependencyObject d, double value) => d.SetValue(EnterProperty, value);

    private static void OnEnterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Re-entrada também anima: a cada vez que o elemento reaparece
        // (IsVisible volta a ser true), faz o translate+fade novamente.
        if (d is not FrameworkElement el) return;
        // Handlers are attached only when the old value was 0, so a change from one nonzero offset
        // to another keeps a single subscription; each trigger reads the current offset through
        // GetEnter.
        if (e.OldValue is double ov && ov != 0) return;
        el.IsVisibleChanged += OnEnterVisibleChanged;
        el.Loaded += OnEnterLoaded;
    }

    private static void OnEnterVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Only becoming visible replays the slide; hiding the element does nothing.
        if (e.NewValue is bool b && b && sender is FrameworkElement el) Slide(el, GetEnter(el));
    }

    private static void OnEnterLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement el) Slide(el, GetEnter(el));
    }

    private static void Slide(FrameworkElement el, double offset)
    {
        // The sign picks the axis and the magnitude picks the distance: 24 starts the element 24
        // units lower and moves Y to 0, while -30 starts it 30 units to the right and moves X to
        // 0.
        bool horizontal = offset < 0;
        double d = Math.Abs(offset);
        var t = new TranslateTransform(horizontal ? d : 0, horizontal ? 0 : d);
        el.RenderTransform = t;
        var dur = TimeSpan.FromMilliseconds(Visuals.IsRich ? 260 : 140);
        var ease = new CubicEase { EasingMode = EasingMode.EaseOut };

        // Opacity runs from 0 to 1 for the same 260 ms (rich) or 140 ms (light) as the translate,
        // but without easing.
        el.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, 1, dur));
        t.BeginAnimation(horizontal ? TranslateTransform.XProperty : TranslateTransform.YProperty,
            new DoubleAnimation(d, 0, dur) { EasingFunction = ease });
    }

    // ---------------------------------------------------------------- pop

    public static readonly DependencyProperty PopProperty =
        DependencyProperty.RegisterAttached(
            "Pop", typeof(bool), typeof(PizzaMotion),
            new PropertyMetadata(false, OnPopChanged));

    public static bool GetPop(DependencyObject d) => (bool)d.GetValue(PopProperty);
    public static void SetPop(DependencyObject d, bool value) => d.SetValue(PopProperty, value);

    private static void OnPopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Pop acts only on a change to true while the element is loaded, so it must go back to
        // false before it can fire again, and a true set before loading is ignored.
        if (d is not FrameworkElement el || e.NewValue is not true || !el.IsLoaded) return;
        var st = new ScaleTransform(1, 1);
        el.RenderTransformOrigin = new Point(.5, .5);
        el.RenderTransform = st;
        var anim = new DoubleAnimation(1.35, 1, TimeSpan.FromMilliseconds(Visuals.IsRich ? 420 : 220))
        {
            EasingFunction = new ElasticEase { Oscillations = 1, Springiness = 4, EasingMode = EasingMode.EaseOut }
        };
        // A single animation instance drives both axes, so the bounce stays uniform.
        st.BeginAnimation(ScaleTransform.ScaleXProperty, anim);
        st.BeginAnimation(ScaleTransform.ScaleYProperty, anim);
    }
}
