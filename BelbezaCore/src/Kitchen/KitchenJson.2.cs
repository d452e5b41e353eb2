/*
 * Defines the records a device sends to report its local printers and the result it gets back,
 * which links printers to kitchen sectors. It also holds a source-generated System.Text.Json
 * context that covers these and the other kitchen types. The context uses web defaults, so
 * property names are camelCase and reading is case-insensitive. It leaves out null properties when
 * writing and accepts numbers sent as JSON strings.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Kitchen;

/// <summary>
/// SectorIds holds the sectors this printer serves. CustomName defaults to null, and in that case
/// the context leaves it out of the written JSON.
/// </summary>
public sealed record KitchenDevicePrinterLink(
    string Id,
    string LocalKey,
    string Name,
    IReadOnlyList<string> SectorIds,
    string? CustomName = null);

/// <summary>
/// Hostname and Online are optional. When they are null they are dropped from the output, so a
/// reader cannot tell an absent value from null.
/// </summary>
public sealed record KitchenDevicePrinter(
    string LocalKey,
    string Name,
    string Kind,
    string? Address,
    string? Model,
    int PaperMm,
    string? Hostname = null,
    bool? Online = null);

public sealed record KitchenDevicePrintersInput(IReadOnlyList<KitchenDevicePrinter> Printers);

/// <summary>
/// The result pairs the linked printers with the full sector list, so the caller gets both in one
/// response.
/// </summary>
public sealed record KitchenDevicePrintersResult(
    bool SpreadAuto,
    IReadOnlyList<KitchenDevicePrinterLink> Printers,
    IReadOnlyList<KitchenSector> Sectors);

[JsonSourceGenerationOptions(JsonSerializerDefaults.Web,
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
public sealed partial class KitchenJson : JsonSerializerContext
{
}
