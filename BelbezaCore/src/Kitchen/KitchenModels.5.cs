/*
 * Defines immutable request and response records for kitchen operations and registers them with a
 * source-generated System.Text.Json context. The records cover printer setup, ticket claims and
 * failures, reprints, and item or order actions. The context uses Web defaults, so property names
 * are written in camelCase and matched case-insensitively on input. It also omits null properties
 * when writing and accepts numbers sent as JSON strings. A type can be serialized through
 * KitchenJson only if it, or the collection form used, is listed on that context.
 */
using System.Text.Json.Serialization;
using System.Text.Json;

namespace Belbeza.Core.Kitchen;

public sealed record KitchenSettings(string RestaurantName, string RestaurantSlug);

public sealed record KitchenPrinterUpdateInput(
    string? CustomName = null);

/// <summary>
/// Only Target is required. Kind falls back to KitchenPrinter.KindWindows when it is absent from
/// the JSON, and the other members stay null. Because the context skips nulls on write, unset
/// members such as DetectedPaperMm do not appear in serialized output. A Copies value sent as "2"
/// still parses to 2.
/// </summary>
public sealed record KitchenNetworkPrinterInput(
    string Target,
    string Kind = KitchenPrinter.KindWindows,
    string? Address = null,
    string? Model = null,
    string? Name = null,
    IReadOnlyList<string>? SectorIds = null,
    int? Copies = null,
    string? DetectedName = null,
    string? DetectedModel = null,
    int? DetectedPaperMm = null,
    string? Hostname = null);

public sealed record KitchenDevicePrintersInput(
    string DeviceId, IReadOnlyList<KitchenNetworkPrinterInput> Printers);

public sealed record KitchenDevicePrintersResult(
    int Saved, IReadOnlyList<KitchenPrinterSaved> Printers);

public sealed record KitchenClaimInput(long TicketId);

public sealed record KitchenClaimResult(string FailPolicy);

public sealed record KitchenJobStatus(long TicketId, string Status);

public sealed record KitchenFailInput(string? Error = null);

public sealed record KitchenReprintResult(int Dispatched, int Failed);

/// <summary>
/// Has the same shape as KitchenOrderActionInput but is a separate type, so each is registered on
/// the context on its own.
/// </summary>
public sealed record KitchenItemActionInput(
    string Action,
    string? Reason = null);

public sealed record KitchenOrderActionInput(
    string Action,
    string? Reason = null);

/// <summary>
/// Every member is optional, so an empty JSON object yields a payload of all nulls, which
/// serializes back to an empty object.
/// </summary>
public sealed record KitchenTicketPayload(
    int? ItemsCount = null,
    int? StrikeCount = null,
    KitchenPizzaInfo? Pizza = null);

public sealed record KitchenPizzaInfo(
    string? SectionName = null,
    int? Size = null);

// ============================================================================
//  SOURCE-GENERATED JSON CONTEXT (System.Text.Json)
// ============================================================================
//
// Generated at compile-time by the System.Text.Json source generator.

[JsonSourceGenerationOptions(
    JsonSerializerDefaults.Web,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    NumberHandling = JsonNumberHandling.AllowReadingFromString)]
[JsonSerializable(typeof(KitchenSettings))]
[JsonSerializable(typeof(List<KitchenSector>))]
[JsonSerializable(typeof(KitchenBoard))]
[JsonSerializable(typeof(KitchenOrder))]
[JsonSerializable(typeof(KitchenRecent))]
[JsonSerializable(typeof(KitchenReprintResult))]
[JsonSerializable(typeof(KitchenItemActionInput))]
[JsonSerializable(typeof(KitchenOrderActionInput))]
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
