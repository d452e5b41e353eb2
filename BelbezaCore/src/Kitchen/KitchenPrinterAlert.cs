using System.Text.Json.Serialization;
using System.Text.Json;

namespace Belbeza.Core.Kitchen;

/// <summary>Impresora con trabajos pendientes en la cola desde <c>Since</c>, para los avisos de estado.</summary>
public sealed record KitchenPrinterAlert(string PrinterId, string Name, int Pending, DateTimeOffset Since);
