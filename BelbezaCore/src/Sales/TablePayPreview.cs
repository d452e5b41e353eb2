using System.Text.Json.Serialization;

namespace Belbeza.Core.Sales {
    /// <summary>
    /// All amounts are long cents. TotalCents ignores DepositsUsedCents and DueCents, so a total of
    /// 10000 with 3000 deposits used still shows 10000. ItemDiscountCents defaults to 0 and is
    /// subtracted separately from DiscountCents.
    /// </summary>
    public sealed record TablePayPreview(
        long ItemsCents,
        long DiscountCents,
        long ServiceCents,
        long CoverCents,
        int CoverPeople,
        long DepositsUsedCents,
        long DueCents,
        long ItemDiscountCents = 0 /* desconto por item dentro do subtotal. */ ) {

        /// <summary>Total a exibir: itens menos desconto por item e desconto
        /// total, mais serviço e couvert.</summary>
        public long TotalCents => ItemsCents
                                   - ItemDiscountCents
                                   - DiscountCents
                                   + ServiceCents
                                   + CoverCents;

        /// <summary>Desconto agregado (por item + total), pra ler numa linha só
        /// quando a consumer quer um resumo.</summary>
        public long AllDiscountCents => ItemDiscountCents + DiscountCents;
    }
}
