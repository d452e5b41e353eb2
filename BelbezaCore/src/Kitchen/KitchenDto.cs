using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Kitchen;

/// <summary>
/// KitchenJson lists this record, so its int members also read from strings: "rushMins": "15"
/// becomes 15. Property names are camelCase on the wire.
/// </summary>
public sealed record KitchenSettings(
    KitchenItemActions ItemActions,
    KitchenOrderActions OrderActions,
    int AlertSoundRepeat,
    bool BriefingSound,
    string BriefingVoice,
    int RushMins,
    int CriticalMins,
    int LineControl);

/// <summary>A sector/course as listed by the board.</summary>
public sealed record KitchenSector(string Id, string Category, string Name);

/// <summary>Live kitchen board snapshot: version, server time, whether it is a
/// full or unchanged reply, the board settings, the orders and printer alerts.</summary>
public sealed record KitchenBoard(
    long Version,
    DateTimeOffset ServerTime,
    bool Full,
    bool NotModified,
    KitchenBoardSettings Settings,
    IReadOnlyList<KitchenOrder> Orders,
    IReadOnlyList<KitchenPrinterAlert>? PrinterAlerts = null);

/// <summary>Board timing settings embedded in the kitchen board.</summary>
public sealed record KitchenBoardSettings(int WarnPct, int RecallMinutes, int DefaultPrepMinutes);

/// <summary>One item's live status transition.</summary>
public sealed record KitchenItemActionInput(long OrderId, long ItemId, string Status);

/// <summary>One order's live status transition.</summary>
public sealed record KitchenOrderActionInput(long OrderId, string Status);

/// <summary>One kitchen printer: configuration plus live health.</summary>
public sealed record KitchenPrinter(
    long Id,
    string Name,
    string Brand,
    string Profile,
    string Transport,
    string? Host,
    int Port,
    int Cores,
    IReadOnlyList<KitchenPrinterSector> Sectors,
    KitchenPrinterState Status);

/// <summary>Admin sector-binding input — the printing device plus the sector/
/// course ids to bind.</summary>
public sealed record KitchenPrinterSectorsInput(string? DeviceId, IReadOnlyList<string>? Sectors);

/// <summary>
/// Both members are optional. Under the KitchenJson context, a member left null is omitted when
/// written, and a missing member reads back as null.
/// </summary>
public sealed record KitchenPrinterUpdateInput(string? Relay, KitchenTicketOpts? TicketOpts);

/// <summary>Admin network-printer input.</summary>
public sealed record KitchenNetworkPrinterInput(string? Name, string? Transport, string? Host, int? Port);

/// <summary>
/// This is the read-side counterpart of KitchenDevicePrintersInput. Here both values are always
/// present, because neither is nullable.
/// </summary>
public sealed record KitchenDevicePrintersResult(int Cores, bool AuxPrinter);

/// <summary>
/// Both members are nullable, so a missing member deserializes as null rather than as 0 or false.
/// Cores also accepts a quoted number, so "cores": "2" reads as 2.
/// </summary>
public sealed record KitchenDevicePrintersInput(int? Cores, bool? AuxPrinter);

/// <summary>Direct claim input for a cook ticket.</summary>
public sealed record KitchenClaimInput(
    int? TicketBox,
    int? LeaseMinutes,
    string? DeviceId);

/// <summary>Direct claim result — one claimed ticket with its lease.</summary>
public sealed record KitchenClaimResult(
    int TicketBox,
    string LeaseToken,
    string? ExpiresAt,
    string OutboundJson,
    IReadOnlyList<long> OrderIds,
    int? OwnerId);

/// <summary>
/// Detail is dropped from the written JSON when null, so a reader must treat a missing "detail" the
/// same as a null one.
/// </summary>
public sealed record KitchenJobStatus(string Status, string? Detail);

/// <summary>
/// Message is declared non-nullable, but the KitchenJson options do not enforce nullable
/// annotations. A body without "message" therefore deserializes with Message set to null.
/// </summary>
public sealed record KitchenFailInput(string Message);

/// <summary>Structured payload for a kitchen ticket.</summary>
public sealed record KitchenTicketPayload(
    KitchenTicketOpts? Opts,
    KitchenPizzaInfo? Pizza,
    IReadOnlyList<object?>? TicketOpts);

/// <summary>
/// Boxes and WithRemark accept numbers written as strings when read through KitchenJson.
/// </summary>
public sealed record KitchenPizzaInfo(int Boxes, int WithRemark, bool BoxRemarks);

[JsonSourceGenerationOptions(
    JsonSerializerDefaults.Web,
    NumberHandling = JsonNumberHandling.AllowReadingFromString,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
[JsonSerializable(typeof(KitchenBoard))]
[JsonSerializable(typeof(KitchenOrder))]
[JsonSerializable(typeof(KitchenSettings))]
[JsonSerializable(typeof(List<KitchenSector>))]
[JsonSerializable(typeof(KitchenItemActionInput))]
[JsonSerializable(typeof(KitchenOrderActionInput))]
[JsonSerializable(typeof(KitchenRecent))]
[JsonSerializable(typeof(KitchenReprintResult))]
[JsonSerializable(typeof(List<KitchenPrinter>))]
[JsonSerializable(typeof(KitchenPrinterSectorsInput))]
[JsonSerializable(typeof(KitchenPrinterUpdateInput))]
[JsonSerializable(typeof(KitchenNetworkPrinterInput))]
[JsonSerializable(typeof(KitchenDevicePrintersInput))]
[JsonSerializable(typeof(KitchenDevicePrintersResult))]
[JsonSerializable(typeof(KitchenClaimInput))]
[JsonSerializable(typeof(KitchenClaimResult))]
[JsonSerializable(typeof(KitchenJobStatus))]
[JsonSerializable(typeof(KitchenFailInput))]
[JsonSerializable(typeof(KitchenTicketPayload))]
[JsonSerializable(typeof(KitchenPizzaInfo))]
public sealed partial class KitchenJson : JsonSerializerContext;
