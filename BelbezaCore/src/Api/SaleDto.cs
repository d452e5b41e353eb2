using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Request body for recording a sale. Date, Items and Payments are non-nullable but have no
/// initializer, so a JSON body that omits them still leaves them null after deserialization.
/// </summary>
public sealed record SaleInput
{
    public string Date { get; init; }
    public string? Customer { get; init; }
    public string? Salesman { get; init; }
    public long? PriceTableId { get; init; }
    /// <summary>
    /// Discount is an integer count of units, while Sale reports Gross and Liquid as doubles, so
    /// the input and output amounts use different numeric types.
    /// </summary>
    public long? Discount { get; init; }
    public string? Operator { get; init; }
    public string? Client { get; init; }
    public string? ClientName { get; init; }
    public int? Mark { get; init; }
    public string? Obs { get; init; }
    public string? Origin { get; init; }
    public string? DeviceId { get; init; }
    /// <summary>
    /// SyncUuid, DeviceId and OfflineIssuedAt travel together for sales first recorded offline; all
    /// are nullable and are dropped from the JSON when absent.
    /// </summary>
    public string? SyncUuid { get; init; }
    public string? OfflineIssuedAt { get; init; }
    public List<SaleItemInput> Items { get; init; }
    public List<SalePaymentInput> Payments { get; init; }
}

public sealed record Sale
{
    public long Id { get; init; }
    public string? Date { get; init; }
    public string? Operator { get; init; }
    public string? OperatorName { get; init; }
    public string? ClientName { get; init; }
    public double? Gross { get; init; }
    public double? Liquid { get; init; }
    public string? Status { get; init; }
    public string? PosNumber { get; init; }
    public string? CancelReason { get; init; }
    /// <summary>
    /// Replayed and Offline are non-nullable bools, so they are always written, even when false,
    /// while the null fields next to them are left out.
    /// </summary>
    public string? IdempotencyKey { get; init; }
    public bool Replayed { get; init; }
    public bool Offline { get; init; }
    public string? LocalId { get; init; }
    public List<SaleItem>? Items { get; init; }
    public List<SalePayment>? Payments { get; init; }
}

/// <summary>Página de listagem do servidor (Shapes::list_sales):
/// {rows, next?, summary?, offline}. <c>next</c> é o cursor keyset do PRÓXIMO lote
/// (ausente no fim da listagem); <c>summary</c> vem só na 1ª página (SQL de TOTAIS
/// filtrado, não do front).</summary>
public sealed record SalePage(
    IReadOnlyList<SaleRow> Rows,
    string? Next,
    SaleListSummary? Summary,
    bool Offline = false);

/// <summary>Corpo de POST /v1/sales/{id}/cancel.</summary>
public sealed record SaleCancelInput
{
    /// <summary>
    /// Every field is optional, so an empty object is a valid cancel body.
    /// </summary>
    public string? Reason { get; init; }
    public string? DeviceId { get; init; }
    public string? OfflineIssuedAt { get; init; }
}

/// <summary>Resultado de POST /v1/sales/{id}/cancel.</summary>
public sealed record SaleCancelResult
{
    public long Id { get; init; }
    public string? CancelReason { get; init; }
}

/// <summary>Resultado de POST /v1/sales/{id}/nfce.</summary>
public sealed record SaleNfceTag(string Status, int Number);

/// <summary>Corpo de POST /v1/sales/{id}/nfce. Campos opcionais somem do JSON.</summary>
public sealed record NfceEmitInput
{
    public string? ClientCpf { get; init; }
    public string? ClientPhone { get; init; }
    /// <summary>Canal de envio da NFC-e: "whatsapp" | "sms" | "both" | null.
    /// Determina para qual número o servidor envia o DANFE NFC-e.</summary>
    public string? NfceChannel { get; init; }
    /// <summary>Quando true, o servidor enfileira o envio da NFC-e no canal configurado
    /// imediatamente após emitir. Requer <c>nfce_channel</c> preenchido.</summary>
    public bool? AutoSend { get; init; }
    public string? Mode { get; init; }
    public string? ReceptionMode { get; init; }
    public string? EmailTo { get; init; }
    public string? OfflineIssuedAt { get; init; }
}

/// <summary>Resultado de GET /v1/sales/{id}/danfe.</summary>
public sealed record Danfe
{
    public long SaleId { get; init; }
    public string? Format { get; init; }
    public string? Content { get; init; }
    public string? ContentEncoding { get; init; }
    public string? PublicUrl { get; init; }
}

/// <summary>
/// Parameterless record that serializes as an empty JSON object, for endpoints that take no body.
/// </summary>
public sealed record EmptyInput;

/// <summary>Resumo operacional do detalhe da venda: consulta NFC-e,
/// contingência, eventos, pagamentos e extrato de estoque.</summary>
public sealed record NfceSummary
{
    public long SaleId { get; init; }
    public NfceSummaryMeta? Sale { get; init; }
    public NfceSummarySefaz? Sefaz { get; init; }
    public NfceSummaryContingency? Contingency { get; init; }
    public bool HasDanfe { get; init; }
    public int PriorDownloads { get; init; }
    /// <summary>
    /// Events, Payments and Stock are non-nullable with no initializer, so they stay null when the
    /// server omits them, and then they are left out when written back.
    /// </summary>
    public List<NfceEvent> Events { get; init; }
    public List<SalePayment> Payments { get; init; }
    public List<StockMovement> Stock { get; init; }
}
