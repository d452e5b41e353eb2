using System.Windows.Controls;
using System.Windows.Input;
using SysKey = System.Windows.Input.Key;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class TableReceiveView : UserControl
{
    public TableReceiveView()
    {
        InitializeComponent();
    }

    // Mantém o caret no fim quando o texto muda FORA do TextBox: o binding reescreve
    // o texto e o WPF põe o cursor no início.
    private void CaretEnd(object sender, TextChangedEventArgs e) => ViewHelpers.CaretToEnd(sender);

    private void PayBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != SysKey.Enter || DataContext is not TableReceiveViewModel vm) return;
        // "Receber" precisa executar mesmo com o botão longe da caixa. Handled engole
        // o disparo padrão e vamos direto.
        e.Handled = true;
        // When the OK state is showing, Enter only confirms it and never also finishes the
        // payment.
        if (vm.ShowOk)
        {
            if (vm.OkCommand.CanExecute(null)) vm.OkCommand.Execute(null);
        }
        else if (vm.FinishCommand.CanExecute(null))
            vm.FinishCommand.Execute(null);
    }
}
