namespace Belbeza.Core.Api;

/// <summary>
/// Request body for <c>POST /tables/unmerge</c>. Reverses an
/// <c>accounts:link</c> for the given source account — under the daemon's
/// per-id-absorption merge model this is a no-op for absorbed accounts
/// whose rows already moved into target.
/// </summary>
/// <param name="FromAccountId">
/// The source account id (the one that <c>accounts:link</c> absorbed).
/// If the daemon's <c>MergedAccountIds</c> doesn't contain the id, returns
/// 422 <c>account_not_merged</c> with both ids in <c>error_context</c>.
/// </param>
public sealed record TableUnmergeInput(string FromAccountId);
