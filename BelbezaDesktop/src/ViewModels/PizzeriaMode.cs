namespace Belbeza.Desktop.ViewModels;

/// O que a Pizzaria está aberta para fazer: montar pizza, montar combo ou
/// vender os produtos do cadastro.
public enum PizzeriaMode
{
    /// <summary>
    /// Builds a pizza.
    /// </summary>
    Pizza,
    Combo,
    Products,
}
