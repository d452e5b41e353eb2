/*
 * Parses a selective unmerge body. It reads fromAccountId and an optional, nullable newAccountId,
 * then the item-id list from the "items" property through MergeInput.ParseItemIds, so errors there
 * name "items". Strict is called after all reads.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Belbeza.Core.Hub;

/// <summary>
/// Selective unmerge body. Mirrors <c>unmergeDraftSchema</c>:
/// <c>{ fromAccountId, newAccountId?, items?: [{itemId,eventId?,newItemId?}]
/// (max 2000) }</c> (strict).
/// </summary>
internal sealed record UnmergeInput(
    string? FromAccountId,
    string? NewAccountId,
    IReadOnlyDictionary<string, (string? eventId, string? newItemId)> Ids)
{
    public static UnmergeInput Parse(ReadOnlyMemory<byte> body)
    {
        var i = Input.Parse(body);
        string? fromAccountId = i.Uuid("fromAccountId");
        string? newAccountId = i.Uuid("newAccountId", optional: true, nullable: true);
        var ids = MergeInput.ParseItemIds(i, "items");
        i.Strict();
        return new UnmergeInput(fromAccountId, newAccountId, ids);
    }
}
