using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Espelho serializável (camelCase) de <c>SaleInput</c>.</summary>
public sealed record SaleInputDto(
    long PartyId, double SubtotalCents, double DiscountCents, double? DiscountPercent,
    double TotalCents, double PaidCents, string? PaidMethod, double? ChangeCents,
    string? Cpf, int Pubid, double? PubidPercent, long? OriginalSaleId, string? Journal,
    IReadOnlyList<SaleItem> Items, IReadOnlyList<SalePayment>? Payments,
    string? WaiterCode, string? Adjustments, IReadOnlyList<string>? StationTicketsPrinted,
    long? TableTabId, SaleNfceTag? RemoteNfce, string? RequestId);

/// <summary>Corpo de <c>POST /api/sales/create</c>: <c>updateSaleId</c> no topo (só edição).</summary>
public sealed record SaleInputCreateDto(long? UpdateSaleId,
    long PartyId, double SubtotalCents, double DiscountCents, double? DiscountPercent,
    double TotalCents, double PaidCents, string? PaidMethod, double? ChangeCents,
    string? Cpf, int Pubid, double? PubidPercent, long? OriginalSaleId, string? Journal,
    IReadOnlyList<SaleItem> Items, IReadOnlyList<SalePayment>? Payments,
    string? WaiterCode, string? Adjustments, IReadOnlyList<string>? StationTicketsPrinted,
    long? TableTabId, SaleNfceTag? RemoteNfce, string? RequestId);

/// <summary>Resultado de <c>POST /api/sales/create</c>.</summary>
public sealed record SaleCreateResult(long Id, bool Ok, bool Edit, Sale? Sale, Danfe? Danfe, bool Cash);
