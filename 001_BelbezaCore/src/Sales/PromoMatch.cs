namespace Belbeza.Core.Sales;

/// <summary>A promoção que vale para uma linha: qual campanha e quanto ela desconta.</summary>
public sealed record PromoMatch(string Id, string Name, long DiscountCents);
