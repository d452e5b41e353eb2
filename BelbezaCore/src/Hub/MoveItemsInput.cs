/*
 * Parses an intra-account item move. It reads an optional, nullable toAccountId, an optional
 * newAccount object and a required items array. After Strict, it enforces that exactly one target
 * was given. Each error names the property it came from, so a bad newAccount field is reported as
 * "newAccount".
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Belbeza.Core.Hub;

/// <summary>
/// Intra-account item move (two-step selection drag). Mirrors
/// <c>moveItemsSchema</c>; the route bodies don’t include
/// <c>fromAccountId</c>.
/// </summary>
internal sealed record MoveItemsInput(
    string? ToAccountId,
    NewAccountInput? NewAccount,
    IReadOnlyList<MoveItemInput> Items)
{
    public static MoveItemsInput Parse(ReadOnlyMemory<byte> body)
    {
        var i = Input.Parse(body);
        string? toAccountId = i.Uuid("toAccountId", optional: true, nullable: true);
        NewAccountInput? newAccount = null;
        // Every newAccount field is optional and unknown keys are rejected. An empty object still
        // builds a NewAccountInput with all fields null, and that counts as a supplied target in
        // the final check.
        if (i.Element("newAccount") is { } na)
        {
            if (na.ValueKind != JsonValueKind.Object) throw Input.Invalid("newAccount");
            string? id = null; int? tableNumber = null, people = null;
            foreach (var p in na.EnumerateObject())
            {
                switch (p.Name)
                {
                    case "id":
                        id = Input.ParseUuid(p.Value) ?? throw Input.Invalid("newAccount");
                        break;
                    case "tableNumber":
                        // tableNumber must be an integer from 1 to HubTablesEngine.MaxNumber, and
                        // people from 1 to HubTablesEngine.MaxPeople.
                        tableNumber = Input.ParseInt(p.Value, 1, HubTablesEngine.MaxNumber) ?? throw Input.Invalid("newAccount");
                        break;
                    case "people":
                        people = Input.ParseInt(p.Value, 1, HubTablesEngine.MaxPeople) ?? throw Input.Invalid("newAccount");
                        break;
                    default: throw Input.Invalid("newAccount");
                }
            }

            newAccount = new NewAccountInput(id, tableNumber, people);
        }

        // A missing items property or one that is not an array fails straight away.
        if (i.Element("items") is not { ValueKind: JsonValueKind.Array } its) throw Input.Invalid("items");
        var items = new List<MoveItemInput>();
        foreach (var x in its.EnumerateArray())
        {
            if (x.ValueKind != JsonValueKind.Object) throw Input.Invalid("items");
            string? itemId = null, eventId = null, newItemId = null;
            decimal? quantity = null;
            foreach (var p in x.EnumerateObject())
            {
                // If a key repeats inside one item object, the last value is kept, because each
                // match simply reassigns the variable.
                if (p.Name == "itemId") itemId = Input.ParseUuid(p.Value) ?? throw Input.Invalid("items");
                else if (p.Name == "quantity") quantity = Input.ParseQuantity(p.Value) ?? throw Input.Invalid("items");
                else if (p.Name == "eventId") eventId = Input.ParseUuid(p.Value) ?? throw Input.Invalid("items");
                else if (p.Name == "newItemId") newItemId = Input.ParseUuid(p.Value) ?? throw Input.Invalid("items");
                else throw Input.Invalid("items");
            }

            // eventId and newItemId may be left out, but itemId and quantity may not.
            if (itemId is null || quantity is null) throw Input.Invalid("items");
            items.Add(new MoveItemInput(itemId, quantity.Value, eventId, newItemId));
        }

        // The count is checked only after every element has been parsed, so a malformed element is
        // reported before a size problem. Empty arrays and arrays of more than 200 items fail.
        if (items.Count is < 1 or > 200) throw Input.Invalid("items");
        i.Strict();
        // targetAccountSchema refine: exactly one of toAccountId / newAccount.
        if ((toAccountId is null) == (newAccount is null)) throw Input.Invalid("toAccountId");
        return new MoveItemsInput(toAccountId, newAccount, items);
    }
}
