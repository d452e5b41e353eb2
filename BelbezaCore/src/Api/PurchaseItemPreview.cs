using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Quantity is a double, so fractional amounts such as 1.5 fit.
/// </summary>
public sealed record PurchaseItemPreview(string Description, double Quantity);
