/*
 * Lists four cash operations: open, supply, withdrawal and close.
 */
namespace Belbeza.Desktop.ViewModels;

public enum CashAction
{
    Open,
    Supply,
    Withdrawal,
    Close,
}
