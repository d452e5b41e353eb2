/*
 * Holds the records for error bodies, device and company identity, product sync paging, scale and
 * sale settings, and thumbnail lookups, each a positional record mapped to fixed JSON keys.
 */
using System.Text.Json.Serialization;
using Belbeza.Core.Sync;

namespace Belbeza.Core.Api;

/// <summary>
/// Code defaults to null, so an error JSON that carries only "error" still deserializes, and a null
/// Code is left out when written through BelbezaJson.
/// </summary>
public sealed record ApiErrorBody(
    [property: JsonPropertyName("error")] string Error,
    [property: JsonPropertyName("code")] string? Code = null);

public sealed record MeInfo(
    [property: JsonPropertyName("deviceId")] string DeviceId,
    [property: JsonPropertyName("deviceName")] string DeviceName,
    [property: JsonPropertyName("company")] MeCompany? Company);

/// <summary>
/// Every member except Id is nullable, so a company object holding only "id" reads without error.
/// </summary>
public sealed record MeCompany(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("codigoEmpresa")] string? CodigoEmpresa,
    [property: JsonPropertyName("razaoSocial")] string? RazaoSocial,
    [property: JsonPropertyName("nomeFantasia")] string? NomeFantasia,
    [property: JsonPropertyName("status")] string? Status);

// ---- Produtos & Preços ----

public sealed record ProductSyncPage(
    [property: JsonPropertyName("items")] IReadOnlyList<ProductSyncRow> Items,
    [property: JsonPropertyName("nextCursor")] string? NextCursor,
    [property: JsonPropertyName("rotateToClass")] string? RotateToClass);

public sealed record ScaleCompanySettings(
    [property: JsonPropertyName("eanClass")] string? EanClass,
    [property: JsonPropertyName("itemLabelFormat")] string? ItemLabelFormat,
    [property: JsonPropertyName("plu5LabelFormat")] string? Plu5LabelFormat,
    [property: JsonPropertyName("plu7LabelFormat")] string? Plu7LabelFormat);

/// <summary>
/// All four members are non-nullable, so a missing key reads as 0, false or a null string instead
/// of being rejected.
/// </summary>
public sealed record SaleSettings(
    [property: JsonPropertyName("autoIssueNfce")] bool AutoIssueNfce,
    [property: JsonPropertyName("negativeStockAction")] string NegativeStockAction,
    [property: JsonPropertyName("quickCash")] int QuickCash,
    [property: JsonPropertyName("tableSaleOptional")] bool TableSaleOptional);

public sealed record ThumbsRequest(
    [property: JsonPropertyName("photoIds")] IReadOnlyList<string> PhotoIds);

public sealed record ThumbsResponse(
    [property: JsonPropertyName("items")] IReadOnlyList<ThumbItem> Items);
