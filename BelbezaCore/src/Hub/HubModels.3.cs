/*
 * Plain data classes hold hub records and carry no logic. Account-scoped rows (items, item events,
 * deposits, allocations, orders, payments, tickets, settings) share an Id, an Account number, a
 * nullable CloudUpdatedAt and an Extra dictionary. Area-scoped rows (areas, stations, routes,
 * linked tables, comandeira records) are keyed by an AreaCode string instead. The HubRowsJson
 * context serializes these types with snake_case names, writes null properties instead of skipping
 * them, and accepts numbers sent as JSON strings, so "42" fills an int property.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

/// <summary>
/// The timestamps are plain longs and are never compared or converted here, so any expiry check has
/// to happen where the session is used.
/// </summary>
public sealed class HubSession
{
    public int AccountNumber { get; set; }
    /// <summary>
    /// The null! initializer only quiets nullable warnings, so these strings are null until they
    /// are set. UserAgent and RemoteAddress start as empty strings instead.
    /// </summary>
    public string SessionId { get; set; } = null!;
    public string PiId { get; set; } = null!;
    public string PosId { get; set; } = null!;
    public string AreaCode { get; set; } = null!;
    public long ExpiresAt { get; set; }
    public long CreatedAt { get; set; }
    public long LastSeen { get; set; }
    public string UserAgent { get; set; } = "";
    public string RemoteAddress { get; set; } = "";
}

/// <summary>
/// Time, DateTime and Code stay unparsed strings. A field that is absent or null stays null instead
/// of taking a default.
/// </summary>
public sealed class ItemRow
{
    public long Id { get; set; }
    public int Account { get; set; }
    public int ItemNumber { get; set; }
    public int Ticket { get; set; }
    public int? Station { get; set; }
    public string? Time { get; set; }
    public string? Code { get; set; }
    public int? Qty { get; set; }
    /// <summary>
    /// The value is a whole number of cents in an int, so it tops out at 2,147,483,647 cents, which
    /// is 21,474,836.47.
    /// </summary>
    public int? AmountCents { get; set; }
    public int? Tab { get; set; }
    public string? DateTime { get; set; }
    public int? CostPrice { get; set; }
    /// <summary>
    /// Under the snake_case policy this field is named "cloud_updated_at" in JSON. A null is
    /// written out as null rather than left out.
    /// </summary>
    public long? CloudUpdatedAt { get; set; }
    /// <summary>
    /// Extra starts as an empty dictionary, so callers can add to it without checking for null. It
    /// carries no extension-data attribute, so it round-trips as an ordinary "extra" object and
    /// does not collect unknown keys.
    /// </summary>
    public Dictionary<string, JsonElement> Extra { get; set; } = new();
}

public sealed class ItemEventRow
{
    public long Id { get; set; }
    public int Account { get; set; }
    public int ItemNumber { get; set; }
    public string Event { get; set; } = null!;
    public int Operator { get; set; }
    public int Qty { get; set; }
    public int? Station { get; set; }
    public string? Time { get; set; }
    public string? Date { get; set; }
    public string? Dt { get; set; }
    public long? CloudUpdatedAt { get; set; }
    public Dictionary<string, JsonElement> Extra { get; set; } = new();
}

public sealed class DepositRow
{
    public long Id { get; set; }
    public int Account { get; set; }
    public int DepositNumber { get; set; }
    public int? Total { get; set; }
    public string? Time { get; set; }
    public string? Pay { get; set; }
    public int? Station { get; set; }
    public int Ticket { get; set; }
    public long? CloudUpdatedAt { get; set; }
    public Dictionary<string, JsonElement> Extra { get; set; } = new();
}

public sealed class AllocationRow
{
    public long Id { get; set; }
    public int Account { get; set; }
    public int ItemNumber { get; set; }
    public int DepositNumber { get; set; }
    public int? Ticket { get; set; }
    /// <summary>
    /// Unlike the string dates on the other rows, DepositDate is held as a nullable int.
    /// </summary>
    public int? DepositDate { get; set; }
    public int Amount { get; set; }
    public long? CloudUpdatedAt { get; set; }
    public Dictionary<string, JsonElement> Extra { get; set; } = new();
}

public sealed class OrderRow
{
    public long Id { get; set; }
    public int Account { get; set; }
    public int OrderNumber { get; set; }
    public int ItemNumber { get; set; }
    public int Ticket { get; set; }
    public int Station { get; set; }
    public int Cupom { get; set; }
    public int AssemblyCode { get; set; }
    public int? Obs { get; set; }
    public int State { get; set; }
    public string? SendTime { get; set; }
    public string? ReadyTime { get; set; }
    public string? Date { get; set; }
    public long? CloudUpdatedAt { get; set; }
    public Dictionary<string, JsonElement> Extra { get; set; } = new();
}

public sealed class PaymentRow
{
    public long Id { get; set; }
    public int Account { get; set; }
    public int Deposit { get; set; }
    public int Operator { get; set; }
    public string? Time { get; set; }
    public int Ticket { get; set; }
    public int? Pdv { get; set; }
    public string? Pay { get; set; }
    public string? Exty { get; set; }
    /// <summary>
    /// TotalPay is text, not a number, so it cannot be summed without parsing it first.
    /// </summary>
    public string? TotalPay { get; set; }
    public string? Obs { get; set; }
    public int? ChequeEmitido { get; set; }
    public long? CloudUpdatedAt { get; set; }
    public Dictionary<string, JsonElement> Extra { get; set; } = new();
}

public sealed class TicketRow
{
    public long Id { get; set; }
    public int Account { get; set; }
    public int TicketNumber { get; set; }
    public int? Tab { get; set; }
    public int? TableNumber { get; set; }
    public string? OpenTime { get; set; }
    public string? CloseTime { get; set; }
    public string? Dt { get; set; }
    public int Operator { get; set; }
    public int? CouvertQty { get; set; }
    public string? Obs { get; set; }
    public int? Option { get; set; }
    public int? Ic { get; set; }
    public int? Total { get; set; }
    public long? CloudUpdatedAt { get; set; }
    public Dictionary<string, JsonElement> Extra { get; set; } = new();
}

public sealed class SettingsRow
{
    public long Id { get; set; }
    public int Account { get; set; }
    public string? FileCode { get; set; }
    public string? Shift { get; set; }
    public string? Day { get; set; }
    public string? Date { get; set; }
    public string? DateTime { get; set; }
    public string? Format { get; set; }
    public string? SaleType { get; set; }
    public string? OpenCash { get; set; }
    /// <summary>
    /// Counter is not nullable, so a missing "counter" key leaves it at 0.
    /// </summary>
    public long Counter { get; set; }
    public long? CloudUpdatedAt { get; set; }
    public Dictionary<string, JsonElement> Extra { get; set; } = new();
}

/// <summary>
/// AreaRow has no Id, and its UpdatedAt is required, unlike the nullable CloudUpdatedAt on the
/// account rows.
/// </summary>
public sealed class AreaRow
{
    public string AreaCode { get; set; } = null!;
    public string? Label { get; set; }
    public int SortOrder { get; set; }
    public long UpdatedAt { get; set; }
}

public sealed class StationRow
{
    public long Id { get; set; }
    public string AreaCode { get; set; } = null!;
    public int StationNumber { get; set; }
    public string Name { get; set; } = null!;
    /// <summary>
    /// Only a hash of the key is held here. In JSON the property is named "api_key_hash".
    /// </summary>
    public string ApiKeyHash { get; set; } = null!;
    /// <summary>
    /// Active is stored as an int, not a bool.
    /// </summary>
    public int Active { get; set; }
    public long CreatedAt { get; set; }
    public long? LastSeen { get; set; }
}

public sealed class StationRouteRow
{
    public long Id { get; set; }
    public string AreaCode { get; set; } = null!;
    public string? LogTable { get; set; }
    public string? CodeMask { get; set; }
    public int StationNumber { get; set; }
}

public sealed class LinkedTableRow
{
    public long Id { get; set; }
    public string AreaCode { get; set; } = null!;
    public string Tabla { get; set; } = null!;
    public int Codigo { get; set; }
    public string Descripcion { get; set; } = null!;
    public int? Impresora { get; set; }
    public int? Posicion { get; set; }
    public int? Puerto { get; set; }
    public string? Codigo2 { get; set; }
}

public sealed class ComandeiraRow
{
    public long Id { get; set; }
    public string AreaCode { get; set; } = null!;
    public int Ticket { get; set; }
    public int? Table { get; set; }
    public int? TableIdx { get; set; }
    /// <summary>
    /// Header, Status and PrintSlot start at 1, so new rows and JSON that leaves out these keys
    /// both end up with 1 rather than 0.
    /// </summary>
    public int Header { get; set; } = 1;
    public int Status { get; set; } = 1;
    public int PrintSlot { get; set; } = 1;
    public string? Time { get; set; }
    public string? Date { get; set; }
    public string? Dt { get; set; }
    public int? Waiter { get; set; }
}

public sealed class ComandeiraTicketRow
{
    public long Id { get; set; }
    public string AreaCode { get; set; } = null!;
    public int Ticket { get; set; }
    public int? Waiter { get; set; }
    /// <summary>
    /// State has no initializer, so it defaults to 0, unlike the fields that start at 1 on
    /// ComandeiraRow.
    /// </summary>
    public int State { get; set; }
    public int? Total { get; set; }
    public string? Time { get; set; }
    public long? CloudUpdatedAt { get; set; }
}
