using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

// Contexto JSON fortemente tipado (source generator) para as linhas de dados
// do Hub: nomes em snake_case, nada ignorado e números aceitos como string.
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower, DefaultIgnoreCondition = JsonIgnoreCondition.Never, NumberHandling = JsonNumberHandling.AllowReadingFromString)]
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
