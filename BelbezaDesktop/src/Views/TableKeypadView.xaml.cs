/*
 * Code-behind for a keypad bound to an IWaiterPad view model: it focuses a login box whenever the
 * view model asks for login, maps keys in that box to confirm and cancel commands, and tells a tap
 * on the clear button from a hold. Mouse-down starts a 550 ms timer. If the timer fires, it runs
 * ClearCommand and sets _held, so the click that follows is swallowed instead of running
 * BackCommand. The LoginRequested subscription moves to each new DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using SysKey = System.Windows.Input.Key;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Views;

public partial class TableKeypadView : UserControl
{
    /// <summary>
    /// Hold threshold; only OnClearDown starts it, and up, click or unload stop it.
    /// </summary>
    private readonly DispatcherTimer _hold = new() { Interval = TimeSpan.FromMilliseconds(550) };
    /// <summary>
    /// Set when the hold fired; OnClearClick reads and resets it so a long press does not also run
    /// BackCommand.
    /// </summary>
    private bool _held;
    /// <summary>
    /// The view model currently subscribed, kept apart from Vm so the previous one can be
    /// unsubscribed after DataContext has already changed.
    /// </summary>
    private IWaiterPad? _vm;

    public TableKeypadView()
    {
        InitializeComponent();
        _hold.Tick += (_, _) =>
        {
            _hold.Stop();
            _held = true;
            Vm?.ClearCommand.Execute(null);
        };
        // Stops a pending hold so ClearCommand cannot fire after the view leaves.
        Unloaded += (_, _) => _hold.Stop();
        Loaded += (_, _) =>
        {
            if (Vm?.AskingLogin == true)
                OnLoginRequested(this, EventArgs.Empty);   // caso o login chegue antes de a view montar
        };
        DataContextChanged += OnDataContextChanged;
    }

    private IWaiterPad? Vm => DataContext as IWaiterPad;

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (_vm is not null) _vm.LoginRequested -= OnLoginRequested;
        _vm = Vm;
        if (_vm is not null) _vm.LoginRequested += OnLoginRequested;
    }

    private void OnLoginRequested(object? sender, EventArgs e)
    {
        // Aguarda a view (re)montar antes de focar a caixa de login.
        Dispatcher.BeginInvoke(DispatcherPriority.Input, () =>
        {
            if (!LoginBox.IsKeyboardFocused) LoginBox.Focus();
            // Caret goes to the end so typed digits append to any existing text.
            LoginBox.CaretIndex = LoginBox.Text.Length;
        });
    }

    // Sair do login sem autorizar = resolver. Executa direto (e clear assim não interfere).
    private void OnLoginLeave(object sender, KeyboardFocusChangedEventArgs e)
    {
        var vm = Vm;
        if (vm?.AskingLogin == true) vm.Login.ResolveCommand.Execute(null);
    }

    private void OnLoginKey(object sender, KeyEventArgs e)
    {
        var vm = Vm;
        if (vm is null) return;
        switch (e.Key)
        {
            case SysKey.Enter:                              // autorizar
                if (vm.ConfirmCommand.CanExecute(null)) vm.ConfirmCommand.Execute(null);
                e.Handled = true;
                break;
            case SysKey.Escape:
                vm.CancelLoginCommand.Execute(null);
                e.Handled = true;
                break;
            case SysKey.Back:
                // Backspace on an empty box cancels the login; otherwise it is left unhandled and
                // deletes a character.
                if (LoginBox.Text.Length == 0)
                {
                    vm.CancelLoginCommand.Execute(null);
                    e.Handled = true;
                }
                break;
        }
    }

    // Segurar CLR apaga tudo: o timer dispara antes do clique; o clique é então engolido.
    private void OnClearDown(object sender, MouseButtonEventArgs e) { _held = false; _hold.Stop(); _hold.Start(); }
    private void OnClearUp(object sender, MouseEventArgs e) => _hold.Stop();
    private void OnClearClick(object sender, RoutedEventArgs e)
    {
        _hold.Stop();
        if (_held) { _held = false; return; }
        Vm?.BackCommand.Execute(null);
    }
}
