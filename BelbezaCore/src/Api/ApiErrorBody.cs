namespace Belbeza.Core.Api;

/// <summary>Framework-agnostic mirror of the server's REST error body.</summary>
public sealed record ApiErrorBody(
    string Error,
    long? ServerTime,
    int? MaxPct,
    long? AvailableCents,
    int? Line = null,
    string? Field = null,
    string? Reason = null,
    long? UnitPriceCents = null,
    long? TotalCents = null,
    int? IntoNumber = null,
    string? IntoAccountId = null,
    int? TableNumber = null,
    int? Number = null,
    string? Scope = null,
    string? SessionId = null);
