using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Item resumido para exibição — só descrição e quantidade.
/// </summary>
public sealed record SaleItemPreview(string Description, double Quantity);
