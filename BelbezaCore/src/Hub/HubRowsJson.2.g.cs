using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub
{
    [JsonSourceGenerationOptions(
        PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower,
        DefaultIgnoreCondition = JsonIgnoreCondition.Never,
        NumberHandling = JsonNumberHandling.AllowReadingFromString)]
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
    internal sealed partial class HubRowsJson : JsonSerializerContext
    {
    }
}
