using System.Globalization;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Desktop.ViewModels;

/// <summary>An open table in the pizza-side picker — its number, the customer,
/// and what it owes. Clicking it opens that table's account.</summary>
public sealed record PizzaTableOption(TableSummary S, IRelayCommand Pick)
{
    public string Number => S.TableNumber.ToString(CultureInfo.InvariantCulture);
    /// <summary>
    /// A null or empty customer name drops the separator and shows only the waiter.
    /// </summary>
    public string Detail => S.CustomerName is { Length: > 0 } c ? $"{c} · {S.WaiterName}" : S.WaiterName;
    /// <summary>
    /// Any DueCents of zero or below shows "sem itens" rather than an amount, so a table with
    /// nothing owed never displays a currency value.
    /// </summary>
    public string Due => S.DueCents > 0 ? Money.Brl(S.DueCents) : "sem itens";
}
