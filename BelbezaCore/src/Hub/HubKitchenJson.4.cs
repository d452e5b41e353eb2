using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

[JsonSourceGenerationOptions(
    PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower,
    DefaultIgnoreCondition = JsonIgnoreCondition.Never,
    NumberHandling = JsonNumberHandling.AllowReadingFromString)]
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
[JsonSerializable(typeof(KCountersRow))]
[JsonSerializable(typeof(KEventRow))]
internal sealed partial class HubKitchenJson : JsonSerializerContext;
