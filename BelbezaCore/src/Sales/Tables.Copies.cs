using System.Globalization;
using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>Quebra da conta antes de receber. Tudo em centavos.</summary>
public sealed record TablePayPreview(
    long ItemsCents,
    long DiscountCents,
    long ServiceCents,
    long CoverCents,
    int Covers,
    long DepositCents,
    long LeftCents,
    long GrossCents,
    long FeeCents = 0);