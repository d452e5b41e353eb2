/*
 * Loads a sales report for the chosen period from the API and turns it into display rows: daily
 * revenue bars and rankings for products, sellers and payment methods. Activating the screen or
 * changing Period calls LoadAsync. LoadAsync works out the date range from São Paulo's today,
 * fetches /reports/sales, stores Report and refills the four collections through Fill. The summary
 * texts are computed from Report and show a dash while there is none. API failures set Error
 * instead of propagating.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>Uma linha de ranking (produto, vendedor, forma de pagamento).</summary>
public sealed record RankRow(string Label, string Detail, string Value, double Share);

public sealed partial class ReportsViewModel : ObservableObject, IActivatable
{
    private readonly AppServices s;
    public ObservableCollection<DayBar> Bars { get; } = [];
    public ObservableCollection<RankRow> Products { get; } = [];
    public ObservableCollection<RankRow> Sellers { get; } = [];
    public ObservableCollection<RankRow> Methods { get; } = [];

    /// <summary>
    /// Recognised values are "today", "7", "month" and "lastmonth"; anything else, including the
    /// default "30", means the last 30 days.
    /// </summary>
    [ObservableProperty]
    private string period = "30";

    [ObservableProperty]
    public partial SalesReport? Report { get; private set; }

    [ObservableProperty]
    public partial string? Error { get; private set; }

    public string Revenue => Report is { } r ? Money.Brl(r.Summary.RevenueCents) : "—";
    public string Orders => Report is { } r ? r.Summary.Orders.ToString(System.Globalization.CultureInfo.InvariantCulture) : "—";
    public string Ticket => Report?.Summary.AverageTicketCents is { } t ? Money.Brl(t) : "—";
    public string Discounts => Report is { } r ? Money.Brl(r.Summary.DiscountCents) : "—";
    public bool HasCanceled => Report?.Summary.Canceled > 0;
    public string Canceled => Report is { } r ? $"{r.Summary.Canceled} · {Money.Brl(r.Summary.CanceledCents)}" : "—";
    public string RangeText => Report is { } r ? Docs.IsoToBr(r.From) + " a " + Docs.IsoToBr(r.To) : "";

    public ReportsViewModel(AppServices s)
    {
        this.s = s;
    }

    public void Activated() => LoadAsync();

    partial void OnPeriodChanged(string value) => LoadAsync();

    /// <summary>O intervalo das opções rápidas, resolvido no "hoje" de São Paulo.</summary>
    private (DateOnly From, DateOnly To) Range()
    {
        var today = Payments.TodaySp();
        var monthStart = new DateOnly(today.Year, today.Month, 1);
        // Both ends are inclusive, so "7" gives today minus 6 through today, seven days.
        // "lastmonth" runs from the first day of the previous month to the day before this month's
        // first.
        return Period switch
        {
            "today" => (today, today),
            "7" => (today.AddDays(-6), today),
            "month" => (monthStart, today),
            "lastmonth" => (monthStart.AddMonths(-1), monthStart.AddDays(-1)),
            _ => (today.AddDays(-29), today)
        };
    }

    [RelayCommand]
    private async Task LoadAsync()
    {
        var (from, to) = Range();
        try
        {
            var r = await s.Api.GetAsync(
                "/reports/sales" + BelbezaApi.Query(("from", Docs.ToIso(from)), ("to", Docs.ToIso(to))),
                BelbezaJson.Default.SalesReport);
            Report = r;
            Error = null;
            Fill(r);
        }
        catch (ApiException e)
        {
            // A message from Denied.Of comes first; otherwise an offline notice or the exception's
            // own message is shown. Report and the lists keep whatever they held before.
            Error = Denied.Of(s, e, Route.Reports) ?? (e.Offline ? "Sem internet: os relatórios aparecem quando a conexão voltar." : e.Message);
        }
        // An empty property name notifies every property, so the computed summary texts refresh
        // after success and after failure.
        OnPropertyChanged(string.Empty);
    }

    private void Fill(SalesReport r)
    {
        Bars.Clear();
        var byDay = r.ByDay ?? [];
        // The floor of 1 avoids dividing by zero in the height formula when every day has zero
        // revenue.
        var max = Math.Max(1, byDay.Count == 0 ? 1 : byDay.Max(d => d.RevenueCents));
        for (var i = 0; i < byDay.Count; i++)
        {
            var d = byDay[i];
            var day = Docs.IsoToBr(d.Day)[..5];
            // Com muitas barras, o dia de todas fica ilegível: uma a cada tantas e a última bastam.
            var every = Math.Max(1, byDay.Count / 5);
            // With 20 days, every is 4, so days 0, 4, 8, 12 and 16 get labels, plus the last one,
            // 19; eight days or fewer are all labelled.
            var axis = byDay.Count <= 8 || i % every == 0 || i == byDay.Count - 1;
            // Height scales to 160 against the best day, with a minimum of 4 for any nonzero day:
            // a max of 50000 and a day of 1000 gives 3.2, shown as 4.
            Bars.Add(new DayBar(
                axis ? day : "",
                $"{day}: {Money.Brl(d.RevenueCents)} · {d.Orders} pedido(s)",
                d.RevenueCents == 0 ? 0 : Math.Max(4, 160.0 * d.RevenueCents / max),
                i == byDay.Count - 1));
        }

        // Product and seller shares are measured against the summary revenue, floored at 1, so
        // they need not add up to 1.
        var total = Math.Max(1, r.Summary.RevenueCents);
        Products.Clear();
        foreach (var p in r.TopProducts ?? [])
            Products.Add(new RankRow(p.Description, StockText.Qty(p.Quantity) + " un.", Money.Brl(p.RevenueCents),
                (double)p.RevenueCents / total));
        Sellers.Clear();
        foreach (var p in r.BySeller ?? [])
            Sellers.Add(new RankRow(p.SellerName ?? "—", $"{p.Orders} pedido(s)", Money.Brl(p.RevenueCents),
                (double)p.RevenueCents / total));
        Methods.Clear();
        // Method shares use the sum of the method amounts instead, so together they make up the
        // whole.
        var methodTotal = Math.Max(1, (r.ByMethod ?? []).Sum(m => m.AmountCents));
        foreach (var m in r.ByMethod ?? [])
            Methods.Add(new RankRow(m.Label, $"{m.Payments} pagamento(s)", Money.Brl(m.AmountCents),
                (double)m.AmountCents / methodTotal));
    }
}
