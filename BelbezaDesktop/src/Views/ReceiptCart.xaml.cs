/*
 * Shows the point-of-sale receipt lines and keeps a relevant line scrolled into view. It moves its
 * CollectionChanged subscription to each new PosViewModel's Receipt, merges bursts of changes into
 * one background scroll, and turns clicks on a line into selection or editing.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class ReceiptCart : UserControl
{
    public static readonly DependencyProperty ZoomedProperty =
        DependencyProperty.Register(nameof(Zoomed), typeof(bool), typeof(ReceiptCart), new PropertyMetadata(false));

    public bool Zoomed
    {
        get => (bool)GetValue(ZoomedProperty);
        set => SetValue(ZoomedProperty, value);
    }

    private PosViewModel? _pos;
    /// <summary>
    /// True while a scroll is queued; later changes are dropped because the queued pass reads the
    /// receipt's latest state.
    /// </summary>
    private bool _scrollQueued;

    public ReceiptCart()
    {
        InitializeComponent();
        DataContextChanged += (_, e) =>
        {
            // Unhook the previous receipt first so an old view model stops driving this control's
            // scrolling.
            if (_pos != null) _pos.Receipt.CollectionChanged -= OnReceiptChanged;
            _pos = e.NewValue as PosViewModel;
            if (_pos == null) return;
            _pos.Receipt.CollectionChanged += OnReceiptChanged;
            // A synthetic Reset scrolls an already-filled receipt without waiting for its next
            // change.
            if (_pos.Receipt.Count > 0) OnReceiptChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        };
    }

    private void OnReceiptChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (_scrollQueued) return;
        _scrollQueued = true;
        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
        {
            _scrollQueued = false;
            // The target is the selected line, else the line flagged IsLast, else the final line;
            // an empty receipt scrolls nothing.
            var line = _pos?.Receipt.FirstOrDefault(l => l.IsSelected)
                       ?? _pos?.Receipt.FirstOrDefault(l => l.IsLast)
                       ?? _pos?.Receipt.LastOrDefault();
            if (line != null) Lines.ScrollIntoView(line);
        }));
    }

    private void Line_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Clicks inside a button stay unhandled so the button still receives them.
        if (e.OriginalSource is DependencyObject d && FindParent<ButtonBase>(d) != null)
        {
            return;
        }

        if (_pos == null || sender is not FrameworkElement element || element.DataContext is not PdvLine line) return;
        e.Handled = true;
        _pos.SelectLine(line.Row);
        if (e.ClickCount >= 2)
        {
            _pos.EditLineCommand.Execute(line.Row);
        }
        else if (IsKeyboardFocusWithin)
        {
            // Só devolve o foco à busca se o carrinho o tiver; se o vendedor houver
            // rolado a lista com a roda, o clique preserva o foco onde estava.
            PosView.FocusSearch?.Invoke();
        }
    }

    private static T? FindParent<T>(DependencyObject? d) where T : DependencyObject
    {
        while (d != null)
        {
            if (d is T typed) return typed;
            // Visual nodes climb the visual tree and others the logical tree, so content elements
            // still reach their container.
            d = d is System.Windows.Media.Visual or System.Windows.Media.Media3D.Visual3D
                ? System.Windows.Media.VisualTreeHelper.GetParent(d)
                : System.Windows.LogicalTreeHelper.GetParent(d);
        }

        return null;
    }
}
