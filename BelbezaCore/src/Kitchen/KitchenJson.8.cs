using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Kitchen;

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
public sealed partial class KitchenJson : JsonSerializerContext;
