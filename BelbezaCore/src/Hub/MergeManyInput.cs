using System;
using System.Collections.Generic;

namespace Belbeza.Core.Hub;

/// <summary>
/// Multi-source merge body. Mirrors <c>mergeManySchema</c>:
/// <c>{ fromAccountIds: uuid[1..500], itemIds? }</c> (strict).
/// </summary>
internal sealed record MergeManyInput(
    IReadOnlyList<string> FromAccountIds,
    IReadOnlyDictionary<string, (string? eventId, string? newItemId)> Ids)
{
    /// <summary>
    /// Upper bound for fromAccountIds. At least one id is required.
    /// </summary>
    public const int Max = 500;

    public static MergeManyInput Parse(ReadOnlyMemory<byte> body)
    {
        var i = Input.Parse(body);
        var from = i.UuidList("fromAccountIds", 1, Max);
        // Shares the itemIds rules and limit with the single-source merge.
        var ids = MergeInput.ParseItemIds(i);
        i.Strict();
        return new MergeManyInput(from, ids);
    }
}
