using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

/// <summary>
/// Contexto de serializacao JSON gerado em tempo de compilacao pros snapshots
/// por id do HubRow (HubState.cs). Propriedades em snake_case
/// (PropertyNamingPolicy), sem ignorar valores default, e numeros aceitos
/// tambem quando vierem como string.
/// </summary>
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower,
    DefaultIgnoreCondition = JsonIgnoreCondition.Never,
    NumberHandling = JsonNumberHandling.AllowReadingFromString)]
// HubRow (os snapshots por id: settings, ordens, contas, estacoes, areas, comandeiras, …).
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
