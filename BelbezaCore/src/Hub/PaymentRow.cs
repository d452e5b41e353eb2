using System.Text.Json.Nodes;

namespace Belbeza.Core.Hub;

/// <summary>One payment line of an order; a deposit already paid enters as a line of its own.</summary>
public sealed class PaymentRow
{
    public string OrderId { get; set; } = "";
    public int Line { get; set; }
    public string Method { get; set; } = "";
    public long AmountCents { get; set; }
    public string? DepositId { get; set; }
    public long? ReceivedCents { get; set; }
    public long? ChangeCents { get; set; }
    public string? PaymentMethodId { get; set; }
    public string? MethodName { get; set; }
}
