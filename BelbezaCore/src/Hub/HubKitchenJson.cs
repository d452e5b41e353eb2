using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

/// <summary>
/// Contexto source-gen de los **wire types** de la cocina del hub HTTP:
/// configuración, sectores, impresoras, pedidos, ítems, trabajos, contadores y
/// eventos (<see cref="KSettingsRow"/> … <see cref="KEventRow"/>).
/// </summary>
[JsonSerializable(typeof(KSettingsRow))]
[JsonSerializable(typeof(KSectorRow))]
[JsonSerializable(typeof(KProductSettingRow))]
[JsonSerializable(typeof(KProductSectorRow))]
[JsonSerializable(typeof(KCategorySectorRow))]
[JsonSerializable(typeof(KPrinterRow))]
[JsonSerializable(typeof(KSectorPrinterRow))]
[JsonSerializable(typeof(KOrderRow))]
[JsonSerializable(typeof(KItemRow))]
[JsonSerializable(typeof(KJobRow))]
[JsonSerializable(typeof(KCountersRow))] // contrato público de /next-number
[JsonSerializable(typeof(KEventRow))] // evento de pedido (SSE)
[JsonSourceGenerationOptions(
    PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower,
    DefaultIgnoreCondition = JsonIgnoreCondition.Never,
    NumberHandling = JsonNumberHandling.AllowReadingFromString)]
internal sealed partial class HubKitchenJson : JsonSerializerContext;
