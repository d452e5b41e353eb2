using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.Controls;

/// <summary>Animação anexada: <c>Anim.Grow="True"</c> faz um elemento surgir crescendo de baixo para cima, em cascata entre os itens de uma lista. Só roda quando <c>Visuals.IsRich</c> está ligado.</summary>
public static class Anim
{
    /// <summary>Acende ou apaga a entrada animada do elemento.</summary>
    public static readonly DependencyProperty GrowProperty =
        DependencyProperty.RegisterAttached("Grow", typeof(bool), typeof(Anim),
            new PropertyMetadata(false, OnGrowChanged));

    /// <summary>Devolve se o elemento surge crescendo de baixo para cima.</summary>
    public static bool GetGrow(DependencyObject d) => (bool)d.GetValue(GrowProperty);

    /// <summary>Liga ou desliga o surgimento animado do elemento.</summary>
    public static void SetGrow(DependencyObject d, bool value) => d.SetValue(GrowProperty, value);

    /// <summary>Ao ligar, agenda a animação para quando o elemento for carregado.</summary>
    private static void OnGrowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not FrameworkElement el) return;
        // Only turning the flag on subscribes; turning it off later does not remove a handler
        // still waiting for Loaded.
        if (e.NewValue is bool b && b) el.Loaded += Grow;
    }

    /// <summary>Cresce o elemento a partir da base, com 14 milissegundos de atraso por índice do item na lista que o contém.</summary>
    private static void Grow(object sender, RoutedEventArgs e)
    {
        var el = (FrameworkElement)sender;
        // Unsubscribes first, so reloading the element, for example when a tab is shown again,
        // does not replay the animation.
        el.Loaded -= Grow;
        // With rich visuals off, no transform is set and the element shows at full size.
        if (!Visuals.IsRich) return;

        int index = 0;
        var presenter = FindContainer(el);
        if (presenter is not null)
        {
            var owner = ItemsControl.ItemsControlFromItemContainer(presenter);
            if (owner is not null)
                index = owner.ItemContainerGenerator.IndexFromContainer(presenter);
        }

        // Starts flat at zero height. The origin at the bottom center makes it grow upward; with
        // the default origin it would grow downward from the top.
        var transform = new ScaleTransform(1, 0);
        el.RenderTransformOrigin = new Point(0.5, 1);
        el.RenderTransform = transform;

        var dur = TimeSpan.FromMilliseconds(520);
        var anim = new DoubleAnimation(0, 1, dur)
        {
            BeginTime = TimeSpan.FromMilliseconds(Math.Max(0, index) * 14),
            EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut },
        };
        transform.BeginAnimation(ScaleTransform.ScaleYProperty, anim);
    }

    private static ContentPresenter? FindContainer(DependencyObject el)
    {
        DependencyObject? cur = VisualTreeHelper.GetParent(el);
        while (cur is not null)
        {
            // Only a presenter that is itself an item container counts; the content presenters
            // inside templates are passed by on the way up.
            if (cur is ContentPresenter cp && ItemsControl.ItemsControlFromItemContainer(cp) is not null)
                return cp;
            cur = VisualTreeHelper.GetParent(cur);
        }
        return null;
    }
}

/// <summary><c>ContentControl</c> que anima o surgimento do conteúdo novo: com <c>Kind="pop"</c> usa a animação de estalo, com qualquer outro valor a animação de entrada.</summary>
public sealed class AnimatedContent : ContentControl
{
    /// <summary>Guarda o tipo de entrada animada, <c>pop</c> para o estalo e outro valor para a entrada.</summary>
    public string Kind { get; set; } = "page";

    /// <summary>Anima o surgimento do conteúdo novo quando ele chegar ao controle.</summary>
    protected override void OnContentChanged(object oldContent, object newContent)
    {
        base.OnContentChanged(oldContent, newContent);
        // Clearing the content runs no animation.
        if (newContent is null) return;
        // The comparison is exact and case-sensitive, so "Pop" gets the entry animation.
        if (Kind == "pop")
            Services.Visuals.PopAnimation(this);
        else
            Services.Visuals.EnterAnimation(this, 10, 180);
    }
}
