using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

// Um grupo de itens agregados para a comanda: a linha da mesa, com os
// produtos compostos (Pizza / Açaí / Sorvete / Burger), mais o estado
// de dentro da comanda: quanto está pago (PaidQty) e quanto ficou em aberto
// (OpenQty), além do total (em centavos) de cada parte.
public sealed record TableGroup(
    // Chave de agrupamento.
    string Key,
    // Id do produto agrupado.
    string ProductId,
    string Description,
    string Kind,
    long UnitPriceCents,                  // preço unitário (centavos) desta linha
    double Quantity,                      // total da mesa
    double PaidQty,                       // quanto desta linha já está PAGO
    double OpenQty,                       // quanto desta linha fica EM ABERTO
    long OpenCents,                       // valor em aberto (centavos) desta linha
    long TotalCents,                      // valor total (centavos) desta linha
    TablePizza? Pizza = null,
    bool ServiceExempt = false,           // item de venda avulsa/retirada: sem 10%
    int? OriginNumber = null,             // número de origem (balcão / retirada)
    string? OriginModule = null,          // módulo de origem
    IReadOnlyList<string>? ItemIds = null, // ids dos itens agregados
    TablePizza? Acai = null,
    TablePizza? Sorvete = null,
    TablePizza? Burger = null,
    long DiscountCents = 0L)              // desconto (centavos) — 0 = sem desconto
{
    /// <summary>
    /// Linha composta da mesa: a Pizza, quando presente; senão uma cópia de
    /// Açaí, Sorvete ou Burger (nessa ordem) com `Line` ajustado para o tipo.
    /// Retorna null quando nenhum dos campos compostos está presente.
    /// </summary>
    [JsonIgnore]
    public TablePizza? Composed
    {
        // Only one composed line is returned even if several composed fields are set; Pizza wins,
        // then Açaí, Sorvete and Burger in that order.
        get
        {
            // Pizza is returned as stored, with its Line left untouched, unlike the other three
            // kinds.
            var p = Pizza;
            // With no Pizza, the first non-null field among Açaí, Sorvete and Burger decides the
            // line.
            if (p is null)
            {
                // Faz cópia antes de mudar o Line (nunca mutar a referência original).
                if (Acai is not null)
                    return Acai with { Line = "acai" };
                // Reached only when Açaí is null, so a group carrying both Açaí and Sorvete
                // reports only Açaí.
                if (Sorvete is not null)
                    return Sorvete with { Line = "sorvete" };
                if (Burger is not null)
                    return Burger with { Line = "burger" };
                // Null here means no composed product, so callers must treat the line as a plain
                // item.
                return null;
            }
            return p;
        }
    }
}
