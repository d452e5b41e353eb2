/*
 * Defines the API records for purchases: a full purchase with its items, a page of purchase rows
 * with a summary, and the input shape for submitting a purchase and its lines.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed record Purchase(
    string Id,
    int Number,
    string Status,
    string CreatedAt,
    string? SupplierId,
    string SupplierName,
    string InvoiceNumber,
    string Note,
    long SubtotalCents,
    long DiscountCents,
    long TotalCents,
    int ItemsCount,
    string CreatedByName,
    IReadOnlyList<PurchaseItem> Items);

public sealed record PurchasePage(IReadOnlyList<PurchaseRow> Rows, string? Next, SaleSummary Summary);

/// <summary>
/// The properties marked JsonIgnoreCondition.Never are always written to JSON, even when null or
/// empty, whatever the serializer's default ignore setting.
/// </summary>
public sealed record PurchaseInput(
    string RequestId,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? SupplierId,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string InvoiceNumber,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string Note,
    bool UpdateCost,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? PayableDueDate,
    IReadOnlyList<PurchaseItemInput> Items);

/// <summary>
/// Money amounts are whole cents held in long, while Quantity is a double, so fractional quantities
/// are allowed.
/// </summary>
public sealed record PurchaseItemInput(string ProductId, double Quantity, long UnitCostCents, long DiscountCents);
