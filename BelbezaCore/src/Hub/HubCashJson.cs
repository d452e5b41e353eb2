namespace Belbeza.Core.Hub;

using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

/// <summary>
/// Source-generated JSON context for the cash row DTOs. Snake_case names.
/// Null values are always written, so `counted_cents` serializes as explicit
/// JSON null before closure (distinct from absent key vs zero).
/// </summary>
[JsonSourceGenerationOptions(
    PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower,
    DefaultIgnoreCondition = JsonIgnoreCondition.Never)]
[JsonSerializable(typeof(CashSessionRow))]
[JsonSerializable(typeof(CashMovementRow))]
[JsonSerializable(typeof(CashClosureRow))]
[JsonSerializable(typeof(CashSaleRow))]
internal sealed partial class HubCashJson : JsonSerializerContext
{
}
