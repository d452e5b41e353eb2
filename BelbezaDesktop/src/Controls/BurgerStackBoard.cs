using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.Controls;

/// <summary>The animated burger stack: the kit's board with bottom bun,
/// patties, sauce, garnish, top bun and front layered over it, each new layer
/// falling into place with a short stagger. A patty split between flavors
/// shows its slices clipped side by side, with a thin vertical divider between
/// differing flavors; a drawn plate only where no asset fits. Layers are reused
/// while their content is unchanged, so an unrelated switch doesn't replay all
/// of them; labels overlay the stack and don't cause a relayout.
/// Pure-visual: takes the sectors and looks, sells nothing. StackScale scales
/// the whole stage about the anchor.</summary>
public sealed class BurgerStackBoard : Viewbox
{
    public static readonly DependencyProperty KitProperty = DependencyProperty.Register(
        nameof(Kit), typeof(ArtKit), typeof(BurgerStackBoard), new PropertyMetadata(ArtKit.Burger, (d, _) => ((BurgerStackBoard)d).Rebuild()));

    public static readonly DependencyProperty SectorsProperty = DependencyProperty.Register(
        nameof(Sectors), typeof(IReadOnlyList<PizzaSector>), typeof(BurgerStackBoard), new PropertyMetadata(null, (d, _) => ((BurgerStackBoard)d).Rebuild()));

    public static readonly DependencyProperty PattiesProperty = DependencyProperty.Register(
        nameof(Patties), typeof(int), typeof(BurgerStackBoard), new PropertyMetadata(1, (d, _) => ((BurgerStackBoard)d).Rebuild()));

    public static readonly DependencyProperty SauceProperty = DependencyProperty.Register(
        nameof(Sauce), typeof(ImageSource), typeof(BurgerStackBoard), new PropertyMetadata(null, (d, _) => ((BurgerStackBoard)d).Rebuild()));

    public static readonly DependencyProperty BreadProperty = DependencyProperty.Register(
        nameof(Bread), typeof(string), typeof(BurgerStackBoard), new PropertyMetadata(null, (d, _) => ((BurgerStackBoard)d).Rebuild()));

    public static readonly DependencyProperty GarnishProperty = DependencyProperty.Register(
        nameof(Garnish), typeof(bool), typeof(BurgerStackBoard), new PropertyMetadata(true, (d, _) => ((BurgerStackBoard)d).Rebuild()));

    public static readonly DependencyProperty StackScaleProperty = DependencyProperty.Register(
        nameof(StackScale), typeof(double), typeof(BurgerStackBoard), new PropertyMetadata(1.0, (d, _) => ((BurgerStackBoard)d).ApplyScale(true)));

    private const int StaggerMs = 90;

    // Frozen, shared brushes — the build allocates only paths and shells.
    private static readonly Brush EmptyFill = Frozen(Color.FromArgb(230, 246, 231, 201));
    private static readonly Brush EmptyStroke = Frozen(Color.FromRgb(201, 162, 107));
    private static readonly Brush ActiveStroke = Frozen(Color.FromRgb(208, 88, 63));
    private static readonly Brush LabelBg = Frozen(Color.FromArgb(230, 31, 44, 61));
    private static readonly Brush EmptyInk = Frozen(Color.FromRgb(154, 91, 54));

    private readonly Canvas _canvas = new() { ClipToBounds = false };
    private readonly Canvas _stage = new();
    private readonly ScaleTransform _scale = new(1, 1);
    private readonly Image _board = new() { Stretch = Stretch.Fill };
    private readonly Canvas _stack = new();
    private readonly Canvas _labels = new() { IsHitTestVisible = false };

    // Ingredient layers keyed by slot, reused across rebuilds; the ones a
    // rebuild doesn't claim have their pulses stopped.
    private sealed record Layer(string Key, UIElement Element, List<Path> Pulses);
    private Dictionary<string, Layer> _layers = new(StringComparer.Ordinal);
    private bool _built;

    public BurgerStackBoard()
    {
        Stretch = Stretch.Uniform;
        RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.HighQuality);
        _stage.Children.Add(_board);
        _stage.Children.Add(_stack);
        _stage.Children.Add(_labels);
        // One scale for all three children.
        _stage.RenderTransform = _scale;
        _canvas.Children.Add(_stage);
        Child = _canvas;
        Rebuild();
        ApplyScale(false);
    }

    public ArtKit Kit { get => (ArtKit)GetValue(KitProperty); set => SetValue(KitProperty, value); }
    public IReadOnlyList<PizzaSector>? Sectors { get => (IReadOnlyList<PizzaSector>?)GetValue(SectorsProperty); set => SetValue(SectorsProperty, value); }
    public int Patties { get => (int)GetValue(PattiesProperty); set => SetValue(PattiesProperty, value); }
    public ImageSource? Sauce { get => (ImageSource?)GetValue(SauceProperty); set => SetValue(SauceProperty, value); }
    public string? Bread { get => (string?)GetValue(BreadProperty); set => SetValue(BreadProperty, value); }
    public bool Garnish { get => (bool)GetValue(GarnishProperty); set => SetValue(GarnishProperty, value); }
    public double StackScale { get => (double)GetValue(StackScaleProperty); set => SetValue(StackScaleProperty, value); }

    /// <summary>
    /// The profile falls back to the burger kit's profile, then to a default one, so a kit without
    /// a stack profile still lays out.
    /// </summary>
    private StackProfile Profile => Kit.Stack ?? ArtKit.Burger.Stack ?? new StackProfile();

    // The system's client-area animation setting: when it is off, the stage
    // snaps and nothing falls in or pulses.
    private static bool Animate => SystemParameters.ClientAreaAnimation;

    /// <summary>Tweens the whole stage about the anchor to the clamped
    /// StackScale; snaps when not animating.</summary>
    private void ApplyScale(bool animate)
    {
        // Non-finite values such as NaN or infinity fall back to 1.0 before clamping, so the stage
        // scale always stays within 0.3 to 1.2.
        var target = Math.Clamp(double.IsFinite(StackScale) ? StackScale : 1.0, 0.3, 1.2);
        ScaleTo(_scale, target, animate);
    }

    /// <summary>Tweens a scale to the target, or snaps it there when not animating; PizzaBoard's
    /// cup scales the same way.</summary>
    internal static void ScaleTo(ScaleTransform scale, double target, bool animate)
    {
        if (!animate || !Animate)
        {
            // A running or held animation overrides the local value, so both axis animations are
            // cleared first; without this, the snapped value set below would not show.
            scale.BeginAnimation(ScaleTransform.ScaleXProperty, null);
            scale.BeginAnimation(ScaleTransform.ScaleYProperty, null);
            scale.ScaleX = scale.ScaleY = target;
            return;
        }

        var duration = TimeSpan.FromMilliseconds(250);
        var ease = new CubicEase { EasingMode = EasingMode.EaseInOut };
        scale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(target, duration) { EasingFunction = ease });
        scale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(target, duration) { EasingFunction = ease });
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // Rebuild on every visibility change so the stack always reflects the
        // working kit (layers are reused by content).
        if (ReferenceEquals(e.Property, VisibilityProperty))
        {
            Rebuild();
        }
    }

    private void Rebuild()
    {
        var p = Profile;

        // A square canvas around the profile's frame, with the stage centered
        // in it and scaled about the profile's anchor.
        var dim = Math.Max(p.Width, p.Height);
        _canvas.Width = _canvas.Height = dim;
        _stage.Width = _stack.Width = _labels.Width = p.Width;
        _stage.Height = _stack.Height = _labels.Height = p.Height;
        _board.Width = _stage.Width;
        _board.Height = _stage.Height;
        Canvas.SetLeft(_stage, (dim - p.Width) / 2);
        Canvas.SetTop(_stage, (dim - p.Height) / 2);
        _scale.CenterX = p.Anchor.X;
        _scale.CenterY = p.Anchor.Y;

        _board.Source = Kit.Board;
        _stack.Children.Clear();
        _labels.Children.Clear();

        // Hidden: drop the layers so the next show builds fresh and nothing
        // animates in the background.
        if (Visibility != Visibility.Visible && _built)
        {
            foreach (var layer in _layers.Values) Stop(layer);
            _layers = new(StringComparer.Ordinal);
            return;
        }
        _built = true;

        // Patties outside 1 to 3 are clamped, so 0 draws one patty and 5 draws three.
        var count = Math.Clamp(Patties, 1, 3);
        var variant = p.Variant(count);
        // No sectors: one default patty.
        var src = Sectors ?? new[] { new PizzaSector(Kit.Flavor("classico"), 0, 12, "default", "") };
        var groups = BurgerLayers.SlotLooks(src, s => s.Twelfths, variant.Slots.Count);
        // Layers match by key strings, so an unchanged ingredient is reused
        // instead of replaying its fall-in.
        var bottom = Kit.Bread(Bread, top: false);
        var top = Kit.Bread(Bread, top: true);
        var garnish = Garnish ? Kit.Garnish : null;
        var old = _layers;
        var layers = new Dictionary<string, Layer>(StringComparer.Ordinal);
        var step = 0;
        Place("bottom", Id(bottom), 0, 24, _ => Full(bottom, p));
        for (var i = 0; i < groups.Count; i++)
        {
            var looks = groups[i];
            // The key holds the patty count and each look's key, with "*" marking the active one.
            // A change in the active slice or the count therefore remakes the slot, which restarts
            // or drops its pulse.
            Place($"slot{i}", $"{count}|{string.Join(",", looks.Select(l => l.Key + (l.Active ? "*" : "")))}", variant.Slots[i], 24,
                pulses => Patty(looks, p, pulses));
        }
        var sauce = Sauce;
        // The sauce uses a rise of 10 rather than 24. That stays under the 12 threshold in FallIn,
        // so it takes the shorter cubic drop without the overshoot.
        if (sauce is not null) Place("sauce", Id(sauce), 0, 10, _ => Full(sauce, p));
        if (garnish is not null) Place("garnish", $"{Id(garnish)}|{p.Width}|{p.GarnishHeight}", variant.GarnishY, 24,
            _ => new Image { Source = garnish, Width = p.Width, Height = p.GarnishHeight, Stretch = Stretch.Fill });
        // The count is part of the key, so the top bun falls in again whenever the number of
        // patties changes, even with the same bread.
        Place("top", $"{Id(top)}|{count}", garnish is null ? variant.BunTopYNoGarnish : variant.BunTopY, 24,
            _ => new Image { Source = top, Width = p.Width, Height = p.TopBunHeight, Stretch = Stretch.Fill });
        var front = Kit.Front;
        // Same as the top bun: the front layer is remade when the patty count changes.
        Place("front", $"{Id(front)}|{count}", garnish is null ? variant.FrontYNoGarnish : variant.FrontY, 24,
            _ => new Image { Source = front, Width = p.Width, Height = p.FrontHeight, Stretch = Stretch.Fill });

        // Any layer not claimed by this rebuild still has its pulse running, and it is stopped
        // here before the map is replaced.
        foreach (var layer in old.Values) Stop(layer);
        _layers = layers;

        // Labels for a split patty, centered in each slice. Overlaid after the
        // layers, so relabeling doesn't relayout.
        if (src.Count > 1) AddLabels(groups, variant, p);

        // The ingredient for one slot across every rebuild: the same key means
        // the existing element is enough — it repositions, with any pulse kept
        // running. A changed key remakes it with a fall.
        void Place(string name, string key, double y, double rise, Func<List<Path>, UIElement> build)
        {
            // The step counter advances even for reused layers, so a remade layer keeps the
            // stagger delay of its position in the stack rather than starting first.
            var order = step++;
            // Removing the claimed entry from the old map means whatever is left there afterwards
            // is exactly the unclaimed layers, which get stopped after all placing is done. A
            // layer is reused only when both the slot name and the content key match.
            if (!old.Remove(name, out var prior) || prior.Key != key)
            {
                if (prior is not null) Stop(prior);
                var pulses = new List<Path>();
                var el = build(pulses);
                if (Animate) FallIn(el, order, rise);
                prior = new Layer(key, el, pulses);
            }
            Canvas.SetTop(prior.Element, y);
            layers[name] = prior;
            _stack.Children.Add(prior.Element);
        }
    }

    // Stops the pulses of a layer that is dropped or remade.
    private static void Stop(Layer layer)
    {
        foreach (var path in layer.Pulses) path.BeginAnimation(UIElement.OpacityProperty, null);
    }

    // The asset's identity: a layer is reused while its source is the same object.
    private static string Id(ImageSource? source) => source is not null ? RuntimeHelpers.GetHashCode(source).ToString(CultureInfo.InvariantCulture) : "none";

    private static Image Full(ImageSource source, StackProfile p) =>
        new() { Source = source, Width = p.Width, Height = p.Height, Stretch = Stretch.Fill, IsHitTestVisible = false };

    // One patty: a single look fills it; several are clipped side by side,
    // the outer slices bleeding past the frame, with one divider per internal
    // edge where the flavors differ — an equal patty shows none.
    private static Canvas Patty(IReadOnlyList<PizzaSector> looks, StackProfile p, List<Path> pulses)
    {
        var canvas = new Canvas { Width = p.Width, Height = p.PattyHeight };
        var n = looks.Count;
        if (n == 0) return canvas;
        if (n == 1)
        {
            canvas.Children.Add(Piece(looks[0], p, pulses));
            return canvas;
        }

        // The bleed lets the outer slices reach past the frame when the profile is taller than
        // wide. For example, with a height of 600 and a width of 500, the bleed is 50, so the
        // first slice starts at -50. If the profile is wider than tall, the bleed is negative and
        // the outer slices are trimmed instead.
        var bleed = (p.Height - p.Width) / 2;
        for (var i = 0; i < n; i++)
        {
            // Internal edges split the width evenly. For example, with a width of 600 and n = 3,
            // the slices meet at 200 and 400.
            var left = i == 0 ? -bleed : p.Width * i / n;
            var right = i == n - 1 ? p.Width + bleed : p.Width * (i + 1) / n;
            var piece = Piece(looks[i], p, pulses);
            // The clip extends 40 above and 40 below the patty height, so stroke or artwork
            // spilling vertically is not cut; only the horizontal edges clip.
            var clip = new RectangleGeometry(new Rect(left, -40, right - left, p.PattyHeight + 80));
            clip.Freeze();
            var slice = new Canvas { Width = p.Width, Height = p.PattyHeight, Clip = clip };
            slice.Children.Add(piece);
            canvas.Children.Add(slice);
        }

        // The divider opacity is given as a fraction and converted to an alpha byte. For example,
        // 0.5 becomes 128.
        var divider = Frozen(Color.FromArgb((byte)Math.Round(p.DividerOpacity * 255), p.DividerColor.R, p.DividerColor.G, p.DividerColor.B));
        for (var i = 1; i < n; i++)
        {
            // Neighboring slices with the same key get no divider, so a patty split into equal
            // flavors looks whole.
            if (looks[i].Key == looks[i - 1].Key) continue;
            // The divider sits on the same internal edge as the slice clip, at p.Width * i / n.
            var x = p.Width * i / n;
            canvas.Children.Add(new Line
            {
                X1 = x,
                X2 = x,
                Y1 = p.Patty.Top - 6,
                Y2 = p.Patty.Bottom + 2,
                Stroke = divider,
                StrokeThickness = p.DividerWidth,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
            });
        }
        return canvas;
    }

    // One look of a patty: a drawn dashed plate (pulsing when active, with a
    // "?" unless a label covers it) where there is no asset, a rounded photo,
    // or the full-frame asset.
    private static UIElement Piece(PizzaSector s, StackProfile p, List<Path> pulses)
    {
        var r = p.Patty;
        var radius = r.Height / 2;
        // A look without an image gets the drawn plate. It is the only piece that can pulse, so
        // only plates ever enter the pulses list.
        if (s.Image is null)
            return Plate(s, new RectangleGeometry(r, radius, radius), p.Width, p.PattyHeight,
                new Point(r.Left + r.Width / 2, r.Top + r.Height / 2), 40, pulses);
        if (s.IsPhoto)
        {
            var clip = new RectangleGeometry(new Rect(0, 0, r.Width, r.Height), radius, radius);
            clip.Freeze();
            var photo = new Image { Source = s.Image, Stretch = Stretch.UniformToFill, Width = r.Width, Height = r.Height, Clip = clip };
            Canvas.SetLeft(photo, r.Left);
            Canvas.SetTop(photo, r.Top);
            return photo;
        }
        return new Image { Source = s.Image, Width = p.Width, Height = p.PattyHeight, Stretch = Stretch.Fill };
    }

    // The drawn plate over a shape (a patty, or a PizzaBoard sector): dashed, pulsing when
    // active, with a "?" at its middle unless a label covers it.
    internal static Canvas Plate(PizzaSector s, Geometry shape, double width, double height, Point middle, double markSize, List<Path> pulses)
    {
        var canvas = new Canvas { Width = width, Height = height };
        var plate = new Path
        {
            Data = shape,
            Fill = EmptyFill,
            Stroke = s.Active ? ActiveStroke : EmptyStroke,
            StrokeThickness = s.Active ? 5 : 3,
            StrokeDashArray = new DoubleCollection { 3, 2 },
        };
        canvas.Children.Add(plate);
        if (s.Active && Animate)
        {
            // The pulse runs forever, so it must be stopped explicitly when its layer is
            // dropped or remade.
            plate.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1, 0.55, TimeSpan.FromMilliseconds(900))
            {
                AutoReverse = true,
                RepeatBehavior = RepeatBehavior.Forever,
                EasingFunction = new SineEase(),
            });
            pulses.Add(plate);
        }
        // When a label will be overlaid on this slice, the "?" is left out so the two don't
        // overlap.
        if (s.Label is not null) return canvas;

        var mark = new TextBlock
        {
            Text = "?",
            FontSize = markSize,
            FontWeight = FontWeights.Bold,
            Foreground = s.Active ? ActiveStroke : EmptyInk,
            IsHitTestVisible = false,
        };
        mark.SetResourceReference(TextBlock.FontFamilyProperty, "Font.Display");
        // The text is measured by hand because it is positioned before any layout pass, and
        // DesiredSize is needed right away to center it.
        mark.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        Canvas.SetLeft(mark, middle.X - mark.DesiredSize.Width / 2);
        Canvas.SetTop(mark, middle.Y - mark.DesiredSize.Height / 2);
        canvas.Children.Add(mark);
        return canvas;
    }

    // Labels centered over each run of equal sectors in a slot; a sector
    // spanning several slices is labeled once, in the middle of its run.
    private void AddLabels(IReadOnlyList<IReadOnlyList<PizzaSector>> slots, StackVariant v, StackProfile p)
    {
        // Reference equality means one sector object spanning several slices, or appearing in
        // several slots, gets a single label.
        var seen = new HashSet<PizzaSector>(ReferenceEqualityComparer.Instance);
        for (var i = 0; i < slots.Count; i++)
        {
            var row = slots[i];
            for (var j = 0; j < row.Count; j++)
            {
                var s = row[j];
                if (s.Label is null || !seen.Add(s)) continue;
                double x;
                if (row.Count == 1) x = p.Width / 2;
                else {
                    var e = j;
                    while (e + 1 < row.Count && ReferenceEquals(row[e + 1], s)) e++;
                    // The label sits at the midpoint of the run from j to e. For example, with a
                    // row of 4 and a run covering slices 1 and 2, x = W * 4 / 8, which is the
                    // center of the width.
                    x = p.Width * (j + e + 1) / (2 * row.Count);
                }
                // The vertical position is the slot's offset plus the middle of the patty
                // rectangle, matching where the patty itself is drawn.
                var y = v.Slots[i] + p.Patty.Top + p.Patty.Height / 2;
                _labels.Children.Add(Chip(s.Label, 20, new Point(x, y)));
            }
        }
    }

    // A label's chip centered on a point; PizzaBoard labels its sectors with it too.
    internal static Border Chip(string label, double fontSize, Point at)
    {
        var text = new TextBlock
        {
            Text = label,
            FontSize = fontSize,
            FontWeight = FontWeights.Bold,
            Foreground = Brushes.White,
        };
        text.SetResourceReference(TextBlock.FontFamilyProperty, "Font.Display");
        var chip = new Border
        {
            Background = LabelBg,
            CornerRadius = new CornerRadius(16),
            Padding = new Thickness(10, 2, 10, 4),
            Child = text,
        };
        // As with the "?" mark, the chip is measured so it can be centered before layout.
        chip.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        Canvas.SetLeft(chip, at.X - chip.DesiredSize.Width / 2);
        Canvas.SetTop(chip, at.Y - chip.DesiredSize.Height / 2);
        return chip;
    }

    private static void FallIn(UIElement element, int step, double rise)
    {
        var begin = TimeSpan.FromMilliseconds(step * StaggerMs);
        // Drops with a rise above 12 get longer and land with a slight overshoot; smaller drops
        // settle with a plain cubic ease.
        var duration = TimeSpan.FromMilliseconds(rise > 12 ? 380 : 320);
        var move = new TranslateTransform(0, -rise);
        element.RenderTransform = move;
        // Opacity is set to 0 ahead of the delayed fade, so a staggered layer stays invisible
        // until its BeginTime instead of flashing at rest first.
        element.Opacity = 0;
        move.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(-rise, 0, duration)
        {
            BeginTime = begin,
            // Back: the larger drops land slightly past their rest and
            // spring back.
            EasingFunction = rise > 12 ? new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = 0.35 } : new CubicEase { EasingMode = EasingMode.EaseOut },
        });
        element.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(180)) { BeginTime = begin });
    }

    /// <summary>Sweeps the stack to the right, shrinking about the anchor,
    /// then fades it back in place. The board stays behind; the labels hide
    /// during the sweep.</summary>
    public void FlyOut() => Sweep(_stack, _labels, Profile.Anchor);

    /// <summary>The fly-out of a stack (or PizzaBoard's pieces) shrinking about a center, with
    /// its labels hidden during the sweep.</summary>
    internal static void Sweep(UIElement stack, UIElement labels, Point center)
    {
        var span = TimeSpan.FromMilliseconds(Visuals.IsRich ? 380 : 220);
        var scale = new ScaleTransform(1, 1, center.X, center.Y);
        var fly = new TranslateTransform();
        // Only the stack is transformed, so the board behind it stays put during the sweep.
        stack.RenderTransform = new TransformGroup { Children = [scale, fly] };
        // Labels are hidden rather than moved, because they live on a separate canvas that doesn't
        // follow the stack's transform.
        labels.Visibility = Visibility.Hidden;
        var ease = new CubicEase { EasingMode = EasingMode.EaseIn };
        scale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(1, 0.35, span) { EasingFunction = ease });
        scale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(1, 0.35, span) { EasingFunction = ease });
        var sweep = new DoubleAnimation(0, 420, span) { EasingFunction = ease };
        sweep.Completed += (_, _) =>
        {
            // Replacing the transform discards the scale and sweep animations together with it,
            // returning the stack to its rest position in one step.
            stack.RenderTransform = Transform.Identity;
            labels.Visibility = Visibility.Visible;
            // The fade-in holds at 1 once it completes, leaving the stack's opacity owned by this
            // animation until another one replaces it.
            stack.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(200)));
        };
        fly.BeginAnimation(TranslateTransform.XProperty, sweep);
    }

    internal static SolidColorBrush Frozen(Color c) { var b = new SolidColorBrush(c); b.Freeze(); return b; }
}
