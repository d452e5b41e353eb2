using System.Text.Json;

namespace Belbeza.Core.Api;

/// <summary>
/// Id is a string here, not an int as in the other contracts.
/// </summary>
public record ProductSyncCategory(string Id, string? Name, int Position);
