namespace Belbeza.Core.Hub
{
    [global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(global::System.Text.Json.JsonSerializerDefaults.Web, DefaultIgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Hub.HubReplayRequest))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Belbeza.Core.Hub.HubReplayResult))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Collections.Generic.List<global::Belbeza.Core.Hub.HubRejectedOp>))]
    public sealed partial class HubReplayJson : global::System.Text.Json.Serialization.JsonSerializerContext
    {
    }
}
