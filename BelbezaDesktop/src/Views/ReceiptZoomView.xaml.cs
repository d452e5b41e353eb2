/*
 * Sizes the receipt zoom panel from its host window and refits it on every window resize between
 * Loaded and Unloaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace Belbeza.Desktop.Views;

public partial class ReceiptZoomView : UserControl
{
    private Window? _window;

    public ReceiptZoomView()
    {
        InitializeComponent();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        _window = Window.GetWindow(this);
        if (_window == null) return;
        _window.SizeChanged += OnWindowSizeChanged;
        Fit();
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        if (_window != null) _window.SizeChanged -= OnWindowSizeChanged;
        _window = null;
    }

    private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e) => Fit();

    private void Fit()
    {
        if (_window == null) return;
        // Height is 85% of the window but at least 360. Width is 72% clamped to 560–940, so a
        // 1000-wide window gives 720.
        Height = Math.Max(360, _window.ActualHeight * 0.85);
        Width = Math.Clamp(_window.ActualWidth * 0.72, 560, 940);
    }
}
