using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Belbeza.Core.Api;

/// <summary>
/// Uma venda no resumo da listagem (a leitura leve — sem nada de estoque).
/// </summary>
public sealed record SaleRow(
    string Id,
    int Number,
    string Status,
    string CreatedAt,
    string CustomerName,
    long TotalCents,
    int ItemsCount,
    IReadOnlyList<SaleItemPreview> Items,
    long SubtotalCents = 0,
    long DiscountCents = 0,
    long ServiceCents = 0,
    long CoverCents = 0,
    long? PaidCents = null,
    string? Origin = null,
    string? DeviceName = null,
    int? AccountNumber = null,
    string? WaiterName = null,
    string? SellerId = null,
    string? SellerName = null,
    IReadOnlyList<SaleListPayment>? Payments = null,
    SaleNfceTag? Nfce = null,
    bool Counter = false,
    bool Offline = false,
    string? OfflineAt = null,
    // Recebida na nuvem mas ainda não confirmada pelo PDV de origem.
    bool Provisional = false)
{
    /// <summary>Se a venda está cancelada.</summary>
    public bool Canceled => Status == "canceled";

    /// <summary>O recebido da venda (<c>paidCents</c>).</summary>
    public long Paid => PaidCents ?? (TotalCents + ServiceCents + CoverCents);
};

/// <summary>Uma forma de pagamento de uma venda na listagem.</summary>
public sealed record SaleListPayment(string Method, string? MethodName, long AmountCents)
{
    /// <summary>O nome da forma gravado na hora; cai no catálogo se vier vazio.</summary>
    public string Label => string.IsNullOrEmpty(MethodName) ? PaymentMethods.Label(Method) : MethodName!;
}

/// <summary>Estado da NFC-e de uma venda na lista.</summary>
public sealed record SaleNfceTag(string Status, int Number);

/// <summary>Um vendedor distinto na lista — para o filtro.</summary>
public sealed record SaleSeller(string Id, string Name, int Count);
