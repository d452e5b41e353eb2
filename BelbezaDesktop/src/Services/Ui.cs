using System.Windows;
using System.Windows.Threading;

namespace Belbeza.Desktop.Services;

public static class Ui
{
    // Na thread da interface (ou sem aplicação) roda na hora; fora dela, vai para o despachante.
    public static void Post(Action action)
    {
        // Without an application there is no dispatcher, so the action runs inline on the caller's
        // thread.
        var d = Application.Current?.Dispatcher;
        if (d is null || d.CheckAccess())
            action();
        else
            d.BeginInvoke(action);
    }
}
