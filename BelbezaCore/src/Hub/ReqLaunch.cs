using System;
using System.Collections.Generic;
using System.Text.Json;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Hub;

/// <summary>One missive of a <c>posLaunch</c> body — a product line or
/// a pizza.</summary>
/// <param name="Menu">When set, a <see cref="ComposedLine"/> — the
/// body comes from the product's recipe and this module's overrides.
/// Otherwise the <see cref="Pizza"/>/<see cref="Combo"/>/legacy
/// <paramref name="ProductId"/> encodings apply.</param>
internal sealed record LaunchItemInput(
    string ProductId, decimal Quantity, string? Note, string? Id,
    PizzaInput? Pizza = null, long? UnitPriceCents = null,
    PizzaComboInput? Combo = null, long? TotalCents = null,
    IReadOnlyList<string>? Ids = null, ComposedLine? Menu = null)
{
    /// <summary>
    /// A pizza line is identified only by its Pizza part being set.
    /// </summary>
    public bool IsPizza => Pizza is not null;

    /// <summary>True for a combo — an ordinary (non-pizza) line carrying
    /// the flavour composition: <see cref="Combo"/> plus the published
    /// <see cref="TotalCents"/>.</summary>
    public bool IsCombo => Combo is not null;

    /// <summary>The requested recipe shape — flexible products compose
    /// one; the rest are fixed ingredient sets.</summary>
    public ComposedLine Line => Menu ?? ComposedLine.Pizza;
}

/// <summary>
/// The body of a <c>posLaunch</c> frame — many missives under one
/// account. <see cref="Tickets"/> is the
/// optional per-station ticket choice over the shared stock.
/// </summary>
internal sealed record LaunchInput(string RequestId,
    IReadOnlyList<LaunchItemInput> Items, string? WaiterId,
    IReadOnlyDictionary<string, string> Tickets)
{
    /// <summary>
    /// Caps both the number of order lines and the number of ticket entries in one request.
    /// </summary>
    private const int MaxItemsPerEvent = 50;

    public static LaunchInput Parse(ReadOnlyMemory<byte> body)
    {
        var input = Input.Parse(body);
        var requestId = input.Uuid("requestId")!;

        var items = new List<LaunchItemInput>();
        if (input.Element("items") is not { ValueKind: JsonValueKind.Array
            } array) throw Input.Invalid("items");
        foreach (var m in array.EnumerateArray())
        {
            if (m.ValueKind != JsonValueKind.Object)
                throw Input.Invalid("items");
            // Any object carrying a "kind" property is handed whole to the pizza parser, so none
            // of the product-line field checks below apply to it.
            if (m.TryGetProperty("kind", out _)) // a pizza missive
            {
                items.Add(PizzaInputs.ParseItem(m));
                continue;
            }
            string? productId = null, note = null, id = null;
            decimal? quantity = null;
            // Tracks that the key appeared at all, separately from whether its value parsed to an
            // id.
            var seenProduct = false;
            foreach (var property in m.EnumerateObject())
            {
                switch (property.Name)
                {
                    case "productId":
                        seenProduct = true;
                        productId = Input.ParseUuid(property.Value);
                        break;
                    case "quantity":
                        quantity = Input.ParseQuantity(property.Value)
                            ?? throw Input.Invalid("items");
                        break;
                    case "note":
                        note = Input.ParseNote(property.Value,
                            out var present);
                        // A "note" key whose value does not read as a note rejects the request
                        // instead of being taken as no note.
                        if (!present) throw Input.Invalid("items");
                        break;
                    case "id": // pinned line id (report op-id rewrite)
                        id = Input.ParseUuid(property.Value)
                            ?? throw Input.Invalid("items");
                        break;
                    // Unknown keys fail the whole request rather than being ignored, so a misspelt
                    // field never drops silently.
                    default:
                        throw Input.Invalid("items");
                }
            }
            // A line needs both a product id and a quantity; a note and a pinned id are optional.
            if (!seenProduct || productId is null || quantity is null)
                throw Input.Invalid("items");
            items.Add(new LaunchItemInput(productId, quantity.Value,
                note, id));
        }
        // The count is checked only after parsing, so an empty array and one with more than 50
        // entries both fail, with pizza lines counted too.
        if (items.Count is < 1 or > MaxItemsPerEvent)
            throw Input.Invalid("items");

        // Station ids are compared ordinally, exactly as they were parsed.
        var tickets = new Dictionary<string, string>(StringComparer.Ordinal);
        if (input.Element("tickets") is { } ticketsElement)
        {
            // The tickets array is held to the same 50-entry cap before any entry is read.
            if (ticketsElement.ValueKind != JsonValueKind.Array
                || ticketsElement.GetArrayLength() > MaxItemsPerEvent)
                throw Input.Invalid("tickets");
            foreach (var t in ticketsElement.EnumerateArray())
            {
                if (t.ValueKind != JsonValueKind.Object)
                    throw Input.Invalid("tickets");
                string? stationId = null, ticketId = null;
                foreach (var property in t.EnumerateObject())
                {
                    if (property.Name == "stationId")
                        stationId = Input.ParseUuid(property.Value)
                            ?? throw Input.Invalid("tickets");
                    else if (property.Name == "id")
                        ticketId = Input.ParseUuid(property.Value)
                            ?? throw Input.Invalid("tickets");
                    else throw Input.Invalid("tickets");
                }
                if (stationId is null || ticketId is null)
                    throw Input.Invalid("tickets");
                // A repeated stationId overwrites the earlier entry, so the last ticket for a
                // station wins.
                tickets[stationId] = ticketId;
            }
        }

        // The waiter may be omitted or sent as null; either way the result is null.
        var waiterId = input.Uuid("waiterId", optional: true, nullable: true);
        // Strict runs after every field has been read, so any top-level key not read above rejects
        // the body.
        input.Strict();
        return new LaunchInput(requestId, items, waiterId, tickets);
    }
}

/// <summary>The body of an <c>op.v1</c> <c>moveItem</c> — one item change
/// of the account.</summary>
/// <param name="EventId">Optional pinned event id — a PB report's
/// op-id rewrite rule carries the client's numeric id this way; a
/// replay of concluded rows audits straight under that id.</param>
/// <param name="NewItemId">Optional minted id of a split target line
/// — journaled with the event so a replay
/// rebuilds the identical item.</param>
internal sealed record MoveItemInput(string ItemId, decimal Quantity,
    string? EventId = null, string? NewItemId = null)
{
}

/// <summary>The body of an <c>op.v1</c> <c>newAccount</c> — everything
/// overridable; omitted fields keep the platform-chosen values.</summary>
internal sealed record NewAccountInput(string Id,
    int? TableNumber, int? People)
{
}
