using System.Windows;
using System.Windows.Controls;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

/// <summary>
/// Printer settings screen.
/// </summary>
public partial class PrintersView : UserControl
{
    public PrintersView()
    {
        InitializeComponent();
    }

    // Copies are saved as soon as the copies combo changes
    void OnCopiesChanged(object sender, SelectionChangedEventArgs e)
    {
        // The initial selection has no removed item: only a real change with a card saves
        if (e.RemovedItems.Count == 0) return;
        // Only combos bound to a printer card are saved.
        if (sender is not ComboBox { DataContext: StorePrinterCard card }) return;
        // CanExecute is checked so a disabled command is never run.
        if (DataContext is PrintersViewModel { SaveCopiesCommand: { } save } && save.CanExecute(card)) save.Execute(card);
    }
}
