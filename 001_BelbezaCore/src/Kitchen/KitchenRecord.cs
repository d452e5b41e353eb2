namespace Belbeza.Core.Kitchen;
public sealed record KitchenPrinterAlert(string PrinterId, string Name, int Pending, DateTimeOffset Since);
