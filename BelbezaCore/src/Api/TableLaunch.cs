using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

// DTOs enviados pelas APIs HTTP (camelCase).

/// <summary>
/// Lancamento numa mesa.
/// </summary>
public sealed record TableLaunch(
    string Id,
    string ProductId,
    string Description,
    string Kind,
    double Quantity,
    long UnitPriceCents,
    long PromoCents,
    string Note,
    string WaiterName,
    string CreatedAt,
    double CanceledQty,
    double MovedQty,
    double PaidQty,
    double OpenQty,
    string Key,
    string? LaunchedByName = null,
    TablePizza? Pizza = null,
    bool ServiceExempt = false,
    int? OriginNumber = null,
    string? OriginModule = null,
    TablePizza? Acai = null,
    TablePizza? Sorvete = null,
    TablePizza? Burger = null,
    string? WaiterId = null,
    long DiscountCents = 0,
    string? DiscountByName = null)
{
    /// <summary>Composicao montada da linha (pizza, acai, sorvete ou burger),
    /// com Line indicando a origem.
    /// </summary>
    [JsonIgnore]
    public TablePizza? Composed =>
        Pizza
        ?? (Acai is { } ac ? ac with { Line = "acai" } : null)
        ?? (Sorvete is { } so ? so with { Line = "sorvete" } : null)
        ?? (Burger is { } bu ? bu with { Line = "burger" } : null);
}
