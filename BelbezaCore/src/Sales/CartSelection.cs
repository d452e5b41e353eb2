namespace Belbeza.Core.Sales;

// Exclusão de itens do carrinho (PARIDADE com app.js v1): «Deletar» apaga todos os itens
// marcados; marcar todos (ou ter um só item) pergunta «apagar todos os itens da venda?» e
// confirmar fecha a venda. Sem Avalonia, sem IO: a Shell aplica o resultado no store.
public static class CartSelection
{
    // Chaves a excluir: todas (botão «Apagar todos» — v1 deleteAll) ou só as marcadas
    // (v1 deleteMarkedCartItems filtra c.dataset.md === '1').
    public static IReadOnlyList<long> ToDelete(IReadOnlyList<long> keys, IReadOnlySet<long> marked, bool all)
    {
        ArgumentNullException.ThrowIfNull(keys);
        ArgumentNullException.ThrowIfNull(marked);
        // Order follows keys, not marked; marked keys absent from the cart are ignored.
        return all ? keys.ToList() : keys.Where(marked.Contains).ToList();
    }
    // Paridade v1: pedir confirmação ao tocar deletar só com TODOS os itens marcados ou
    // quando a venda tem UM item (antes disso, só os marcados vão e a venda continua).
    public static bool AllMarked(IReadOnlyList<long> keys, IReadOnlySet<long> marked)
    {
        ArgumentNullException.ThrowIfNull(keys);
        ArgumentNullException.ThrowIfNull(marked);
        // An empty cart is never "all marked", so deleting with nothing in the sale never asks to
        // close it.
        return keys.Count > 0 && keys.All(marked.Contains);
    }
    /// <summary>
    /// A single item always uses the singular text, even when all is true.
    /// </summary>
    public static string Question(int count, bool all) =>
        count == 1 ? "Deletar 1 item da venda?"
            : all ? $"Deletar todos os {count} itens da venda?"
            : $"Deletar {count} itens da venda?";
}
