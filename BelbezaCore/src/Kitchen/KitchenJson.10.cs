using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Kitchen;

/// <summary>
/// Source-generated JSON serializer context for the Kitchen module.
///
/// Notes:
/// - Web defaults (camelCase), nulls are skipped on write and numbers may be read from strings.
/// </summary>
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
// Dispatcher device ↔ printer pinning.
[JsonSerializable(typeof(KitchenDevicePrintersInput))]
[JsonSerializable(typeof(KitchenDevicePrintersResult))]
[JsonSerializable(typeof(KitchenClaimInput))]
[JsonSerializable(typeof(KitchenClaimResult))]
[JsonSerializable(typeof(KitchenJobStatus))]
[JsonSerializable(typeof(KitchenFailInput))]
// Image-free ticket payload.
[JsonSerializable(typeof(KitchenTicketPayload))]
[JsonSerializable(typeof(KitchenPizzaInfo))]
public sealed partial class KitchenJson : JsonSerializerContext;
