/*
 * Declares the sale, cancellation, NFC-e emission, fiscal summary, DANFE, customer picker and
 * customer credit bodies, each a positional record bound to explicit JSON keys.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

// ---- Vendas & NFC-e ----

public sealed record SaleInput(
    [property: JsonPropertyName("handle")] string? Handle,
    [property: JsonPropertyName("items")] IReadOnlyList<SaleItemInput> Items,
    [property: JsonPropertyName("customerId")] string? CustomerId);

/// <summary>
/// Only id and status are read. System.Text.Json skips any other keys in the response by default.
/// </summary>
public sealed record Sale(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("status")] string Status);

public sealed record SalePage(
    [property: JsonPropertyName("items")] IReadOnlyList<SaleListItem> Items,
    [property: JsonPropertyName("nextCursor")] string? NextCursor,
    [property: JsonPropertyName("total")] int Total);

/// <summary>
/// ConsentToLostFiscalTaxes is a plain bool, so false is written explicitly and not left out.
/// </summary>
public sealed record SaleCancelInput(
    [property: JsonPropertyName("reason")] string Reason,
    [property: JsonPropertyName("consentToLostFiscalTaxes")] bool ConsentToLostFiscalTaxes);

public sealed record SaleCancelResult(
    [property: JsonPropertyName("protocol")] string Protocol,
    [property: JsonPropertyName("status")] string Status,
    [property: JsonPropertyName("fiscalMessage")] string? FiscalMessage,
    [property: JsonPropertyName("lostFiscalTaxes")] IReadOnlyList<string>? LostFiscalTaxes);

public sealed record NfceEmitInput(
    [property: JsonPropertyName("saleId")] string SaleId,
    [property: JsonPropertyName("customerCpf")] string? CustomerCpf,
    [property: JsonPropertyName("paymentMethods")] IReadOnlyList<PaymentSplit>? PaymentMethods);

/// <summary>
/// Having no members, it serializes as {}.
/// </summary>
public sealed record EmptyInput();

/// <summary>
/// NNF, Serie, TpAmb and CStat are nullable ints, so a summary without those keys reads them as
/// null.
/// </summary>
public sealed record NfceSummary(
    [property: JsonPropertyName("status")] string Status,
    [property: JsonPropertyName("chave")] string? Chave,
    [property: JsonPropertyName("nNF")] int? NNF,
    [property: JsonPropertyName("serie")] int? Serie,
    [property: JsonPropertyName("tpAmb")] int? TpAmb,
    [property: JsonPropertyName("cStat")] int? CStat,
    [property: JsonPropertyName("xMotivo")] string? XMotivo,
    [property: JsonPropertyName("qrCodeUrl")] string? QrCodeUrl,
    [property: JsonPropertyName("chavePrintable")] string? ChavePrintable,
    [property: JsonPropertyName("autorizadaEm")] string? AutorizadaEm);

public sealed record Danfe(
    [property: JsonPropertyName("configured")] bool Configured,
    [property: JsonPropertyName("htmlPath")] string? HtmlPath,
    [property: JsonPropertyName("pdfPath")] string? PdfPath,
    [property: JsonPropertyName("qrCodeUrl")] string? QrCodeUrl,
    [property: JsonPropertyName("chaveAcesso")] string? ChaveAcesso,
    [property: JsonPropertyName("empresa")] string? Empresa);

/// <summary>
/// Unlike the cursor-based pages, this one pages with a numeric nextSince and a hasMore flag, which
/// read as 0 and false when absent.
/// </summary>
public sealed record CustomerPickerPage(
    [property: JsonPropertyName("indexedAt")] string? IndexedAt,
    [property: JsonPropertyName("items")] IReadOnlyList<CustomerPickerRow> Items,
    [property: JsonPropertyName("total")] int Total,
    [property: JsonPropertyName("nextSince")] long NextSince,
    [property: JsonPropertyName("hasMore")] bool HasMore);

/// <summary>
/// Only Limit is nullable, so a missing limit reads as null, while Available, Open and Overdue fall
/// back to 0 if their keys are missing.
/// </summary>
public sealed record CustomerCredit(
    [property: JsonPropertyName("available")] long Available,
    [property: JsonPropertyName("limit")] long? Limit,
    [property: JsonPropertyName("open")] long Open,
    [property: JsonPropertyName("overdue")] long Overdue,
    [property: JsonPropertyName("debts")] IReadOnlyList<CustomerDebt> Debts);
