using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Belbeza.Core.Hub
{
    /// <summary>
    /// Mobil Hub — DTO tipleri için AOT-safe contract bağlayıcı.
    ///
    /// Neden context? Android trim + PublishAot ile release build'inde reflection-based
    /// JsonSerializer.Deserialize&lt;class&gt;() sessizce başarısız olur ("Cannot find metadata
    /// for Belbeza.Core.Hub.HubPing"). Her Hub DTO'sunu burada tip-başına kaydediyoruz ki
    /// generator derleme zamanında serializer üretsin; reflection fallback'i olmasın.
    ///
    /// DefaultIgnoreCondition.WhenWritingNull: null alanlar payload'a yazılmaz — hem daha küçük
    /// paket, hem de sunucu tarafı enum/"required" sorunlarını gizlemez.
    /// </summary>
    [JsonSourceGenerationOptions(JsonSerializerDefaults.Web,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonSerializable(typeof(HubRoster))]
    [JsonSerializable(typeof(HubCashSnapshot))]
    [JsonSerializable(typeof(HubHeartbeat))]
    [JsonSerializable(typeof(HubHeartbeatResult))]
    [JsonSerializable(typeof(HubInfoResult))]
    [JsonSerializable(typeof(HubLoginInput))]
    [JsonSerializable(typeof(HubLoginResult))]
    [JsonSerializable(typeof(HubMe))]
    [JsonSerializable(typeof(HubPing))]
    [JsonSerializable(typeof(HubError))]
    [JsonSerializable(typeof(HubBeaconMessage))]
    [JsonSerializable(typeof(System.Text.Json.JsonElement))]
    public sealed partial class HubJson : JsonSerializerContext { }
}
