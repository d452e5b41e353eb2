using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

// Row shapes exchanged with the hub. snake_case on the wire,
// PascalCase in code. JsonIgnoreCondition.Never keeps null columns in the
// payload.
[JsonSourceGenerationOptions(
    PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower,
    DefaultIgnoreCondition = JsonIgnoreCondition.Never,
    NumberHandling = JsonNumberHandling.AllowReadingFromString
)]
[JsonSerializable(typeof(AccountRow))]
[JsonSerializable(typeof(ItemRow))]
[JsonSerializable(typeof(ItemEventRow))]
[JsonSerializable(typeof(DepositRow))]
[JsonSerializable(typeof(AllocationRow))]
[JsonSerializable(typeof(OrderRow))]
[JsonSerializable(typeof(PaymentRow))]
[JsonSerializable(typeof(TicketRow))]
[JsonSerializable(typeof(SettingsRow))]
[JsonSerializable(typeof(CountersRow))]
[JsonSerializable(typeof(AreaRow))]
[JsonSerializable(typeof(StationRow))]
[JsonSerializable(typeof(StationRouteRow))]
[JsonSerializable(typeof(LinkedTableRow))]
[JsonSerializable(typeof(ComandeiraRow))]
[JsonSerializable(typeof(ComandeiraTicketRow))]
internal sealed partial class HubRowsJson : JsonSerializerContext;
