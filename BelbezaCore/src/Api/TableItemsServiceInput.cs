using System.Collections.Generic;

namespace Belbeza.Core.Api;

/// <summary>
/// Request body for <c>POST /tables/items/service</c>. Sets the
/// <c>is_service</c> flag (dividend-service marker) on the given items.
/// The flag is cashier-private — stripped from public account payloads
/// and client-opaque on outgoing sockets.
///
/// The route's path segment decides which engine path runs (<c>:display</c>
/// vs <c>:print</c>); <c>ServiceEnabled</c> carries the operator's
/// enable/disable intent.
/// </summary>
/// <param name="ItemIds">
/// List of persistent row UUIDs to mark or clear. Each id must validate as
/// a UUID; non-UUID entries cause the whole request to 422 BEFORE any row
/// changes — mixed-validity ids never leave the request in a half-updated
/// state. IDs belonging to other accounts are silently skipped (the row
/// isn't in this account's tableItems → no match → no broadcast).
/// </param>
/// <param name="ServiceEnabled">
/// The new value of the flag. <c>true = service-marked</c> (the item is
/// part of a dividend service order); <c>false = normal</c> (the flag is
/// cleared via <c>setItemIsService(false)</c>, which leaves the column absent
/// rather than writing <c>false</c> — the default state is "no flag enabled").
/// </param>
public sealed record TableItemsServiceInput(
    IReadOnlyList<string> ItemIds,
    bool                  ServiceEnabled);
