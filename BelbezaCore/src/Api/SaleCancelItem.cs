using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Item comprado retornado pelo <c>POST /api/sales/cancel</c>.</summary>
public sealed record SaleCancelItem(
    long ProductId, double Quantity, double PriceCents, double DiscountCents, double TotalCents);
