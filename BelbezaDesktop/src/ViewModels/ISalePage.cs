namespace Belbeza.Desktop.ViewModels;

/// Página que lança pedidos e conclui vendas.
public interface ISalePage
{
    /// A venda em curso da página.
    PosViewModel ActivePos { get; }
}
