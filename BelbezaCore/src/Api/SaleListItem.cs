using System.Text.Json.Serialization;
using System.Collections.Generic;

namespace Belbeza.Core.Api
{
    /// <summary>Card da grade de vendas (GET /pair/sales): resumo das ja sincronizadas
    /// na API + as ainda nao sincronizadas. operatorName: operador que registrou a
    /// venda; em contas o waiter_name (garçom que lançou/pagou) substitui no grid.
    /// Datas em HH:mm.</summary>
    public sealed record SaleListItem(
        string id,
        string date,
        int? count,
        double? liters,
        string? customerName,
        long? valueCents,
        string? operatorName,
        bool counter,
        bool? offline,
        [property: JsonPropertyName("offline_at")] string? offlineAt);

    /// <summary>
    /// Positional record with value equality: two instances with the same Token and Counter compare
    /// equal. It is not listed in BelbezaJson, so it does not go through that context.
    /// </summary>
    public sealed record SaleToken(string Token, int Counter);
}
