/*
 * Keeps the PC's hub status card up to date by re-reading the hub status every five seconds and
 * whenever the hub raises Changed, then turning it into Portuguese display texts and flags. Start
 * and Stop attach and detach both triggers. The _refreshing flag keeps refreshes from overlapping.
 * The firewall and rejected-operations commands call into the hub or open a dialog, and then
 * trigger a refresh so the card reflects the result.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core;
using Belbeza.Core.Hub;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>Cartão "Meu computador" da Central do PC: o estado do servidor da rede da loja.</summary>
public sealed partial class HubCentralCardViewModel : ObservableObject
{
    private readonly DispatcherTimer _timer = new() { Interval = TimeSpan.FromSeconds(5) };
    private readonly AppServices _s;
    /// <summary>
    /// Overlapping refreshes return at once instead of queuing, so a tick arriving mid-refresh is
    /// simply dropped and the next tick or Changed event catches up.
    /// </summary>
    private bool _refreshing;
    [ObservableProperty] public partial bool Visible { get; private set; }
    [ObservableProperty] public partial string ServerText { get; private set; } = "";
    [ObservableProperty] public partial string AddressesText { get; private set; } = "";
    public ObservableCollection<HubPeerRow> Peers { get; } = [];
    [ObservableProperty] public partial string PeersText { get; private set; } = "";
    [ObservableProperty] public partial string SyncText { get; private set; } = "";
    [ObservableProperty] public partial string PendingText { get; private set; } = "";
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasRejected))]
    public partial int RejectedCount { get; private set; }
    public bool HasRejected => RejectedCount > 0;
    [ObservableProperty] public partial string RejectedText { get; private set; } = "";
    [ObservableProperty] public partial string? StuckText { get; private set; }
    [ObservableProperty] public partial string FirewallText { get; private set; } = "";
    [ObservableProperty] public partial bool FirewallNeedsRules { get; private set; }
    [ObservableProperty] public partial bool FirewallCanRecheck { get; private set; }
    [ObservableProperty] public partial bool FirewallWarning { get; private set; }
    [ObservableProperty] public partial string? FirewallMessage { get; private set; }
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(AllowFirewallCommand))]
    public partial bool FirewallBusy { get; private set; }
    /// <summary>
    /// Snapshot of the last status's rejected list, kept so OpenRejected can pass it to the dialog
    /// without fetching again.
    /// </summary>
    private IReadOnlyList<HubRejectedView> _rejected = [];

    public HubCentralCardViewModel(AppServices s)
    {
        _s = s;
        // The returned task is discarded on purpose, and the timer does nothing until Start is
        // called.
        _timer.Tick += (_, _) => _ = RefreshAsync();
    }

    public void Start()
    {
        // Removing before adding means calling Start twice still leaves a single subscription.
        _s.Hub.Changed -= OnHubChanged;
        _s.Hub.Changed += OnHubChanged;
        _timer.Start();
        _ = RefreshAsync();
    }

    public void Stop()
    {
        _s.Hub.Changed -= OnHubChanged;
        _timer.Stop();
    }

    private void OnHubChanged(object? sender, EventArgs e)
        => Ui.Post(() => _ = RefreshAsync());

    public async Task RefreshAsync()
    {
        if (_refreshing) return;
        _refreshing = true;
        try
        {
            // Users without hub permission get no status call at all, which leaves st null and
            // hides the card; the early return below still clears _refreshing through finally.
            var st = Sections.CanManageHub(_s.Me) ? await _s.Hub.StatusAsync().ConfigureAwait(true) : null;
            Visible = st is not null;
            if (st is null) return;
            // The current time is shifted by the identity's clock offset, so "ago" texts compare
            // hub timestamps against the corrected clock.
            var now = DateTimeOffset.UtcNow.AddMilliseconds(_s.Identity.ClockOffsetMs);
            ServerText = "Servidor ligado na porta " + st.Port.ToString(CultureInfo.InvariantCulture);
            AddressesText = st.Addresses.Count == 0
                ? "Sem IP na rede da loja: confira o cabo ou o Wi-Fi deste computador."
                : "IPs na rede da loja: " + string.Join(" · ", st.Addresses);
            // Only the first 12 peers become rows, while PeersText counts all of them; with 20
            // peers the list shows 12 entries and the text says "20 aparelhos".
            Peers.Clear();
            foreach (var p in st.Peers.Take(12))
                Peers.Add(new(p.Name, $"{(p.Ip is { Length: > 0 } ip ? ip + " · " : "")}{HubCentralReport.Ago(p.LastSeen, now)}"));
            PeersText = st.Peers.Count switch
            {
                0 => "Nenhum celular ou maquininha falou com este computador nos últimos 30 minutos.",
                1 => "1 aparelho conectado nos últimos 30 minutos",
                _ => st.Peers.Count.ToString(CultureInfo.InvariantCulture) + " aparelhos conectados nos últimos 30 minutos",
            };
            // A known last sync is shown in São Paulo time plus a relative age. With no sync yet,
            // the wording depends on CloudOffline.
            SyncText = st.LastCloudSync is { } last
                ? $"Última sincronização com a nuvem: {TimeZoneInfo.ConvertTime(last, Payments.SaoPaulo).ToString("dd/MM HH:mm", CultureInfo.InvariantCulture)} ({HubCentralReport.Ago(last, now)})"
                  + (st.CloudOffline ? " — sem internet agora" : "")
                : st.CloudOffline ? "Sem internet: ainda não sincronizou com a nuvem desde que o BELBEZA abriu."
                                  : "Sincronizando com a nuvem…";
            PendingText = st.Pending switch
            {
                0 => "Nenhuma operação aguardando envio",
                1 => "1 operação aguardando envio à nuvem",
                _ => st.Pending.ToString(CultureInfo.InvariantCulture) + " operações aguardando envio à nuvem",
            };
            // Stored before the count so OpenRejected always uses the same list that RejectedText
            // describes.
            _rejected = st.Rejected;
            RejectedCount = st.Rejected.Count;
            RejectedText = RejectedCount switch
            {
                0 => "Nenhuma operação recusada pela nuvem",
                1 => "1 operação recusada pela nuvem",
                _ => RejectedCount.ToString(CultureInfo.InvariantCulture) + " operações recusadas pela nuvem",
            };
            StuckText = st.StuckText;
            var fw = _s.Hub.Firewall;
            FirewallText = HubFirewallTexts.Summary(fw);
            // A null firewall status clears NeedsRules, CanRecheck and Warning together.
            FirewallNeedsRules = fw?.NeedsRules ?? false;
            FirewallCanRecheck = fw?.State is HubFirewallState.Unknown or HubFirewallState.Outdated;
            FirewallWarning = fw?.State is HubFirewallState.Off or HubFirewallState.Outdated or HubFirewallState.Missing;
            // Mirrors the hub's busy flag, which re-enables or disables AllowFirewallCommand
            // through NotifyCanExecuteChangedFor.
            FirewallBusy = _s.Hub.FirewallBusy;
        }
        finally { _refreshing = false; }
    }

    private bool CanAllowFirewall() => !FirewallBusy;

    [RelayCommand(CanExecute = nameof(CanAllowFirewall))]
    private async Task AllowFirewallAsync()
    {
        // Disables the command immediately; the refresh afterwards resets FirewallBusy from the
        // hub's own flag.
        FirewallBusy = true;
        FirewallMessage = "Aceite o aviso do Windows para liberar…";
        // The interim prompt is replaced by whatever message the hub returns.
        FirewallMessage = await _s.Hub.AllowFirewallAsync().ConfigureAwait(true);
        await RefreshAsync().ConfigureAwait(true);
    }

    [RelayCommand]
    private async Task RecheckFirewallAsync()
    {
        await _s.Hub.CheckFirewallAsync().ConfigureAwait(true);
        // The message from an earlier allow attempt is cleared, so it doesn't outlive the recheck.
        FirewallMessage = null;
        await RefreshAsync().ConfigureAwait(true);
    }

    [RelayCommand]
    private void OpenRejected()
        => _s.ShowDialog(new HubRejectedViewModel(_s, _rejected, () => _ = RefreshAsync()));
}

/// <summary>Uma linha da lista de operações recusadas pela nuvem.</summary>
public sealed record HubRejectedRow(string OpId, string When, string Operator, string What, string Reason);
