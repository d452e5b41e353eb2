namespace Belbeza.Core.Api;

/// <summary>
/// One waiter entry, sourced from the session's <c>UserCatalog</c> snapshot.
/// Exposed so clients merging <c>tables:open</c> with <c>UserResponse</c>
/// can decorate the waiter badge without a second round-trip.
/// </summary>
public sealed record TableWaiterResolved(string UserId, string Name);
