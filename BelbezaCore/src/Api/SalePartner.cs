using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Only Id is required; Name may be null.
/// </summary>
public sealed record SalePartner(string Id, string? Name);
