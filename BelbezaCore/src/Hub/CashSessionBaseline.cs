using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

/// <summary>Totales de una sesión/caja usados como Ancla en el reporte.</summary>
public sealed record HubCashBaselineTotals(
    int SalesCount,
    long CashSalesCents,
    long SuppliesCents,
    long WithdrawalsCents,
    long RefundsCents = 0,
    long ReceiptsCents = 0,
    long PayoutsCents = 0,
    long? ExpectedCents = null,
    long ChangeCents = 0,
    int DepositsCount = 0,
    long SalesTotalCents = 0);

/// <summary>
/// One row per payment method in the frozen session. Payments is the count and AmountCents the sum
/// in whole cents, kept as long so the report adds totals without floating-point rounding.
/// </summary>
public sealed record HubCashBaselineMethod(string Method, string Name, int Payments, long AmountCents);

/// <summary>
/// One cash movement copied into the snapshot with its author's display name, so headquarters can
/// list it without loading the session's events.
/// </summary>
public sealed record HubCashBaselineMovement(
    string Id,
    string Kind,
    long AmountCents,
    string Note,
    DateTimeOffset CreatedAt,
    string CreatedByName);

/// <summary>Ancla de caja congelada y subida por sync. Agrega resúmenes y datos mínimos
/// para el reporte sin requerir que el HQ indexe miles de sales/app_events localmente.</summary>
public sealed record HubCashSessionBaseline(
    string Id,
    int Number,
    string UserId,
    string UserName,
    DateTimeOffset OpenedAt,
    long OpeningCents,
    HubCashBaselineTotals Totals,
    IReadOnlyList<HubCashBaselineMethod>? ByMethod = null,
    IReadOnlyList<HubCashBaselineMovement>? Movements = null,
    bool StoreCash = false,
    string? HubDeviceId = null,
    string? ConflictSessionId = null);
