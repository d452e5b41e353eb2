/*
 * Immutable records hold one ticket's data, with its item lines and an optional company block; the
 * last two ticket values take their defaults when callers omit them.
 */
using System.Collections.Generic;

namespace Belbeza.Core.Api;

public sealed record ComandeiraCompany(
    string Trade,
    string Cnpj,
    string IeUf,
    string Address);

public sealed record ComandeiraItem(int Position, string Label);

/// <summary>
/// Record equality compares Items by list reference, not element by element.
/// </summary>
public sealed record ComandeiraTicket(
    string Id,
    int Counter,
    string PrinterName,
    string VendorName,
    string VendorCode,
    long OrderCode,
    int OrderDisplay,
    int Year,
    long Timestamp,
    string Title,
    string Subtitle,
    string Client,
    string Observation,
    IReadOnlyList<ComandeiraItem> Items,
    string Legal,
    ComandeiraCompany? Company,
    bool IsConsumo = false,
    string PaymentToken = "");
