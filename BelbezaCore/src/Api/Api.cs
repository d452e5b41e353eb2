/*
 * Immutable records for API data: a payment line, an NFC-e summary whose boolean flags are derived
 * from its Status and Environment strings, customer picker rows and pages, and customer credit
 * amounts in cents.
 */
using System;
using System.Collections.Generic;

namespace Belbeza.Core.Api;

public sealed record DanfePayment(string Method, string Amount);

public sealed record EmptyInput();

public sealed record NfceSummary(
    string Id,
    string Status,
    string Environment,
    int Series,
    int Number,
    string? AccessKey,
    string? Protocol,
    string? AuthorizedAt,
    string? Qrcode,
    string? ConsultUrl,
    string? RejectionCode,
    string? RejectionMessage,
    bool CancelPending)
{
    /// <summary>
    /// The comparison is exact and case-sensitive, so a Status outside these three strings leaves
    /// all three flags false.
    /// </summary>
    public bool Authorized => Status == "authorized";
    public bool Rejected => Status == "rejected";
    public bool Pending => Status == "pending";
    public bool Homologation => Environment == "homologation";
}

/// <summary>Row of the operator-facing customer picker (dropdown's flat list + the page's paged list).</summary>
public sealed record CustomerOption(string Id, string Name, string? TradeName, string DocumentTail, string Kind);

public sealed record CustomerPickerPage(IReadOnlyList<CustomerOption> Rows, string? Next);

public sealed record CustomerCredit(long? LimitCents, long OpenCents, long AvailableCents);
