namespace Belbeza.Core.Kitchen.Network
{
    /// <summary>
    /// Source-generated JSON metadata for the list of network printers.
    /// </summary>
    [global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(global::System.Text.Json.JsonSerializerDefaults.Web, DefaultIgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Collections.Generic.List<global::Belbeza.Core.Kitchen.Network.NetPrinterEntry>))]
    internal sealed partial class NetPrinterJson : global::System.Text.Json.Serialization.JsonSerializerContext
    {
    }
}
