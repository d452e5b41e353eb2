using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Kitchen;

// All DTOs are flat "read models" — they deliberately don't reference OrderCore so
// the kitchen layer is self-contained and never accidentally mutates a live order
// through a side route. Only the command inputs below ever touch real API calls.

public sealed record KitchenSettings(
    bool Enabled,
    int DefaultCookMinutes,
    int PrintDelayMinutes,
    int WarnOffsetMinutes,
    int RecentWindowMinutes,
    IReadOnlyList<KitchenSector> Sectors);

public sealed record KitchenSector(
    string Id, string Name, string Color, string[] ItemUuids, string Route);

/// <summary>
/// With WhenWritingNull, only null members are dropped on output; empty lists are still written as
/// [], so clients must not read a missing list as empty.
/// </summary>
public sealed record KitchenBoard(
    IReadOnlyList<KitchenOrder> Pending,
    IReadOnlyList<KitchenOrder> LateOrSoon,
    int UpdatedAt);

public sealed record KitchenOrder(
    string Id,
    int Number,
    string BusinessDate,
    string Source,
    string Label,
    int? AccountNumber,
    string? WaiterName,
    DateTimeOffset CreatedAt,
    DateTimeOffset DueAt,
    int PrepMinutes,
    string Status, // active | paused | ready | done | canceled
    DateTimeOffset? DoneAt,
    bool Canceled,
    bool Active,
    long Version,
    IReadOnlyList<KitchenItem> Items);

/// <summary>
/// Null GroupLine, SaleUuid, ItemUuid, CategoryName and Pizza are omitted from the JSON, so clients
/// must treat an absent key as null.
/// </summary>
public sealed record KitchenItem(
    string Lk,
    string? GroupLine,
    string? SaleUuid,
    string? ItemUuid,
    string Name,
    string Type,
    string? CategoryName,
    double Quantity,
    int CookMinutes,
    string Status, // active | paused | ready
    bool IsCustom,
    KitchenPizzaInfo? Pizza);

/// <summary>
/// FractionIndex and Fraction may be null and are then left out of the JSON, so a change or flavor
/// can arrive without any fraction.
/// </summary>
public sealed record KitchenPizzaInfo(IReadOnlyList<KitchenPizzaChange> Changes, IReadOnlyList<KitchenPizzaFlavor> Flavors);
public sealed record KitchenPizzaChange(int? FractionIndex, string? Name);
public sealed record KitchenPizzaFlavor(string? Name, string? Fraction);

public sealed record KitchenRecent(IReadOnlyList<KitchenOrder> Orders, int UpdatedAt);
public sealed record KitchenReprintResult(string EventId, string Queued);

// Input types the WebUI JSON deserializer fills from the request body.
public sealed class KitchenItemActionInput
{
    /// <summary>
    /// All four fields are optional at binding time; which combination identifies the item is
    /// decided by the handler, not by this shape.
    /// </summary>
    public string? Lk { get; init; }
    public string? GroupLine { get; init; }
    public string? SaleUuid { get; init; }
    public string? ItemUuids { get; init; }
}
// Printer bundle from the kitchen service. The kitchen plugin removed its own printer
// store and reuses the POS ones — `Sectors` here is the POS station assignment per
// printer, used to show/edit it in the UI. `Default` printers vanish from the list.
public sealed record KitchenPrinter(
    string Number,
    string Name,
    string? Alias,
    string? Type,
    string? Connection, // tcp | usb | null
    string? Address,
    int Port,
    int? PosId,
    IReadOnlyList<string> Sectors);
public sealed class KitchenPrinterSectorsInput
{
    public string? Number { get; init; }
    /// <summary>
    /// SectorIds arrives as one string rather than a list, and an empty or absent value binds to
    /// null here.
    /// </summary>
    public string? SectorIds { get; init; }
}
public sealed class KitchenPrinterUpdateInput
{
    public string? Number { get; init; }
    public string? Name { get; init; }
    public string? Alias { get; init; }
    public string? Type { get; init; }
    public string? Connection { get; init; }
    public string? Address { get; init; }
    /// <summary>
    /// Port and PosId are strings here, so a JSON number sent for them fails to bind; the
    /// source-generated context reads strings into numeric members only, not numbers into string
    /// ones.
    /// </summary>
    public string? Port { get; init; }
    public string? PosId { get; init; }
}
public sealed class KitchenNetworkPrinterInput
{
    public string? Number { get; init; } // empty = create, else update
    public string? Address { get; init; }
    public string? Port { get; init; }
    public string? Name { get; init; }
}

// Explicit attribution for API-created external orders: the printing device is stated in the
// request body rather than identified from the connection. An absent deviceNumber or printers
// list leaves that attribution uncommitted until a kitchen client commits; an empty printers list
// is explicit and means "print on no printer".
public sealed record KitchenDevicePrintersResult(IReadOnlyList<int> Printers);

// Kitchen print job (service → client). print_template entries may carry a
// "GROUP:<number>" marker entry — the group's items follow it until the next marker.
public sealed record KitchenClaimInput(
    string? DeviceKey, string? DeviceName, string? Version, int LeaseSeconds);
/// <summary>
/// Secret is omitted entirely when null instead of being sent as an empty value.
/// </summary>
public sealed record KitchenClaimResult(
    string JobId, string EventId, int Sequence,
    int JobTimeoutSeconds, IReadOnlyList<int> TargetPrinter,
    KitchenTicketPayload TicketPayload, string? Secret);
/// <summary>
/// CompletenessHash is nullable and disappears from the output when unset.
/// </summary>
public sealed record KitchenJobStatus(
    string JobId, string Status,
    int JobTimeoutSeconds, int CompleteGraceSeconds, int CompleteWaitSeconds,
    string? CompletenessHash);
public sealed record KitchenFailInput(string? Reason);

/// <summary>
/// Values inside the inner dictionary are object?, so their shape is decided at runtime rather than
/// by this context.
/// </summary>
public sealed record KitchenTicketPayload(
    string EventId, int Sequence, string EventKind,
    IReadOnlyList<int> TargetPrinter, IReadOnlyDictionary<string, object?> TicketPayload);
