/*
 * Draws a line icon from the Geometry set in Data, 20 by 20 by default, with a stroke thickness
 * that defaults to 1.7. The static constructor ties the control to its default style and keeps it
 * out of focus and tab order. OnApplyTemplate then rounds the caps and joins of the template's
 * PART_Path.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Belbeza.Desktop.Controls;

/// <summary>
/// Ícone de linha: traço de 1.7px, pontas e junções redondas.
/// </summary>
public sealed class Icon : Control
{
    /// <summary>
    /// AffectsRender makes a new geometry trigger a redraw.
    /// </summary>
    public static readonly DependencyProperty DataProperty =
        DependencyProperty.Register(nameof(Data), typeof(Geometry),
            typeof(Icon), new FrameworkPropertyMetadata(
                null, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty StrokeThicknessProperty =
        DependencyProperty.Register(nameof(StrokeThickness), typeof(double),
            typeof(Icon), new FrameworkPropertyMetadata(1.7));

    static Icon()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(Icon),
            new FrameworkPropertyMetadata(typeof(Icon)));
        FocusableProperty.OverrideMetadata(typeof(Icon),
            new FrameworkPropertyMetadata(false));
        IsTabStopProperty.OverrideMetadata(typeof(Icon),
            new FrameworkPropertyMetadata(false));
        // 20 px — o tamanho em que o traço de 1.7 é lido.
        WidthProperty.OverrideMetadata(typeof(Icon),
            new FrameworkPropertyMetadata(20d));
        HeightProperty.OverrideMetadata(typeof(Icon),
            new FrameworkPropertyMetadata(20d));
    }

    public Geometry? Data
    {
        get => (Geometry?)GetValue(DataProperty);
        set => SetValue(DataProperty, value);
    }

    public double StrokeThickness
    {
        get => (double)GetValue(StrokeThicknessProperty);
        set => SetValue(StrokeThicknessProperty, value);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // The caps and joins are rounded only when the template has a Path named PART_Path, so any
        // other template keeps its own stroke settings.
        if (GetTemplateChild("PART_Path") is Path p)
        {
            p.StrokeStartLineCap = PenLineCap.Round;
            p.StrokeEndLineCap = PenLineCap.Round;
            p.StrokeLineJoin = PenLineJoin.Round;
        }
    }
}
