using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// ItemsCount is its own field and is not computed from Items.
/// </summary>
public sealed record PurchaseRow(string Id, int Number, string Status, string CreatedAt, string? SupplierName, string InvoiceNumber, long TotalCents, int ItemsCount, IReadOnlyList<PurchaseItemPreview> Items);
