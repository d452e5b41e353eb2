using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Item da nota — entrada e saida. ProductId e string porque a
/// resposta embute o produto: itens mistos (catalogo + fora) chegam
/// id presente + produto null, sem cast.</summary>
public sealed class PurchaseItem
{
    public string? PurchaseId { get; set; }
    /// <summary>
    /// ProductId is a string here, while StockDelta.ProductId and StockMovementInput.ProductId are
    /// int?, so the same id crosses the wire in two shapes. Convert explicitly when carrying an
    /// item id into a stock movement.
    /// </summary>
    public string? ProductId { get; set; }
    public double Quantity { get; set; }
    public decimal UnitaryValue { get; set; }
    public Product? Product { get; set; }
    /// <summary>Subtotal do item em VENDA (preço cadastrado no momento da
    /// compra) — o mercado exibe a Venda na lista de compras. Nulo em nota
    /// antiga sem preço cadastrado; o cliente cai no recálculo por unidade.</summary>
    public decimal? SaleTotalValue { get; set; }
}
