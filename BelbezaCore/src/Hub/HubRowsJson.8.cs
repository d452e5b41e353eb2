using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Text.Json.Nodes;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using Belbeza.Core.Hub.Http;
using Belbeza.Core.Hub.Protocol;
using Belbeza.Core.Hub.Rpc;

namespace Belbeza.Core.Hub;

/// Snake_case JSON serializer context for the hub row DTOs.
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
