using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Request body for <c>POST /tables/link</c>.
///
/// <c>TableId</c> can come from either the URL path (preferred) or the body.
/// The model-binder picks path-over-body when both are set; that matches the
/// REST convention on resource-scoped routes.
///
/// <para>
/// Allows merging two independent invoice-accounts. Source's service rows in
/// <c>tableItems</c> strip into the target. Source's invoice activity (rendered
/// sync transactions) does not move — the source <c>invoiceActivity</c> stays
/// intact, with only a token (<c>nohPeak</c> field) recording the merge.
/// </para>
///
/// <para>
/// Conflict detection runs server-side with one combined check:
/// folding merged account labels and same-name counter tails must not
/// exceed the implementation limit.
/// On overflow the daemon returns
/// <c>{ "labels_that_cannot_merge": [...], "overflow_count": n }</c>.
/// No pre-call discovery endpoint exists — discovery must happen
/// through the overflow error.
/// </para>
/// </summary>
public sealed record TableLinkInput(
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    string TableId);
