namespace Belbeza.Desktop.Services;

/// Algo aberto por cima da página ancorada nela; devolve o foco quando fecha.
public interface IDialogAnchor
{
    /// Chamado quando o foco volta à página.
    void Returned();
}
