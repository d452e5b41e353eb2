namespace Belbeza.Core.Api;

/// <summary>
/// Alias-keyed request body for <c>POST /tables/{number}/link</c>.
///
/// Source and target are the same path-over-body URL pieces the UUID
/// route uses, with <c>{number}</c> carrying the source alias and the
/// body's <c>TableNumber</c> carrying the target alias. Both legs go
/// through the daemon's per-session <c>AliasResolutionRegistry</c>.
///
/// <example>
/// curl -X POST http://localhost:5000/tables/2/link \
///   -H 'content-type: application/json' -d '{"table_number": 3}'
/// </example>
/// </summary>
public sealed record TableLinkNumberInput(int TableNumber);
