using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.Controls;

/// <summary>The drawn pizza, or the drawn cup of açaí and ice cream: the kit's board with one
/// piece per sector over it — a wedge of the pie, or a band of the cup's cream — the crust (or
/// topping) over the pieces, and for a cup its front glass. A sector without art is a dashed
/// plate, pulsing when it is the slot being chosen. Pure-visual, like
/// <see cref="BurgerStackBoard"/>: takes the sectors and looks, sells nothing. CupScale scales a
/// cup about its anchor.</summary>
public sealed class PizzaBoard : Viewbox
{
    public static readonly DependencyProperty KitProperty = DependencyProperty.Register(
        nameof(Kit), typeof(ArtKit), typeof(PizzaBoard), new PropertyMetadata(ArtKit.Pizza, (d, _) => { ((PizzaBoard)d).Rebuild(); ((PizzaBoard)d).ApplyScale(false); }));

    public static readonly DependencyProperty SectorsProperty = DependencyProperty.Register(
        nameof(Sectors), typeof(IReadOnlyList<PizzaSector>), typeof(PizzaBoard), new PropertyMetadata(null, (d, _) => ((PizzaBoard)d).Rebuild()));

    public static readonly DependencyProperty CrustProperty = DependencyProperty.Register(
        nameof(Crust), typeof(ImageSource), typeof(PizzaBoard), new PropertyMetadata(null, (d, _) => ((PizzaBoard)d).Rebuild()));

    public static readonly DependencyProperty ScoopsProperty = DependencyProperty.Register(
        nameof(Scoops), typeof(int), typeof(PizzaBoard), new PropertyMetadata(0, (d, _) => ((PizzaBoard)d).Rebuild()));

    public static readonly DependencyProperty CupScaleProperty = DependencyProperty.Register(
        nameof(CupScale), typeof(double), typeof(PizzaBoard), new PropertyMetadata(1.0, (d, _) => ((PizzaBoard)d).ApplyScale(true)));

    private readonly Canvas _canvas = new() { ClipToBounds = false };
    private readonly Canvas _stage = new();
    private readonly ScaleTransform _scale = new(1, 1);
    private readonly Image _board = new() { Stretch = Stretch.Fill, IsHitTestVisible = false };
    private readonly Canvas _food = new();
    private readonly Canvas _labels = new() { IsHitTestVisible = false };
    private readonly List<Path> _pulses = [];

    public PizzaBoard()
    {
        Stretch = Stretch.Uniform;
        RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.HighQuality);
        _stage.Children.Add(_board);
        _stage.Children.Add(_food);
        _stage.Children.Add(_labels);
        _stage.RenderTransform = _scale;
        _canvas.Children.Add(_stage);
        Child = _canvas;
        Rebuild();
        ApplyScale(false);
    }

    public ArtKit Kit { get => (ArtKit)GetValue(KitProperty); set => SetValue(KitProperty, value); }
    public IReadOnlyList<PizzaSector>? Sectors { get => (IReadOnlyList<PizzaSector>?)GetValue(SectorsProperty); set => SetValue(SectorsProperty, value); }
    public ImageSource? Crust { get => (ImageSource?)GetValue(CrustProperty); set => SetValue(CrustProperty, value); }
    public int Scoops { get => (int)GetValue(ScoopsProperty); set => SetValue(ScoopsProperty, value); }
    public double CupScale { get => (double)GetValue(CupScaleProperty); set => SetValue(CupScaleProperty, value); }

    /// <summary>A null kit draws the pizza.</summary>
    private ArtKit Art => Kit ?? ArtKit.Pizza;

    /// <summary>The frame: the cup's own, or the square pizza board.</summary>
    private Size Frame => Art.Profile is { } cup ? new Size(cup.Width, cup.Height) : new Size(ArtKit.Size, ArtKit.Size);

    /// <summary>Tweens a cup to the clamped CupScale about its anchor; a pizza keeps its size.</summary>
    private void ApplyScale(bool animate) => BurgerStackBoard.ScaleTo(_scale,
        Art.Profile is null ? 1.0 : Math.Clamp(double.IsFinite(CupScale) ? CupScale : 1.0, 0.3, 1.2), animate);

    private void Rebuild()
    {
        foreach (var pulse in _pulses) pulse.BeginAnimation(UIElement.OpacityProperty, null);
        _pulses.Clear();
        _food.Children.Clear();
        _labels.Children.Clear();

        var kit = Art;
        var frame = Frame;
        var dim = Math.Max(frame.Width, frame.Height);
        _canvas.Width = _canvas.Height = dim;
        _stage.Width = _food.Width = _labels.Width = _board.Width = frame.Width;
        _stage.Height = _food.Height = _labels.Height = _board.Height = frame.Height;
        Canvas.SetLeft(_stage, (dim - frame.Width) / 2);
        Canvas.SetTop(_stage, (dim - frame.Height) / 2);
        var anchor = kit.Profile?.Anchor ?? new Point(ArtKit.Center, ArtKit.Center);
        _scale.CenterX = anchor.X;
        _scale.CenterY = anchor.Y;
        _board.Source = kit.Board;

        // No sectors: the whole pie (or cup) waits for its first choice.
        IReadOnlyList<PizzaSector> sectors = Sectors is { Count: > 0 } list ? list : [new PizzaSector(null!, 0, 12, "none", null!, false, false)];
        foreach (var s in sectors)
        {
            var shape = Shape(kit, s.Start, s.Twelfths);
            _food.Children.Add(Piece(s, shape, frame, kit));
        }
        AddSplits(kit, sectors, frame);
        if (Crust is { } crust)
            _food.Children.Add(new Image { Source = crust, Width = frame.Width, Height = frame.Height, Stretch = Stretch.Fill, IsHitTestVisible = false });
        if (kit.Profile is not null && kit.Front is { } front)
            _food.Children.Add(new Image { Source = front, Width = frame.Width, Height = frame.Height, Stretch = Stretch.Fill, IsHitTestVisible = false });
        if (sectors.Count > 1) AddLabels(kit, sectors);
    }

    /// <summary>The area a sector covers: a wedge of the pie out to the board, or a band of the
    /// cup's cream (twelfths from left to right).</summary>
    private Geometry Shape(ArtKit kit, int start, int twelfths)
    {
        if (kit.Profile is { } cup)
            return cup.CreamBand(start / 12.0, (start + twelfths) / 12.0, Scoops);
        var radius = ArtKit.BoardRadius;
        var center = new Point(ArtKit.Center, ArtKit.Center);
        if (twelfths >= 12)
        {
            var whole = new EllipseGeometry(center, radius, radius);
            whole.Freeze();
            return whole;
        }
        var figure = new PathFigure { StartPoint = center, IsClosed = true };
        figure.Segments.Add(new LineSegment(Rim(start, radius), true));
        figure.Segments.Add(new ArcSegment(Rim(start + twelfths, radius), new Size(radius, radius), 0,
            twelfths > 6, SweepDirection.Clockwise, true));
        var wedge = new PathGeometry([figure]);
        wedge.Freeze();
        return wedge;
    }

    /// <summary>The point at a twelfth on a circle round the board's center, twelfth 0 at the top,
    /// clockwise: twelfth 3 is 90° to the right.</summary>
    private static Point Rim(double twelfth, double radius)
    {
        var angle = twelfth * Math.PI / 6;
        return new Point(ArtKit.Center + radius * Math.Sin(angle), ArtKit.Center - radius * Math.Cos(angle));
    }

    /// <summary>One sector: the flavor's art clipped to its shape, a photo filling the crust's
    /// inner circle, or the dashed plate when there is no art yet.</summary>
    private UIElement Piece(PizzaSector s, Geometry shape, Size frame, ArtKit kit)
    {
        if (s.Image is null)
            return BurgerStackBoard.Plate(s, shape, frame.Width, frame.Height, Middle(kit, s.Start, s.Twelfths), 48, _pulses);
        if (s.IsPhoto && kit.Profile is null)
        {
            // A real photo is square-ish and uncropped: it fills the circle inside the crust, and
            // the sector's wedge cuts it.
            var inner = kit.CrustInner > 0 ? kit.CrustInner : ArtKit.BoardRadius;
            var circle = new EllipseGeometry(new Point(ArtKit.Center, ArtKit.Center), inner, inner);
            var clip = new CombinedGeometry(GeometryCombineMode.Intersect, circle, shape);
            clip.Freeze();
            return new Image
            {
                Source = s.Image, Width = frame.Width, Height = frame.Height,
                Stretch = Stretch.UniformToFill, Clip = clip, IsHitTestVisible = false,
            };
        }
        return new Image { Source = s.Image, Width = frame.Width, Height = frame.Height, Stretch = Stretch.Fill, Clip = shape, IsHitTestVisible = false };
    }

    /// <summary>The middle of a sector, where its label or "?" goes.</summary>
    private Point Middle(ArtKit kit, int start, int twelfths)
    {
        if (kit.Profile is { } cup)
        {
            var y = (cup.TopY + cup.BottomY) / 2;
            return new Point(cup.LineX((start + twelfths / 2.0) / 12.0, y), y);
        }
        // The whole pie is labeled in its center; a slice halfway out along its middle.
        return twelfths >= 12 ? new Point(ArtKit.Center, ArtKit.Center) : Rim(start + twelfths / 2.0, ArtKit.BoardRadius * 0.55);
    }

    /// <summary>The kit's divider where two sectors meet: a spoke of the pie, or a line down the
    /// cup clipped to the cream.</summary>
    private void AddSplits(ArtKit kit, IReadOnlyList<PizzaSector> sectors, Size frame)
    {
        if (sectors.Count < 2 || kit.SplitThickness <= 0) return;
        var stroke = BurgerStackBoard.Frozen(kit.SplitColor);
        foreach (var s in sectors)
        {
            // A full pie has no edge; each other sector draws its starting edge, so n sectors
            // draw n spokes, and a cup skips the left wall.
            if (kit.Profile is { } cup)
            {
                if (s.Start <= 0) continue;
                var t = s.Start / 12.0;
                _food.Children.Add(new Line
                {
                    X1 = cup.LineX(t, cup.TopY), Y1 = cup.TopY,
                    X2 = cup.LineX(t, cup.BottomY), Y2 = cup.BottomY,
                    Stroke = stroke, StrokeThickness = kit.SplitThickness,
                    Clip = cup.CreamOf(Scoops), IsHitTestVisible = false,
                });
                continue;
            }
            if (s.Twelfths >= 12) continue;
            var rim = Rim(s.Start, kit.SplitRadius > 0 ? kit.SplitRadius : ArtKit.BoardRadius);
            _food.Children.Add(new Line
            {
                X1 = ArtKit.Center, Y1 = ArtKit.Center, X2 = rim.X, Y2 = rim.Y,
                Stroke = stroke, StrokeThickness = kit.SplitThickness,
                StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round,
                IsHitTestVisible = false,
            });
        }
    }

    /// <summary>A chip with each sector's label over its middle, on its own layer, so relabeling
    /// doesn't relayout the pieces.</summary>
    private void AddLabels(ArtKit kit, IReadOnlyList<PizzaSector> sectors)
    {
        foreach (var s in sectors)
            if (s.Label is not null) _labels.Children.Add(BurgerStackBoard.Chip(s.Label, 22, Middle(kit, s.Start, s.Twelfths)));
    }

    /// <summary>Sends the finished pizza (or cup) away to the right, shrinking about its center,
    /// then fades it back in place. The board stays behind; the labels hide during the sweep.</summary>
    public void FlyOut() => BurgerStackBoard.Sweep(_food, _labels, new Point(Frame.Width / 2, Frame.Height / 2));
}
