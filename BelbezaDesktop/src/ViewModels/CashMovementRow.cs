using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Desktop.ViewModels;

/// <summary>A supply or withdrawal of the open box, as the cash page lists it.</summary>
public sealed class CashMovementRow(CashMovement movement)
{
    public CashMovement Movement { get; } = movement;

    public bool IsWithdrawal => Movement.Kind == "withdrawal";

    public string KindText => Movement.Kind switch
    {
        "supply" => "Suprimento",
        "withdrawal" => "Sangria",
        var other => other,
    };

    /// <summary>What left the drawer shows with a minus.</summary>
    public string AmountText => (IsWithdrawal ? "−" : "+") + Money.Brl(Math.Abs(Movement.AmountCents));

    public string Detail =>
        SaleListRow.At(Movement.CreatedAt, "HH:mm") + " · " + Movement.CreatedByName
        + (Movement.Note is { Length: > 0 } note ? " · " + note : "");
}
