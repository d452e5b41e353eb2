using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Produto embutido no item da nota (so os campos em uso).</summary>
public sealed class Product
{
    public string? ProductId { get; set; }
    public string? Name { get; set; }
    public string? Type { get; set; }
    public string? BarString { get; set; }
    // GET /api/v2/mobile/purchases?productId=: venda de nota de hoje com
    // troco a devolver (>0) — decrescimo no bloco Saidas, fora do OpCategory.
    public decimal ChangeNotes { get; set; }
}
