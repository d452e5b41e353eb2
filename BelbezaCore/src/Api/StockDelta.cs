using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Delta de estoque de uma entrada — mesmo shape do corpo do
/// stock-movements (a tela "Atualizar os estoques" do web chama a rota
/// variadica com esses dados).</summary>
public sealed class StockDelta
{
    public int? ProductId { get; set; }
    public double Quantity { get; set; }
    /// <summary>"Entrada" (nota) / "Saida" (abatimento contra-NFC-e) /
    /// "Conferencia" (contagem fisica — lista /stock traz a com Type null
    /// pela LEFT JOIN, sem Type nao e retirada/reposicao).</summary>
    public string? Type { get; set; }
    public double Stock { get; set; }
    // Entrada vinda de mercado local fora do cadastro (sem ProductId, barras):
    // o servidor cria o produto tipo mercado na nota e echoa a linha com o id
    // definitivo. O mercado carimba os campos no item antes de gravar.
    public string? Description { get; set; }
    public string? BarString { get; set; }
    public double? PurchaseValue { get; set; }
    public double? SaleValue { get; set; }
    public int? StockMin { get; set; }
    public string? Category { get; set; }
    public string? OriginType { get; set; }
    public string? OriginId { get; set; }
    public double? UnitaryValue { get; set; }
    // Bonificacao: marca a entrada pra sair do custo medio no relatorio.
    public bool? Bonus { get; set; }
}
