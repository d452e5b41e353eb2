namespace Belbeza.Core.Kitchen;

using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

// Serialization context do subsistema de cozinha — camelCase (JsonSerializerDefaults.Web), números aceitos como
// string na leitura e campos null omitidos na escrita (DefaultIgnoreCondition.WhenWritingNull).
[JsonSourceGenerationOptions(JsonSerializerDefaults.Web, NumberHandling = JsonNumberHandling.AllowReadingFromString, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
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
