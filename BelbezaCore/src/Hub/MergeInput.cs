/*
 * Parses a single-source merge body into a record. It reads fromAccountId, then the optional
 * item-id list through ParseItemIds, and calls Strict only after every expected property has been
 * read. Other request parsers reuse ParseItemIds and pass their own property name.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Belbeza.Core.Hub;

/// <summary>
/// Single-source merge body. Mirrors <c>mergeDraftSchema</c>:
/// <c>{ fromAccountId, itemIds?: [{itemId,eventId,newItemId}] }</c> (strict).
/// </summary>
internal sealed record MergeInput(
    string? FromAccountId,
    IReadOnlyDictionary<string, (string? eventId, string? newItemId)> Ids)
{
    public static MergeInput Parse(ReadOnlyMemory<byte> body)
    {
        var i = Input.Parse(body);
        string? fromAccountId = i.Uuid("fromAccountId");
        var ids = ParseItemIds(i);
        i.Strict();
        return new MergeInput(fromAccountId, ids);
    }

    /// <summary>
    /// <c>[{itemId,eventId?,newItemId?}]</c> (max 2000) keyed by source item id
    /// → supplied event/new ids.
    /// </summary>
    internal static Dictionary<string, (string? eventId, string? newItemId)> ParseItemIds(Input i,
        string name = "itemIds")
    {
        var ids = new Dictionary<string, (string? eventId, string? newItemId)>(StringComparer.Ordinal);
        // If the property is absent, the result is an empty map rather than an error.
        if (i.Element(name) is not { } e) return ids;
        // An array with more than 2000 entries is rejected.
        if (e.ValueKind != JsonValueKind.Array || e.GetArrayLength() > 2000) throw Input.Invalid(name);
        foreach (var it in e.EnumerateArray())
        {
            if (it.ValueKind != JsonValueKind.Object) throw Input.Invalid(name);
            string? itemId = null, eventId = null, newItemId = null;
            foreach (var p in it.EnumerateObject())
            {
                // Every value must parse as a UUID, including eventId and newItemId, and any
                // failure reports the array's property name.
                string id = Input.ParseUuid(p.Value) ?? throw Input.Invalid(name);
                switch (p.Name)
                {
                    case "itemId": itemId = id; break;
                    case "eventId": eventId = id; break;
                    case "newItemId": newItemId = id; break;
                    default: throw Input.Invalid(name);
                }
            }

            // itemId is mandatory in each entry. The indexer overwrites, so if two entries share
            // an itemId, the later entry's ids are the ones kept.
            ids[itemId ?? throw Input.Invalid(name)] = (eventId, newItemId);
        }

        return ids;
    }
}
