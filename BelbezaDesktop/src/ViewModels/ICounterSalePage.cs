using CommunityToolkit.Mvvm.Input;

namespace Belbeza.Desktop.ViewModels;

/// Página que pode abrir uma venda de balcão.
public interface ICounterSalePage
{
    /// Se o balcão pode ser aberto agora.
    bool CanCounter { get; }

    /// <summary>
    /// Command that opens the counter sale; CanCounter reports whether it can run now.
    /// </summary>
    IRelayCommand OpenCounterCommand { get; }
}
