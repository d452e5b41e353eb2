using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Belbeza.Core.Cache;
using Belbeza.Core.Hosting;
using Belbeza.Core.Network;
using Belbeza.Core.Sync;

namespace Belbeza.Core.Kitchen;

public sealed class KitchenReprintResult
{
    [JsonPropertyName("ok")]
    public bool Ok { get; set; }
}
