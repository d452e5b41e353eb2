namespace Belbeza.Desktop.Services;

/// Algo aberto dentro do host por cima do conteúdo.
public interface IOverlay
{
    /// Chamado pelo host quando o item é fechado.
    void Closed();
}
