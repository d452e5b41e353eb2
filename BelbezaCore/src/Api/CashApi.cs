using System.Collections.Generic;

namespace Belbeza.Core.Api;

/// <summary>Resumen de un turno de caja: apertura, cierre, totales, movimientos, arqueos y auditoría.</summary>
public sealed record CashSession(
    string Id, int Number, string Status,
    string OpenedAt, string OpenedByName, long OpeningCents,
    string? ClosedAt, string? ClosedByName,
    long? CountedCents, long? ExpectedCents, long? DifferenceCents,
    bool Mine, string? OpeningNote, string? ClosingNote,
    CashTotals Totals,
    IReadOnlyList<CashMethodTotal> ByMethod,
    IReadOnlyList<CashMovement> Movements,
    IReadOnlyList<CashCount>? Counts = null,
    CashAudit? Audit = null,
    bool StoreCash = false,
    string? ConflictSessionId = null,
    bool Offline = false,
    string? BaselineAt = null)
{
    /// <summary>El turno está abierto.</summary>
    public bool Open => Status == "open";
}

/// <summary>Incidencia de la auditoría de caja.</summary>
public sealed record CashAuditIssue(string Code, string? RefKind, string? RefId, string? Field, long? ExpectedCents, long? ActualCents);

/// <summary>Resultado de la auditoría de caja al cierre.</summary>
public sealed record CashAuditAtClose(bool Ok, string CheckedAt, IReadOnlyList<CashAuditIssue> Issues);
