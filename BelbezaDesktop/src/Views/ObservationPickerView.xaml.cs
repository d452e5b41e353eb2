using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class ObservationPickerView : UserControl
{
    private IInputElement? _focusBefore;
    private ObservationPickerViewModel? _vm;

    public ObservationPickerView()
    {
        InitializeComponent();
        // Handlers move with the view model; Attach unsubscribes from the old one first so one
        // view model never fires into two handlers.
        DataContextChanged += (_, _) => Attach(DataContext as ObservationPickerViewModel);
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    private void Attach(ObservationPickerViewModel? vm)
    {
        if (_vm is not null) { _vm.TextReplaced -= OnTextReplaced; _vm.FocusTextRequested -= OnFocusText; }
        _vm = vm;
        if (vm is null) return;
        vm.TextReplaced += OnTextReplaced;
        vm.FocusTextRequested += OnFocusText;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Bound the height to the owner window, keeping a minimum of 420.
        var owner = Window.GetWindow(this);
        if (owner is not null && owner.ActualHeight > 0)
        {
            // For example, a 700-high owner gives 640, while a 450-high owner gives 420 rather
            // than 390.
            MaxHeight = Math.Max(420, owner.ActualHeight - 60);
        }

        Attach(DataContext as ObservationPickerViewModel);
        // The element focused before opening is remembered here, before the note box takes focus.
        _focusBefore = Keyboard.FocusedElement;
        OnFocusText(this, EventArgs.Empty);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // Detaching first stops view model events reaching a view that is no longer shown.
        Attach(null);
        // Give focus back to the element focused before, if it is still visible
        // and focus is now nowhere, on a window, or still on the note box.
        var current = Keyboard.FocusedElement;
        var target = _focusBefore as UIElement;
        var restore = target is not null
                      && target.IsVisible
                      && (current is null or Window || ReferenceEquals(current, NoteBox));
        if (restore)
        {
            target!.Focus();
        }
        // The reference is cleared so a later load records focus afresh.
        _focusBefore = null;
    }

    private void OnFocusText(object? sender, EventArgs e)
    {
        // If the box already has focus the caret is left where the user put it.
        if (NoteBox.IsKeyboardFocused) return;
        NoteBox.Focus();
        NoteBox.CaretIndex = NoteBox.Text.Length;
    }

    // Keep the caret at the end after the text is replaced so continued typing appends.
    private void OnTextReplaced(object? sender, EventArgs e) => NoteBox.CaretIndex = NoteBox.Text.Length;

    // Drop angle brackets and control characters from typed input.
    private void NoteBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        if (e.Text.Any(ch => ch is '<' or '>' || char.IsControl(ch))) e.Handled = true;
    }
}
