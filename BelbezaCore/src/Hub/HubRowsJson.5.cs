using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

/// <summary>
/// Source-gen context cobrindo só os records REST do hub.
/// Kept separado de HubSyncContracts.TabletJson pra isolar os dois mundos
/// (wire format JSONL/TCP estável vs shape REST snake_case evolutivo).
///
/// Adicione um [JsonSerializable] aqui sempre que um record novo entrar na
/// API — AOT não tem reflection fallback.
/// </summary>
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
internal sealed partial class HubRowsJson : JsonSerializerContext { }
