/*
 * Immutable records for an NFC-e summary and for the supplier document inbox. NfceSummaryMeta
 * identifies the document, and NfceSummarySefaz holds the authorization outcome.
 * NfceSummaryContingency nests an OfflineQueue of counters for pending work, and NfceInbox wraps a
 * list of NfceInboxDoc entries.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed record NfceSummaryMeta
{
    public string? Number { get; init; }
    public string? Status { get; init; }
    public string? IssuedAt { get; init; }
    public string? Chave { get; init; }
}

public sealed record NfceSummarySefaz
{
    /// <summary>
    /// Authorized is nullable, so an absent value stays distinct from false.
    /// </summary>
    public bool? Authorized { get; init; }
    public string? Status { get; init; }
    public string? Reason { get; init; }
    public string? AuthorizationDate { get; init; }
    public string? Protocol { get; init; }
}

public sealed record NfceSummaryContingency
{
    public bool Active { get; init; }
    public string? Mode { get; init; }
    public OfflineQueue? OfflineQueue { get; init; }
}

/// <summary>
/// Queue counters default to 0 when absent, and NextAttemptAt stays as text.
/// </summary>
public sealed record OfflineQueue
{
    public int Pending { get; init; }
    public int Processing { get; init; }
    public int WaitingSefaz { get; init; }
    public int WaitingReceipt { get; init; }
    public string? NextAttemptAt { get; init; }
    public int ExpiredCount { get; init; }
}

/// <summary>GET /v1/me/nfce-inbox. Inbox de NF-e/NFC-e recebidas do fornecedor.</summary>
public sealed record NfceInbox
{
    public List<NfceInboxDoc>? Items { get; init; }
}

public sealed record NfceInboxDoc
{
    public long Id { get; init; }
    public string? Model { get; init; }
    public string? Number { get; init; }
    public string? Series { get; init; }
    public string? Status { get; init; }
    public string? Key { get; init; }
    /// <summary>
    /// Total is a long, unlike the decimal totals in other records.
    /// </summary>
    public long Total { get; init; }
    public string? EmitCnpj { get; init; }
    public string? EmitName { get; init; }
    public string? IssuedAt { get; init; }
    public string? FetchedAt { get; init; }
    /// <summary>
    /// XmlBase64 is only a flag here; the record does not carry the document content itself.
    /// </summary>
    public bool XmlBase64 { get; init; }
}
