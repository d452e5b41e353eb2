/*
 * Immutable record holding one printed sale document: emitter, line items, totals, payments,
 * authorization data and messages, with amounts and dates kept as display strings.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.Data.Sqlite;
using Belbeza;
using Belbeza.Core.Api;

namespace Belbeza.Core.Api;

/// <summary>
/// Record equality compares Items, Payments and FiscalMessages by list reference, not by their
/// contents.
/// </summary>
public sealed record Danfe(
    string Environment,
    bool Contingency,
    DanfeEmitter Emitter,
    IReadOnlyList<DanfeItem> Items,
    DanfeTotals Totals,
    IReadOnlyList<DanfePayment> Payments,
    string Change,
    string ConsultUrl,
    string AccessKey,
    string QrCode,
    string Consumer,
    string Number,
    string Series,
    string IssuedAt,
    string Protocol,
    string AuthorizedAt,
    IReadOnlyList<string> FiscalMessages,
    string ContributorMessage,
    string TotalTaxes);
