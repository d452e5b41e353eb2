using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Belbeza.Desktop.Views;

/// <summary>Small code-behind steps the dialogs share: first focus, caret and Enter.</summary>
public static class ViewHelpers
{
    /// <summary>
    /// Focuses the field once the dialog has been laid out (a field that has just loaded cannot
    /// take the focus yet), with the caret after its text.
    /// </summary>
    public static void FocusLater(UIElement element) =>
        element.Dispatcher.BeginInvoke(DispatcherPriority.Input, () =>
        {
            element.Focus();
            if (element is TextBox box) box.CaretIndex = box.Text.Length;
        });

    /// <summary>TextChanged handler body: the caret goes to the end, so typing appends.</summary>
    public static void CaretToEnd(object sender)
    {
        if (sender is TextBox box) box.CaretIndex = box.Text.Length;
    }

    /// <summary>
    /// Enter runs the command when it can run; true (and the key handled) when it ran.
    /// </summary>
    public static bool Enter(KeyEventArgs e, ICommand? command)
    {
        if (e.Key != Key.Enter || command is null || !command.CanExecute(null)) return false;
        e.Handled = true;
        command.Execute(null);
        return true;
    }
}
