using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>ULID da estação (só interno).</summary>
public record StationIdResult(string Id);
