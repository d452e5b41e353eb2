using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Fotos do cache (TTL 30 dias servidor) com a URL original e a caudal
/// (Quick blur-hash, Width/Height — espelhados no cache).</summary>
public sealed record ThumbResult(string Url, string Blurry, byte[] Bytes, int Width, int Height);
