using System.Collections.ObjectModel;
using System.Globalization;
using CommunityToolkit.Mvvm;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;
using Belbeza.Desktop.Views;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// Inicio: os numeros do dia e do mes, o plano, o grafico e os ultimos pedidos.
///
/// Vem do painel web (/dashboard): o PDV nao calcula nada disso, so mostra.
/// </summary>
public sealed partial class HomeViewModel : ObservableObject, IActivatable, IDisposable
{
    /// <summary>
    /// Services are shared with the rest of the app; this view model subscribes to CatalogSynced,
    /// so Dispose must run to drop the handler.
    /// </summary>
    private readonly AppServices s;

    public HomeViewModel(AppServices services, ShellViewModel shell)
    {
        s = services; Shell = shell;
        s.CatalogSynced += OnCatalogSynced;
    }

    /// <summary>
    /// async void because it is an event handler: an exception from CountAsync here is not observed
    /// by any caller.
    /// </summary>
    private async void OnCatalogSynced(object? sender, EventArgs e) =>
        LocalProducts = await s.Products.CountAsync();

    public void Dispose() => s.CatalogSynced -= OnCatalogSynced;
    public ShellViewModel Shell { get; }
    public ObservableCollection<DayBar> Bars { get; } = [];
    public ObservableCollection<RecentRow> Recent { get; } = [];

    /// <summary>Quem pode abrir a venda: esta aba so aparece para isso.</summary>
    public bool CanPdv => Shell.CanOpen(Route.Pdv);
    /// <summary>Quem abre gaveta e faz Suprimento/Sangria: so aparece para isso.</summary>
    public bool CanCash => Shell.CanOpen(Route.Cash);

    [ObservableProperty] public partial DashboardData? Data { get; private set; }
    [ObservableProperty] public partial string? Error { get; private set; }
    [ObservableProperty] public partial int LocalProducts { get; private set; }

    /// <summary>"Olá, " e o primeiro nome do usuario que entrou.</summary>
    public string Greeting => "Olá, " + (s.Me?.User.Name ?? "").Split(' ')[0];

    /// <summary>O cabecalho da loja.</summary>
    public string Company => s.Me?.CompanyName ?? s.Identity.CompanyName ?? "";

    /// <summary>
    /// "—" marks "not loaded yet" so a zero total is never shown before the dashboard answers.
    /// </summary>
    public string TodaySales => Data is null ? "—" : Money.Brl(Data.Today.SalesCents);
    public string TodayOrders => Data is null ? "" : Orders(Data.Today.Orders);
    public string MonthSales => Data is null ? "—" : Money.Brl(Data.Month.SalesCents);

    public string MonthOrders =>
        Data is null ? "" : Orders(Data.Month.Orders)
            + (Data.Month.AverageTicketCents is { } t ? " · ticket " + Money.Brl(t) : "");

    /// <summary>
    /// Plan ids other than "reseller" are shown upper-cased, e.g. "basic" becomes "Plano BASIC".
    /// </summary>
    public string PlanName =>
        Data is null ? "Plano" :
        Data.Plan.Id == "reseller" ? "Licença da revenda" : "Plano " + Data.Plan.Id.ToUpperInvariant();

    /// <summary>
    /// No monthly limit means the plan is unlimited; with no data yet the line stays empty.
    /// </summary>
    public string PlanUsage =>
        Data?.Plan.MonthlyOrderLimit is { } limit ? $"{Data.Plan.OrdersThisMonth} de {limit} pedidos" :
        Data is null ? "" : "Vendas ilimitadas";

    /// <summary>
    /// Capped at 1 so a store past its limit shows a full bar, e.g. 120 of 100 orders gives 1, not
    /// 1.2; a zero limit gives 0 instead of dividing by zero.
    /// </summary>
    public double PlanProgress =>
        Data?.Plan.MonthlyOrderLimit is { } limit and > 0
            ? Math.Min(1, (double)Data.Plan.OrdersThisMonth / limit) : 0;

    /// <summary>Totals of the last day in the chart.</summary>
    public string ChartTitle => Data?.Daily is { Count: > 0 } d && d[^1] is { } last
        ? $"{DayLabel(last.Day)}: {Money.Brl(last.SalesCents)} · {Orders(last.Orders)}" : "";

    private static string Orders(int n) => n == 1 ? "1 pedido" : $"{n} pedidos";

    // DashboardDay.Day is a date without time: formatting it as a UTC-local DateTime would
    // show the day before in stores west of Greenwich.
    private static string DayLabel(string ymd) =>
        DateOnly.TryParseExact(ymd, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
            ? d.ToString("dd/MM", CultureInfo.InvariantCulture) : ymd;

    /// <summary>
    /// CanPdv and CanCash are raised again on every visit because the logged-in user may have
    /// changed since the last one.
    /// </summary>
    public void Activated()
    {
        OnPropertyChanged(nameof(CanPdv));
        OnPropertyChanged(nameof(CanCash));
        _ = LoadAsync();
    }

    [RelayCommand]
    private async Task LoadAsync()
    {
        // The local product count is read before the API call so it still updates when the request
        // fails offline.
        LocalProducts = await s.Products.CountAsync();
        try
        {
            Data = await s.Api.GetAsync<DashboardData>("/dashboard", BelbezaJson.Default.DashboardData);
            Error = null;
        }
        catch (ApiException ex)
        {
            Error = ex.Offline ? "Sem internet: os números aparecem quando a conexão voltar. As vendas continuam funcionando."
                  : ex.Forbidden ? Sections.DeniedText(Route.Home)
                  : ex.Message;
            // On failure the previous Data, Bars and Recent stay on screen untouched; only Error
            // changes.
            return;
        }

        // Bars share one scale; today's column is flagged so it can stand out.
        long max = Math.Max(1, Data.Daily.Count == 0 ? 1 : Data.Daily.Max(d => d.SalesCents));
        // Bar heights are scaled to the busiest day at 150 units; a nonzero day gets at least 4 so
        // it stays visible, e.g. max 10000 cents and a day of 100 gives 1.5, raised to 4.
        Bars.Clear();
        for (int i = 0; i < Data.Daily.Count; i++)
        {
            var d = Data.Daily[i];
            Bars.Add(new DayBar(
                // Every 15th day plus today: 30 labels would just be mud on the axis.
                i % 15 == 0 || i == Data.Daily.Count - 1 ? DayLabel(d.Day) : "",
                $"{DayLabel(d.Day)}: {Money.Brl(d.SalesCents)} · {Orders(d.Orders)}",
                d.SalesCents == 0 ? 0 : Math.Max(4, 150.0 * d.SalesCents / max),
                i == Data.Daily.Count - 1));
        }

        Recent.Clear();
        foreach (var r in Data.Recent)
        {
            // Timestamps with no readable value show an empty time rather than failing the whole
            // list.
            string when = DateTimeOffset.TryParse(r.CreatedAt, CultureInfo.InvariantCulture,
                DateTimeStyles.None, out var at)
                ? TimeZoneInfo.ConvertTime(at, Payments.SaoPaulo).ToString("dd/MM HH:mm", CultureInfo.InvariantCulture) : "";
            Recent.Add(new RecentRow(r.Id, Money.SaleNumber(r.Number), when,
                r.ItemsCount == 1 ? "1 item" : $"{r.ItemsCount} itens", Money.Brl(r.TotalCents), r.Status == "canceled"));
        }

        // An empty property name tells bindings every property changed, refreshing all the text
        // derived from Data at once.
        OnPropertyChanged(string.Empty);
    }

    [RelayCommand]
    private void Go(Route route) => Shell.Open(route);
}
