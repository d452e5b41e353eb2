using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed class SaleLine
{
    public string? Id { get; set; }
    public int Item { get; set; }
    public string? SaleId { get; set; }
    public string? ProductId { get; set; }
    public string? ProductName { get; set; }
    /// <summary>
    /// Quantity, values and discount are decimal, so line arithmetic stays exact and does not pick
    /// up binary rounding.
    /// </summary>
    public decimal Quantity { get; set; }
    public decimal UnitValue { get; set; }
    public decimal TotalValue { get; set; }
    public decimal Discount { get; set; }
    public bool ProductCfop { get; set; }
    public string? VendorId { get; set; }
    public string? VendorName { get; set; }
    public string? Station { get; set; }
}
