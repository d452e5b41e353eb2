using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

// ── Backend-driven caixa (shift) cockpit ─────────────────────────────────
// Backend-driven models for the app-mode caixa cockpit. The orchestration
// lives backend-side (CashService); models mirror.

/// <summary>App-mode caixa-integrity check VISIBLE to the whole staff
/// (lists of any store member) — the journal is PUBLIC, integrity is
/// everybody's business ("Está limpo?"). `AtClose` is the truthful
/// closing composition — the one moment it's complete (a live open
/// shift's check is preliminary until it closes).</summary>
public sealed record CashAudit(string SessionId, bool Ok, string CheckedAt,
    IReadOnlyList<CashAuditIssue> Issues, CashAuditAtClose? AtClose = null);

/// <summary>The open shift + the roster's open shifts: a shift is
/// the STORE's (one per operating person, "do Caixa"); isolation is across
/// concurrent OPERATORS of the same store.</summary>
public sealed record CashOverview(
    CashSession Current,
    IReadOnlyList<CashSessionRow> Others,
    // The store's `cash setting users_open_cash` requirement — the
    // roster ("Abrir o caixa") shows only when it's on.
    bool? UsersOpenCash = null, bool Offline = false)
{
    /// <summary>
    /// Only an explicit false counts as a store-wide caixa; a null UsersOpenCash (setting not
    /// reported) and true both give false here, so callers must not read StoreCash == false as
    /// "per-person shifts".
    /// </summary>
    public bool StoreCash => UsersOpenCash == false; // privileged store
}

/// <summary>
/// Next is the continuation token for the following page; a null Next means this page is the last.
/// Offline marks the rows as possibly stale.
/// </summary>
public sealed record CashSessionPage(
    IReadOnlyList<CashSessionRow> Rows, string? Next, bool Offline = false);

/// <summary>Caixa domain: a shift is opened / closed for a PERSON.
/// `note` is the inspetor's free-text observation — it is always
/// serialized and travels to the backend.</summary>
public sealed record CashOpenInput(string RequestId, long OpeningCents,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string Note);
// `kind` is the whitelisted movement wire vocabulary:
// suprimento|sangria.
public sealed record CashMovementInput(string RequestId, string Kind, long AmountCents,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string Note);

/// <summary>`Methods` = the close-by-method counts (the loja's own words)
/// as cents. SkipCount = "não contei" (inspetor
/// integrity).</summary>
public sealed record CashCloseInput(long? CountedCents,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string Note,
    IReadOnlyDictionary<string, long>? Methods = null, bool? SkipCount = null);
