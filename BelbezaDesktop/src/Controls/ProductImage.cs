/*
 * Shows a rounded product thumbnail with a fallback: the uppercase first letter of Text, or a
 * bullet when Text is blank. A change to ProductId or PhotoId reloads the image. A cache hit from
 * ProductThumbs.Current appears at once; otherwise the image is fetched asynchronously and applied
 * only if no newer reload has started since. Font size, corner radius and image clip are
 * recomputed from the actual size on each resize.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.Controls;

/// Miniatura quadrada do produto. Enquanto a imagem não chega (ou não existe),
/// uma inicial do nome fica visível. Usa o cache do ProductThumbs quando já
/// quente; senão carrega sob demanda.
public sealed class ProductImage : Border
{
    public static readonly DependencyProperty ProductIdProperty =
        DependencyProperty.Register(nameof(ProductId), typeof(string), typeof(ProductImage),
            new PropertyMetadata(null, (d, _) => ((ProductImage)d).Reload()));

    public static readonly DependencyProperty PhotoIdProperty =
        DependencyProperty.Register(nameof(PhotoId), typeof(string), typeof(ProductImage),
            new PropertyMetadata(null, (d, _) => ((ProductImage)d).Reload()));

    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register(nameof(Text), typeof(string), typeof(ProductImage),
            new PropertyMetadata(null, (d, _) => ((ProductImage)d).UpdateInitial()));

    private readonly Image _image;
    private readonly TextBlock _initial;
    /// <summary>
    /// Each Reload increments this counter; a load that finishes after its captured number no
    /// longer matches is discarded, so quick id changes cannot show an older photo.
    /// </summary>
    private int _version;

    public ProductImage()
    {
        _image = new Image { Stretch = Stretch.UniformToFill };
        _initial = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            FontWeight = FontWeights.SemiBold,
        };
        Width = Height = 56;
        CornerRadius = new CornerRadius(14);
        BorderThickness = new Thickness(1);
        ClipToBounds = true;
        SetResourceReference(BackgroundProperty, "Panel");
        SetResourceReference(BorderBrushProperty, "Line");
        _initial.SetResourceReference(TextBlock.ForegroundProperty, "Faint");
        RenderOptions.SetBitmapScalingMode(_image, BitmapScalingMode.HighQuality);

        var grid = new Grid();
        grid.Children.Add(_initial);
        // The image is added after the letter so it draws on top of it.
        grid.Children.Add(_image);
        Child = grid;

        SizeChanged += OnSizeChanged;
    }

    public string? ProductId
    {
        get => (string?)GetValue(ProductIdProperty);
        set => SetValue(ProductIdProperty, value);
    }

    public string? PhotoId
    {
        get => (string?)GetValue(PhotoIdProperty);
        set => SetValue(PhotoIdProperty, value);
    }

    public string? Text
    {
        get => (string?)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    private void UpdateInitial()
    {
        var text = (Text ?? "").Trim();
        _initial.Text = text.Length > 0 ? char.ToUpperInvariant(text[0]).ToString() : "•";
    }

    private async void Reload()
    {
        int version = ++_version;
        var thumbs = ProductThumbs.Current;
        _image.Source = thumbs?.Cached(PhotoId);
        // Hidden, unlike Collapsed, keeps the letter's layout slot while the photo covers it.
        _initial.Visibility = _image.Source is null ? Visibility.Visible : Visibility.Hidden;
        // Loading stops on a cache hit, when there is no thumbnail service, or when either id is
        // missing; in the last two cases the letter stays visible.
        if (_image.Source is not null || thumbs is null || ProductId is null || PhotoId is null) return;

        // ConfigureAwait(true) resumes on the UI thread, which is needed to set Source and
        // Visibility.
        var source = await thumbs.GetAsync(ProductId, PhotoId).ConfigureAwait(true);
        if (version != _version || source is null) return;
        _image.Source = source;
        _initial.Visibility = Visibility.Hidden;
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // For the default 56x56 size the font is 21.28, the radius is round(13.44), which is 13,
        // and the image clip is 54x54 with radius 12, which keeps it inside the 1-unit border.
        // This replaces the radius of 14 set in the constructor.
        _initial.FontSize = Math.Max(12, e.NewSize.Height * 0.38);
        CornerRadius = new CornerRadius(Math.Round(e.NewSize.Height * 0.24));
        _image.Clip = new RectangleGeometry(
            new Rect(0, 0, Math.Max(0, e.NewSize.Width - 2), Math.Max(0, e.NewSize.Height - 2)),
            CornerRadius.TopLeft - 1, CornerRadius.TopLeft - 1);
    }
}
