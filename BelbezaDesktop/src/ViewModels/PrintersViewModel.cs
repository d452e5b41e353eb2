/*
 * Backs the printer settings page, which covers three things: this PC's receipt printer (model,
 * paper width, columns, live status and cash drawer), the store's kitchen printers and the sectors
 * mapped to them, and the network printers kept in the hub PC's local registry. Activated starts
 * four independent refreshes. RefreshStoreAsync loads sectors, the local online map and the store
 * printer list, then hands them to ShowStore. ShowStore fills the fields that ShowNet and ShowRows
 * read, then calls both to rebuild the network cards and the editable rows. Every server mutation
 * returns the full printer list and repaints through ShowStore, and outside events arrive through
 * Ui.Post.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Kitchen;
using Belbeza.Core.Kitchen.Network;
using Belbeza.Core.Printing;
using Belbeza.Desktop.Services;
using Belbeza.Desktop.Services.Printing;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// Printer page: the thermal printer's model, its paper size, and for the
/// models that speak it the live status and the gaveta (cash drawer) behind
/// the printer. Every choice takes effect on the next print.
/// </summary>
public sealed partial class PrintersViewModel : ObservableObject, IActivatable
{
    /// <summary>
    /// Shared services: the receipt printer's settings, the kitchen printing engine and the server
    /// API all live behind this, and most properties below only read through it.
    /// </summary>
    private readonly AppServices _s;

    public bool IsHubPc => _s.KitchenPrint.IsHub;
    /// <summary>
    /// Editing the network plan needs both conditions: this PC must be the hub, and the user must
    /// have kitchen level 3 or above.
    /// </summary>
    public bool CanManageNet => IsHubPc && CanMapSectors;
    /// <summary>
    /// Count changes on the collection raise no notification for this property, so ShowNet raises
    /// it after each rebuild.
    /// </summary>
    public bool HasHubNetPrinters => HubNetPrinters.Count > 0;

    /// <summary>Impressoras de rede registradas neste computador e o plano de cada uma.</summary>
    public ObservableCollection<NetPrinterCard> NetPrinters { get; } = new();

    [ObservableProperty] public partial bool NetScanning { get; private set; }
    /// <summary>
    /// Kept between runs so that a second press of the scan command can cancel the scan already
    /// running.
    /// </summary>
    private CancellationTokenSource? _netScan;
    [ObservableProperty] public partial double NetScanProgress { get; private set; }
    [ObservableProperty] public partial string? NetMessage { get; private set; }
    [ObservableProperty] private string? netManualAddress;
    [ObservableProperty] private string? netManualName;

    /// <summary>O que foi reconhecido na rede: confirma-se o que já era da loja.</summary>
    public ObservableCollection<NetFoundRow> NetFound { get; } = new();

    /// <summary>Impressoras de rede do hub da loja, só para leitura neste computador.</summary>
    public ObservableCollection<HubNetPrinterRow> HubNetPrinters { get; } = new();

    /// <summary>
    /// Shows each local interface as address/prefix, with the prefix raised to at least 24. A /16
    /// interface is shown as /24, while a /28 stays /28. Without any interface it falls back to a
    /// sentence saying there is no local network.
    /// </summary>
    public string NetRanges
    {
        get
        {
            var nets = NetPrinterAddress.LocalInterfaces();
            return nets.Count > 0
                ? string.Join("  ·  ", nets.Select(i => $"{i.Address}/{Math.Max(i.PrefixBits, 24).ToString(CultureInfo.InvariantCulture)}"))
                : "Este computador não está numa rede local.";
        }
    }

    /// <summary>
    /// Rebuilds the network section from scratch. On the hub it reads the local registry; elsewhere
    /// it lists the hub's network printers read-only from StorePrinters. It must run after
    /// StorePrinters is filled, because each card is matched to its store card by LocalKey and the
    /// Hub flag.
    /// </summary>
    private void ShowNet()
    {
        // These are raised first because the cards built below capture CanManageNet when they are
        // created.
        OnPropertyChanged(nameof(IsHubPc));
        OnPropertyChanged(nameof(CanManageNet));
        NetPrinters.Clear();
        HubNetPrinters.Clear();
        var registry = _s.KitchenPrint.NetPrinters;
        if (registry is not null)
        {
            var list = registry.List();
            foreach (var e in list)
            {
                // Each card receives the whole registry list and the fallback callback; the store
                // card is null when the store has no hub printer with that key.
                NetPrinters.Add(new NetPrinterCard(
                    e,
                    StorePrinters.FirstOrDefault(c => c.Printer.LocalKey == e.LocalKey && c.Printer.Hub),
                    list,
                    CanManageNet,
                    OnFallbackChanged));
            }
        }
        else
        {
            // A conta da loja é só de leitura aqui: as mesmas impressoras, sem
            // o plano nem editor (e este computador não imprime por elas).
            foreach (var p in StorePrinters.Where(c => c.Printer.Hub && c.Printer.Kind == "network"))
                HubNetPrinters.Add(new HubNetPrinterRow(p));
        }

        // The Count-based flag has to be raised by hand; ShowRows then rebuilds the editable rows,
        // which also read the registry.
        OnPropertyChanged(nameof(HasHubNetPrinters));
        ShowRows();
    }

    /// <summary>
    /// Fallback changes are pushed to the registry on the thread pool without being awaited, so the
    /// page never waits for them. Nothing happens when this PC has no registry.
    /// </summary>
    private void OnFallbackChanged(NetPrinterCard card, string? key)
    {
        if (_s.KitchenPrint.NetPrinters is not { } registry)
            return;
        _ = Task.Run(() => registry.SetFallback(card.Key, key));
    }

    /// <summary>Busca impressoras de rede para a cozinha (só no hub).</summary>
    [RelayCommand(AllowConcurrentExecutions = true)]
    private async Task ScanKitchenNetworkAsync()
    {
        // Only the hub with sector rights may scan; the registry is needed later to mark which
        // found printers are already registered.
        if (!CanManageNet || _s.KitchenPrint.NetPrinters is not { } registry)
            return;
        // AllowConcurrentExecutions lets the command fire while a scan runs, so pressing it again
        // works as a cancel button.
        if (NetScanning)
        {
            _netScan?.Cancel();
            return;
        }

        // The previous source is disposed before a new one replaces it, so each scan owns a fresh
        // token.
        _netScan?.Dispose();
        _netScan = new CancellationTokenSource();
        var token = _netScan.Token;
        NetScanning = true;
        NetScanProgress = 0;
        NetMessage = "Procurando impressoras na rede da loja…";
        NetFound.Clear();
        try
        {
            // Progress<T> is created here, on the UI thread, and posts its reports back to that
            // thread, so the bound property is set safely.
            var progress = new Progress<double>(v => NetScanProgress = v);
            // Discovery runs on the thread pool; ConfigureAwait(true) brings control back to the
            // UI thread before the collections are touched.
            var result = await Task
                .Run(() => _s.KitchenPrint.DiscoverAsync(progress, token), token)
                .ConfigureAwait(true);
            // A null result means the discovery did not run or did not finish. The token decides
            // which message is shown: cancelled, or another search already in progress.
            if (result is null)
            {
                NetMessage = token.IsCancellationRequested
                    ? "Busca interrompida."
                    : "Já há uma busca na rede em andamento. Aguarde um instante.";
                return;
            }

            // Each row records whether the registry already knows its key, so rows already
            // registered can be shown as such.
            foreach (var f in result.Found)
                NetFound.Add(new NetFoundRow(f, registry.Find(f.Key) is not null));

            // Office printers are left out of the count. With 3 found and 1 office the message
            // reads "2 impressoras encontradas"; the empty-result branch depends on the total, not
            // on this count.
            var kitchen = result.Found.Count(f => !f.Office);
            NetMessage = result.Found.Count == 0
                ? "Nenhuma impressora de rede encontrada. Confira se ela está ligada no mesmo roteador/switch, ou digite o IP abaixo."
                : kitchen.ToString(CultureInfo.InvariantCulture) + " " + (kitchen == 1 ? "impressora encontrada" : "impressoras encontradas")
                  + ": estão na tabela \"Impressoras da loja\" acima. Digite o nome (ex.: Bar 1), escolha os setores e toque em Salvar.";
            ShowNet();
        }
        catch (OperationCanceledException)
        {
            NetMessage = "Busca interrompida.";
        }
        finally
        {
            // Runs on success, cancel and failure alike, so the button always leaves its scanning
            // state; exceptions other than cancellation still propagate.
            NetScanning = false;
        }
    }

    /// <summary>
    /// Ignores null rows and rows that cannot be added. Paper is 58 mm only for the exact string
    /// "58"; anything else becomes 80.
    /// </summary>
    [RelayCommand]
    private Task AddFoundAsync(NetFoundRow? row)
    {
        return row is null || !row.CanAdd
            ? Task.CompletedTask
            : AddNetAsync(row.Name, row.Found.Mac, row.Found.Endpoint, row.Model,
                row.Paper == "58" ? 58 : 80, row);
    }

    [RelayCommand]
    private async Task AddKitchenIpAsync()
    {
        if (!CanManageNet)
            return;
        // A null entry is treated as empty text, which fails parsing and shows the example format.
        var ep = NetPrinterAddress.ParseEndpoint((NetManualAddress ?? "").Trim());
        if (ep is null)
        {
            NetMessage = "Digite o IP da impressora (ex.: 192.168.0.50 ou 192.168.0.50:9100).";
            return;
        }
        // Addresses outside the private ranges are refused before any connection is attempted.
        if (!NetPrinterAddress.IsPrivate(ep.Address))
        {
            NetMessage = "Use o IP da rede local da loja (192.168.x.x, 10.x.x.x ou 172.16–31.x.x). Impressora pela internet não é permitida.";
            return;
        }

        NetMessage = "Testando " + NetPrinterAddress.Format(ep) + "…";
        // The port check and identification run off the UI thread; the inner awaits use
        // ConfigureAwait(false) and the outer one returns to the UI thread.
        var found = await Task.Run(async () =>
        {
            // A closed port within 2 seconds gives null, and so does a failed identification; both
            // lead to the "did not respond" message.
            if (!await TcpNetPrinterTransport.Instance.IsOpenAsync(ep, TimeSpan.FromSeconds(2), CancellationToken.None).ConfigureAwait(false))
                return null;

            return await NetPrinterScanner.IdentifyAsync(ep,
                TcpNetPrinterTransport.Instance,
                ArpTable.Windows.Snapshot(),
                new NetScanOptions(),
                NetworkPrinters.SnmpDescriptionAsync).ConfigureAwait(false);
        }).ConfigureAwait(true);

        if (found is null)
        {
            NetMessage = NetPrinterAddress.Format(ep) + " não respondeu. Confira o IP impresso no autoteste da impressora e o cabo de rede.";
            return;
        }

        // IP que CAIU em impressora de escritório: nunca vira da cozinha.
        if (found.Office)
        {
            NetMessage = ep.Address + " é uma impressora de escritório (" + found.Description
                         + "): ela não imprime o ticket da cozinha.";
            return;
        }

        var name = string.IsNullOrWhiteSpace(NetManualName) ? "Impressora " + ep.Address : NetManualName.Trim();
        // Manual entries are always registered at 80 mm, with the model matched only from the
        // identified description.
        await AddNetAsync(name, found.Mac, ep,
                PrinterModels.Match(null, null, found.Description), 80, null)
            .ConfigureAwait(true);
        // AddNetAsync reports its own errors in NetMessage instead of throwing, so the inputs are
        // cleared once it returns.
        NetManualAddress = null; NetManualName = null;
    }

    /// <summary>
    /// Registers a kitchen network printer in two steps, in this order. First the local registry
    /// upsert produces the entry and its LocalKey, then the store API records that key. API errors
    /// and ArgumentException from either step become NetMessage text, and ShowNet always repaints
    /// at the end.
    /// </summary>
    private async Task AddNetAsync(string name, string? mac, System.Net.IPEndPoint ep, PrinterModel? model,
        int paper, NetFoundRow? row)
    {
        if (_s.KitchenPrint.NetPrinters is not { } registry)
            return;
        // Marks the found row busy so its button is disabled while the add runs; the finally block
        // releases it.
        if (row is not null)
            row.Busy = true;
        try
        {
            var entry = await Task.Run(() => registry.Upsert(name, mac, ep, model?.Id, paper, true)).ConfigureAwait(true);
            var printers = await _s.Kitchen.AddNetworkPrinterAsync(
                new KitchenNetworkPrinterInput(entry.LocalKey, entry.Name, entry.Address,
                    entry.Model.DisplayName, entry.PaperMm)).ConfigureAwait(true);
            // The store returns its full printer list, which repaints the store cards, the network
            // cards and the rows.
            ShowStore(printers);
            _s.KitchenPrint.Kick(true);
            NetMessage = entry.Name + " (" + entry.Address + ") cadastrada. Ligue os setores dela no quadro acima e faça um teste.";
            if (row is not null)
                row.Status = "Adicionada.";
        }
        catch (Core.Api.ApiException ex)
        {
            NetMessage = ex.Message;
        }
        catch (ArgumentException)
        {
            NetMessage = "Endereço fora da rede local.";
        }
        finally
        {
            if (row is not null)
                row.Busy = false;
            ShowNet();
        }
    }

    /// <summary>
    /// Prints a test on a registered network printer, labelled with the first sector that is
    /// switched on in its store card. The sector is null when none is on or the printer has no
    /// store card. A null result from TestAsync means success.
    /// </summary>
    [RelayCommand]
    private async Task TestNetAsync(NetPrinterCard? card)
    {
        if (card is null)
            return;
        NetMessage = "Imprimindo teste em " + card.Name + "…";
        var sector = card.Store?.Sectors.FirstOrDefault(c => c.On)?.Name;
        var error = await _s.KitchenPrint.TestAsync(card.Key, sector).ConfigureAwait(true);
        NetMessage = error ?? "Teste enviado para " + card.Name + ".";
        ShowNet();
    }

    /// <summary>
    /// Re-checks every registered network printer off the UI thread, then clears the message and
    /// repaints the cards with what the probe found.
    /// </summary>
    [RelayCommand]
    private async Task ProbeNetAsync()
    {
        if (_s.KitchenPrint.NetPrinters is not { } registry)
            return;
        NetMessage = "Conferindo as impressoras de rede…";
        await Task.Run(() => registry.ProbeAsync()).ConfigureAwait(true);
        NetMessage = null;
        ShowNet();
    }

    /// <summary>
    /// Removes the printer from the store first and from the local registry second. If the store
    /// call throws, the registry entry stays, and ShowNet repaints either way.
    /// </summary>
    [RelayCommand]
    private async Task RemoveNetAsync(NetPrinterCard? card)
    {
        if (card is null || !CanManageNet || _s.KitchenPrint.NetPrinters is not { } registry)
            return;
        try
        {
            // Saindo da lista, esta máquina não pode mais imprimir por ela: apaga
            // da loja junto, e a lista sai daqui.
            if (card.Store is { } store)
            {
                var printers = await _s.Kitchen.RemovePrinterAsync(store.Id).ConfigureAwait(true);
                ShowStore(printers);
            }
            await Task.Run(() => registry.Remove(card.Key)).ConfigureAwait(true);
            _s.KitchenPrint.Kick(true);
            NetMessage = card.Name + " saiu da lista.";
        }
        catch (Core.Api.ApiException ex)
        {
            NetMessage = ex.Message;
        }
        finally
        {
            ShowNet();
        }
    }

    /// <summary>
    /// Both subscriptions post their work to the UI thread. Printer changes re-raise every derived
    /// property, rebuild the choice list and re-check the printer in use; kitchen engine changes
    /// refresh the status text and the network section.
    /// </summary>
    public PrintersViewModel(AppServices s)
    {
        _s = s;
        s.Printer.PropertyChanged += (_, _) => Ui.Post(() =>
        {
            OnPropertyChanged(nameof(Summary));
            OnPropertyChanged(nameof(Configured));
            OnPropertyChanged(nameof(SelectedModel));
            OnPropertyChanged(nameof(PaperWidth));
            OnPropertyChanged(nameof(Columns));
            OnPropertyChanged(nameof(ShowColumns));
            OnPropertyChanged(nameof(Hint));
            OnPropertyChanged(nameof(Guide));
            OnPropertyChanged(nameof(GuideTitle));
            OnPropertyChanged(nameof(HasLiveStatus));
            OnPropertyChanged(nameof(HasDrawer));
            OnPropertyChanged(nameof(OpenDrawerOnCash));
            RebuildChoices();
            _ = RefreshInUseAsync();
        });
        s.KitchenPrint.Changed += (_, _) => Ui.Post(() =>
        {
            OnPropertyChanged(nameof(KitchenStatus));
            ShowNet();
        });
    }

    /// <summary>
    /// False when no user is signed in.
    /// </summary>
    public bool CanManage => _s.Me?.IsManager ?? false;

    public IReadOnlyList<PrinterModel> Models => PrinterModels.All;

    public string Summary => _s.Printer.Summary;

    public bool Configured => _s.Printer.Configured;

    public string? Hint => _s.Printer.Model?.SetupHint;

    /// <summary>Step-by-step guide for the model in use. Empty for generic ones.</summary>
    public IReadOnlyList<string>? Guide => _s.Printer.Model?.Guide;

    /// <summary>Guide title, naming the printer: "Guia da FlyShark POS-802UA".</summary>
    public string GuideTitle => "Guia da " + _s.Printer.Model?.DisplayName;

    /// <summary>
    /// Null and the current model are ignored. No notification is raised here, because the Printer
    /// change handler in the constructor raises it.
    /// </summary>
    public PrinterModel SelectedModel
    {
        get => _s.Printer.Model;
        set
        {
            if (value is null || value == _s.Printer.Model)
                return;
            _s.Printer.Model = value;
        }
    }

    /// <summary>
    /// The width is 57 only for the exact string "57"; any other value becomes 80. The explicit
    /// notification keeps the bound control in step even when the value did not change.
    /// </summary>
    public string PaperWidth
    {
        get => _s.Printer.Width.ToString(CultureInfo.InvariantCulture);
        set
        {
            _s.Printer.Width = value == "57" ? 57 : 80;
            OnPropertyChanged();
        }
    }

    /// <summary>Characters per line for the printer's current paper width.</summary>
    public string Columns
    {
        // Shows 48 when no model is set. The setter accepts 42 or 48 and stores null when the
        // choice equals the model's own Columns80, so an override is kept only when it differs.
        // For a model whose default is 48, choosing 48 stores null and choosing 42 stores 42.
        get => (_s.Printer.Model is { } m ? _s.Printer.ColumnsFor(m) : 48).ToString(CultureInfo.InvariantCulture);
        set
        {
            var c = value == "42" ? 42 : 48;
            _s.Printer.Columns80 = _s.Printer.Model?.Columns80 == c ? null : c;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The column choice is shown only for 80 mm paper.
    /// </summary>
    public bool ShowColumns => _s.Printer.Width == 80;

    /// <summary>Print the ticket after an in-app checkout, once a printer is in use here.</summary>
    public bool AutoPrint
    {
        get => _s.Printer.AutoPrint;
        set
        {
            _s.Printer.AutoPrint = value;
            OnPropertyChanged();
        }
    }

    public bool HasLiveStatus => _s.Printer.Model?.LiveStatus ?? false;
    public bool HasDrawer => _s.Printer.Model?.Drawer ?? false;

    /// <summary>Open the cash drawer when a cash sale is reconciled. Manager only.</summary>
    public bool OpenDrawerOnCash
    {
        get => _s.Printer.OpenDrawerOnCash;
        set
        {
            // Non-managers cannot change this; the setter returns without storing the value.
            if (!CanManage)
                return;
            _s.Printer.OpenDrawerOnCash = value;
            OnPropertyChanged();
        }
    }

    [ObservableProperty] public partial string? StatusText { get; private set; }
    [ObservableProperty] private bool guideOpen;

    /// <summary>
    /// Merges the live scan with the remembered printers, matched by Target, so each appears once;
    /// remembered-only entries count as not connected. The sort keeps ties in their input order, so
    /// with equal flags scanned entries come before remembered ones.
    /// </summary>
    private void RebuildChoices()
    {
        var current = _s.Printer.Target;
        // The list holds each printer once, whatever link it uses: the live
        // scan first, the remembered ones after.
        var rows = Local.Select(f => new PrinterChoiceRow(f, f.Target == current, f.Connected)).ToList();
        foreach (var f in _s.Printer.Known)
        {
            if (rows.All(r => r.Printer.Target != f.Target))
                rows.Add(new PrinterChoiceRow(f, f.Target == current, false));
        }

        // Where the cashier actually prints goes first, then what is connected now.
        Choices.Clear();
        foreach (var r in rows.OrderByDescending(r => r.InUse).ThenByDescending(r => r.Connected))
            Choices.Add(r);
    }

    [RelayCommand]
    private void UseChoice(PrinterChoiceRow? row)
    {
        // Rows that cannot be used are ignored; UseLocal also checks the manager right.
        if (row is null || !row.CanUse)
            return;
        UseLocal(row.Printer);
    }

    [RelayCommand]
    private void ForgetChoice(PrinterChoiceRow? row)
    {
        // Forgetting needs the manager right, and the row must allow it.
        if (row is null || !CanManage || !row.CanForget)
            return;
        _s.Printer.ForgetKnown(row.Printer.Target);
    }

    [RelayCommand]
    private void ToggleGuide() => GuideOpen = !GuideOpen;

    // ----- Network printers -------------------------------------------

    public ObservableCollection<FoundPrinter> Local { get; } = new();

    public ObservableCollection<PrinterChoiceRow> Choices { get; } = new();

    [ObservableProperty] public partial bool LoadingLocal { get; private set; }
    [ObservableProperty] public partial bool Scanning { get; private set; }
    [ObservableProperty] public partial double ScanProgress { get; private set; }
    [ObservableProperty] public partial string? ScanMessage { get; private set; }
    [ObservableProperty] public partial string? PrintMessage { get; private set; }
    [ObservableProperty] private string? manualAddress;

    private CancellationTokenSource? _scan;

    /// <summary>
    /// Each range is described by this PC's own address and its inclusive size. A range from .1 to
    /// .254 reads "254 endereços".
    /// </summary>
    public string Networks
    {
        get
        {
            var parts = NetworkPrinters.Ranges()
                .Select(r => $"{r.Self} (rede de {r.To - r.From + 1} endereços)");
            return string.Join("  ·  ", parts);
        }
    }

    public ObservableCollection<NetworkRowViewModel> Network { get; } = new();

    /// <summary>
    /// What the printer in use answers now, asked when the page opens and
    /// whenever the printer settings change. Null while it is being asked.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(InUseStatus))]
    public partial bool? InUseOnline { get; private set; }

    /// <summary>
    /// Null when no printer is configured. While InUseOnline is null the status reads
    /// "Conferindo…"; otherwise it says connected, or disconnected with a hint to check the cable.
    /// </summary>
    public string? InUseStatus =>
        Configured
            ? InUseOnline is { } online
                ? online ? "Conectada" : "Desconectada — confira o cabo e se ela está ligada (driver instalado no Windows não basta)"
                : "Conferindo…"
            : null;

    /// <summary>
    /// Sets null first so the page shows the checking state during the query.
    /// </summary>
    private async Task RefreshInUseAsync()
    {
        InUseOnline = null;
        if (!_s.Printer.Configured)
        {
            // InUseOnline may already have been null, so the generated setter would raise nothing;
            // Configured may have changed, so the status is raised by hand.
            OnPropertyChanged(nameof(InUseStatus));
            return;
        }

        InUseOnline = await _s.Printer.ReachableAsync(interactive: true).ConfigureAwait(true);
    }

    /// <inheritdoc/>
    public void Activated()
    {
        // The four refreshes start together and none is awaited; each manages its own busy flag
        // and message.
        _ = RefreshInUseAsync();
        _ = RefreshLocalAsync();
        _ = RefreshStatusAsync();
        _ = RefreshStoreAsync();
    }

    // ----- Ticket for the kitchen --------------------------------------

    /// <summary>The kitchen module is on and this cashier may reach it.</summary>
    public bool KitchenOn =>
        _s.Me is { } me && me.HasModule("kitchen") && me.Level("kitchen") >= 1;

    /// <summary>Full access to the kitchen module (level 3): mapping printers to sectors.</summary>
    public bool CanMapSectors => (_s.Me?.Level("kitchen") ?? 0) >= 3;

    [ObservableProperty] public partial bool LoadingStore { get; private set; }
    [ObservableProperty] public partial string? StoreMessage { get; private set; }

    /// <summary>
    /// Every printer of the company, whatever PC prints through it.
    /// </summary>
    public ObservableCollection<StorePrinterCard> StorePrinters { get; } = new();
    [ObservableProperty] public partial string? SectorsWithoutPrinter { get; private set; }
    /// <summary>
    /// Sectors, the store list and the local online map are shared state. RefreshStoreAsync and
    /// ShowStore fill them, and ShowRows reads all three.
    /// </summary>
    private List<KitchenSector> _sectors = [];

    /// <summary>One editable card per printer: a stable identity, so a save or a refresh
    /// never drags a half-typed name or an open editor.</summary>
    public ObservableCollection<StorePrinterRowViewModel> StoreRows { get; } = new();
    private List<KitchenPrinter> _storeList = [];
    private IReadOnlyDictionary<string, bool>? _here;

    public bool HasStoreRows => StoreRows.Count > 0;

    /// <summary>What the kitchen is doing here, in plain language.</summary>
    public string KitchenStatus
    {
        // Builds one sentence from the engine's counters. With 2 local printers and 1 link with
        // sectors it reads "Este computador informa 2 impressoras à loja; 1 com setor." When both
        // exist, the last error is shown instead of the last print time.
        get
        {
            var k = _s.KitchenPrint;
            var mine = k.Local().Count;
            var active = k.Links.Count(l => l.SectorIds.Count > 0);
            var text = "Este computador informa " + mine.ToString(CultureInfo.InvariantCulture) + " "
                       + (mine == 1 ? "impressora" : "impressoras") + " à loja; " + active.ToString(CultureInfo.InvariantCulture)
                       + " com setor.";
            if (!k.PrintEnabled)
                text += " A impressão está desligada nos Ajustes da Cozinha (painel).";
            if (k.LastError is { } err)
                text += " Último problema: " + err;
            else if (k.LastPrintedAt is { } at)
                text += " Último pedido impresso às " + Core.Kitchen.KitchenTiming.Sp(at).ToString("HH:mm", CultureInfo.InvariantCulture) + ".";
            return text;
        }
    }

    [RelayCommand]
    private async Task RefreshStoreAsync()
    {
        // The user's module access may have changed since the last visit, so these are raised
        // before the KitchenOn check.
        OnPropertyChanged(nameof(KitchenOn));
        OnPropertyChanged(nameof(CanMapSectors));
        OnPropertyChanged(nameof(KitchenStatus));
        if (!KitchenOn)
            return;
        LoadingStore = true;
        try
        {
            // A failed signal is swallowed; the loads below still run and show the store's real
            // state.
            try { await _s.KitchenPrint.SignalAsync().ConfigureAwait(true); }
            catch (Core.Api.ApiException) { /* the refresh below shows the truth */ }

            // Sectors and the online map must be set before ShowStore, because the cards and rows
            // it builds read them.
            _sectors = await _s.Kitchen.SectorsAsync().ConfigureAwait(true);
            _here = await _s.KitchenPrint.LocalOnlineAsync().ConfigureAwait(true);
            var printers = await _s.Kitchen.PrintersAsync().ConfigureAwait(true);
            ShowStore(printers);
            StoreMessage = null;
        }
        catch (Core.Api.ApiException ex)
        {
            StoreMessage = ex.Message;
        }
        finally
        {
            LoadingStore = false;
            OnPropertyChanged(nameof(KitchenStatus));
        }
    }

    /// <summary>
    /// Rebuilds the store cards, keeping copy counts typed but not yet saved (keyed by Id,
    /// defaulting to 1). Printers of this device come first, then the rest ordered by device name
    /// and by printer name. It then stores the list that ShowRows reads and repaints the network
    /// section and the rows.
    /// </summary>
    private void ShowStore(IReadOnlyList<KitchenPrinter> printers)
    {
        var now = _s.ServerNow;
        // Cópias digitadas ainda não salvas sobrevivem ao repovoamento da lista.
        var typed = StorePrinters.ToDictionary(c => c.Id, c => c.Copies, StringComparer.Ordinal);
        var me = _s.Identity.DeviceId;
        StorePrinters.Clear();
        foreach (var p in printers.OrderByDescending(p => p.DeviceId == me)
                     .ThenBy(p => p.DeviceName ?? "", StringComparer.CurrentCulture)
                     .ThenBy(p => p.Name, StringComparer.CurrentCulture))
        {
            StorePrinters.Add(new StorePrinterCard(p, me, _sectors, CanMapSectors, now)
            {
                Copies = typed.GetValueOrDefault(p.Id, 1),
            });
        }

        // The store prints tickets once any printer has a sector.
        _storeList = [.. printers];
        // Store-wide printing counts as live as soon as any printer has at least one sector.
        _s.KitchenPrint.StorePrintingLive = printers.Any(p => p.SectorIds.Count > 0);
        // Lists active sectors that no printer covers. With Bar and Grelha active and only Bar
        // mapped, the text reads "Grelha: sem impressora — os pedidos desse setor…". ShowRows
        // recomputes this text afterwards, and its result is the one left on screen.
        var orphans = _sectors.Where(s => s.Active && !printers.Any(p => p.SectorIds.Contains(s.Id))).Select(s => s.Name).ToList();
        SectorsWithoutPrinter = orphans.Count == 0
            ? null
            : string.Join(", ", orphans) + ": sem impressora — os pedidos "
              + (orphans.Count == 1 ? "desse setor" : "desses setores") + " só aparecem na tela da Cozinha.";
        ShowNet();
        ShowRows();
    }

    /// <summary>
    /// Works on a copy of the printer's sector list: a chip that is on is removed and one that is
    /// off is added, then the whole list is saved with the card's copy count.
    /// </summary>
    [RelayCommand]
    private async Task ToggleSectorAsync(PrinterSectorChip? chip)
    {
        if (chip is null || !CanMapSectors)
            return;
        var ids = chip.Card.Printer.SectorIds.ToList();
        if (chip.On)
            ids.Remove(chip.Sector.Id);
        else
            ids.Add(chip.Sector.Id);
        await SaveSectorsAsync(chip.Card, ids).ConfigureAwait(true);
    }

    [RelayCommand]
    private async Task SaveCopiesAsync(StorePrinterCard? card)
    {
        // Copies are saved only for cards that have sectors, by re-sending their unchanged sector
        // list.
        if (card is null || !CanMapSectors || card.NoSectors)
            return;
        await SaveSectorsAsync(card, card.Printer.SectorIds.ToList()).ConfigureAwait(true);
    }

    /// <summary>
    /// The server returns the updated list, which is repainted right away. The signal to the
    /// kitchen engine is started but not awaited.
    /// </summary>
    private async Task SaveSectorsAsync(StorePrinterCard card, List<string> ids)
    {
        try
        {
            var printers = await _s.Kitchen.SetPrinterSectorsAsync(card.Id, ids, card.Copies).ConfigureAwait(true);
            ShowStore(printers);
            StoreMessage = null;
            _s.KitchenPrint.SignalAsync();
        }
        catch (Core.Api.ApiException ex)
        {
            StoreMessage = ex.Message;
        }
    }

    [RelayCommand]
    private async Task TestKitchenPrintAsync(StorePrinterCard? card)
    {
        // Only printers attached to this PC can be tested from here. The sector label is the first
        // sector in _sectors order that the printer covers.
        if (card is null || !card.IsLocal)
            return;
        StoreMessage = "Imprimindo…";
        var sector = _sectors.FirstOrDefault(s => card.Printer.SectorIds.Contains(s.Id))?.Name;
        var error = await _s.KitchenPrint.TestAsync(card.Printer.LocalKey, sector).ConfigureAwait(true);
        StoreMessage = error ?? "Teste enviado para " + card.Name + ".";
    }

    // ----- Live printer status ----------------------------------------

    [RelayCommand]
    private async Task RefreshStatusAsync()
    {
        // Only models with live status are asked. A null answer shows the hint to check power and
        // the USB cable.
        if (!HasLiveStatus)
            return;
        StatusText = "Consultando…";
        var status = await _s.Printer.StatusAsync().ConfigureAwait(true);
        StatusText = status?.Summary ?? "Não respondeu. Confira se ela está ligada e no cabo USB.";
    }

    [RelayCommand]
    private async Task TestDrawerAsync()
    {
        // Only managers may pop the drawer. A null error means the command was sent.
        if (!CanManage)
            return;
        var error = await _s.Printer.OpenDrawerAsync().ConfigureAwait(true);
        PrintMessage = error ?? "Comando enviado: a gaveta deve abrir.";
    }

    // ------------------------------------------------------------------

    [RelayCommand]
    private async Task RefreshLocalAsync()
    {
        // Replaces the scanned local printers and rebuilds the choices. The finally block always
        // clears the loading flag, while exceptions from the scan propagate.
        LoadingLocal = true;
        try
        {
            var found = await PrinterService.ScanLocalAsync().ConfigureAwait(true);
            Local.Clear();
            foreach (var f in found)
                Local.Add(f);
            RebuildChoices();
        }
        finally
        {
            LoadingLocal = false;
        }
    }

    [RelayCommand]
    private void UseLocal(FoundPrinter? f)
    {
        // Manager only; the live status is refreshed afterwards for the newly chosen printer.
        if (f is null || !CanManage)
            return;
        _s.Printer.Use(f);
        // A printer that is not ready would otherwise look like a saved one.
        PrintMessage = f.Ready ? f.Title + " em uso. Faça um teste." : f.Problem;
        _ = RefreshStatusAsync();
    }

    /// <summary>
    /// Same press-again-to-cancel pattern as the kitchen scan, but for the receipt printer: it uses
    /// its own token source and fills Network. Office printers are left out of the count in the
    /// result message.
    /// </summary>
    [RelayCommand(AllowConcurrentExecutions = true)]
    private async Task ScanNetworkAsync()
    {
        if (!CanManage)
            return;
        if (Scanning)
        {
            _scan?.Cancel();
            return;
        }

        _scan?.Dispose();
        _scan = new CancellationTokenSource();
        Scanning = true;
        ScanProgress = 0;
        ScanMessage = "Procurando impressoras na rede…";
        Network.Clear();
        try
        {
            var progress = new Progress<double>(v => ScanProgress = v);
            var found = await NetworkPrinters.ScanAsync(progress, _scan.Token).ConfigureAwait(true);
            foreach (var r in found)
                Network.Add(new NetworkRowViewModel(r));
            var listed = found.Count(r => !r.Office);
            ScanMessage = found.Count == 0
                ? "Nenhuma impressora de rede encontrada. Confira se ela está ligada no mesmo roteador, ou digite o IP abaixo."
                : $"{listed} {(listed == 1 ? "impressora de cupom encontrada" : "impressoras de cupom encontradas")}.";
        }
        catch (OperationCanceledException)
        {
            ScanMessage = "Busca interrompida.";
        }
        finally
        {
            Scanning = false;
        }
    }

    /// <summary>For a printer that did not answer to its own kind (Gprint, Xprinter…).</summary>
    [RelayCommand]
    private async Task IdentifyAsync(NetworkRowViewModel? row)
    {
        // Office rows are skipped. When identification fails, the row keeps whatever model it
        // already had and asks the user to choose one from the list.
        if (row is null || row.Office)
            return;
        row.Busy = true;
        row.Status = "Identificando…";
        var model = await NetworkPrinters.IdentifyAsync(row.Result.Address, CancellationToken.None).ConfigureAwait(true);
        row.Busy = false;
        if (model is not null)
            row.Model = model;
        row.Status = model is null
            ? "Não respondeu ao pedido de identificação: escolha o modelo na lista."
            : "Identificada: " + model.DisplayName + ".";
    }

    /// <summary>
    /// Needs a chosen model and the manager right. The target is always built with the address and
    /// NetPrinterAddress.DefaultPort, and the printer becomes the one in use immediately.
    /// </summary>
    [RelayCommand]
    private void AddNetwork(NetworkRowViewModel? row)
    {
        var model = row?.Model;
        if (model is null || !CanManage)
            return;
        _s.Printer.Use(new FoundPrinter(
            new PrinterTarget(PrinterLink.Network, $"{row!.Address}:{NetPrinterAddress.DefaultPort}", row.Mac),
            model, row.Description, true, null, true));
        row.Status = "Adicionada e em uso. Faça um teste.";
        PrintMessage = model.DisplayName + " na rede (" + row.Address + ") em uso.";
    }

    [RelayCommand]
    private async Task AddManualAsync()
    {
        if (!CanManage)
            return;

        // Checks in order that the text parses, that the IP is local, and that the port answers
        // within 2 seconds. Only then is the printer described and placed at the top of Network,
        // where the user picks the model and taps Add; nothing is put in use here.
        var (ip, port) = PrinterService.ParseEndpoint((ManualAddress ?? "").Trim());
        if (ip is null)
        {
            ScanMessage = "Digite o IP da impressora (ex.: 192.168.0.50).";
            return;
        }
        if (!NetworkPrinters.IsLocal(ip))
        {
            ScanMessage = "Use o IP da rede local da loja (ex.: 192.168.x.x, 10.x.x.x). Impressora pela internet não é permitida.";
            return;
        }

        ScanMessage = $"Testando {ip}…";
        if (!await NetworkPrinters.IsOpenAsync(ip, port, TimeSpan.FromSeconds(2), CancellationToken.None).ConfigureAwait(true))
        {
            ScanMessage = $"{ip} não respondeu na porta {port}. Confira o IP impresso no autoteste da impressora.";
            return;
        }

        var row = await NetworkPrinters.DescribeAsync(ip, CancellationToken.None).ConfigureAwait(true);
        Network.Insert(0, new NetworkRowViewModel(row));
        ScanMessage = row.Model is null
            ? $"{ip} respondeu. Escolha o modelo e toque em Adicionar."
            : row.Model.DisplayName + $" encontrada em {ip}.";
    }

    [RelayCommand]
    private void Forget()
    {
        if (!CanManage)
            return;
        // Manager only; clears this PC's receipt printer.
        _s.Printer.Forget();
        PrintMessage = "Impressora removida deste computador.";
    }

    // ----- Test print -------------------------------------------------

    [RelayCommand]
    private async Task TestPrintAsync()
    {
        PrintMessage = "Imprimindo…";
        // Passes the signed-in user's company, or null when there is none, to the test ticket.
        var error = await _s.Printer.PrintTestAsync(_s.Me?.Company).ConfigureAwait(true);
        PrintMessage = error ?? "Teste enviado. Confira o papel: modelo, colunas e acentos.";
    }

    // ---------------------------- cards -------------------------------

    private void ShowRows()
    {
        // Um card com alterações não salvas fica como está; os demais são
        // refeitos a partir da lista atual.
        var unsaved = StoreRows.Where(r => r.Dirty && !r.Row.New).ToDictionary(r => r.Key, StringComparer.Ordinal);
        // Copy counts are remembered for every card by key, so a rebuilt card starts with what was
        // typed (default 1).
        var copies = StoreRows.ToDictionary(r => r.Key, r => r.Copies, StringComparer.Ordinal);
        var me = _s.Identity.DeviceId;
        // The hub id is passed only when this PC is the hub; the rows combine the store list, the
        // local registry (null off the hub) and the online map.
        var hubId = _s.KitchenPrint.IsHub ? me : null;
        var rows = Core.Kitchen.StorePrinters.Rows(_storeList, _s.KitchenPrint.NetPrinters?.List(), hubId, me, _here);
        var now = _s.ServerNow;

        StoreRows.Clear();
        foreach (var row in rows)
        {
            if (unsaved.TryGetValue(row.Key, out var kept))
                StoreRows.Add(kept);
            else
            {
                // A card is editable with sector rights, and for a new entry (one only in the
                // local registry) also only when this PC may manage the network plan.
                var vm = new StorePrinterRowViewModel(row, _sectors, me,
                    CanMapSectors && (!row.New || CanManageNet), now, SaveRowAsync, TestRowAsync);
                vm.InitCopies(copies.GetValueOrDefault(row.Key, 1));
                StoreRows.Add(vm);
            }
        }

        // Orphans are recomputed from the merged rows, so sectors covered by a printer still
        // pending in the registry are counted too.
        var orphans = Core.Kitchen.StorePrinters.Orphans(_sectors, rows).Select(s => s.Name).ToList();
        SectorsWithoutPrinter = orphans.Count == 0
            ? null
            : string.Join(", ", orphans) + ": sem impressora — os pedidos "
              + (orphans.Count == 1 ? "desse setor" : "desses setores") + " só aparecem na tela da Cozinha.";
        OnPropertyChanged(nameof(HasStoreRows));
    }

    /// <summary>
    /// Saves one card. A name error stops it before anything is sent. A new local entry is first
    /// registered with the store and then found again in the returned list by LocalKey and this
    /// device's id, since the update needs its store Id.
    /// </summary>
    private async Task SaveRowAsync(StorePrinterRowViewModel vm)
    {
        var error = vm.NameError;
        if (error is not null)
        {
            vm.Message = error;
            return;
        }
        vm.Busy = true;
        vm.Message = "Salvando…";
        try
        {
            var row = vm.Row;
            var printers = _storeList;
            // Adding one found online (or by IP) registers the printer with the store first.
            if (row.New && row.Local is { } entry)
            {
                printers = await _s.Kitchen.AddNetworkPrinterAsync(new KitchenNetworkPrinterInput(
                    entry.LocalKey, entry.Name, entry.Address, entry.Model.DisplayName, entry.PaperMm)).ConfigureAwait(true);
                var me = _s.Identity.DeviceId;
                var created = printers.FirstOrDefault(p => p.LocalKey == entry.LocalKey && p.DeviceId == me);
                if (created is null)
                {
                    vm.Message = "A loja não devolveu a impressora. Tente de novo.";
                    return;
                }
                // The row is rebuilt around the created store printer, so Change below can produce
                // an update for it.
                row = new Core.Kitchen.StorePrinterRow(created, entry, null);
            }

            // A null update means nothing changed. The list shown is then the one from the add, or
            // the cached _storeList.
            var update = Core.Kitchen.StorePrinters.Change(row, vm.Draft, vm.Copies, vm.CopiesChanged);
            if (update is not null && row.Printer is { } saved)
                printers = await _s.Kitchen.UpdatePrinterAsync(saved.Id, update).ConfigureAwait(true);

            vm.Busy = false;
            ShowStore(printers);
            StoreMessage = Core.Kitchen.StorePrinters.Clean(vm.Draft.Name) + ": salva.";
            _s.KitchenPrint.Kick(true); // local configuration changes act right away
        }
        catch (Core.Api.ApiException ex)
        {
            vm.Message = ex.Message;
        }
        finally
        {
            // Also runs when the save returns early or the API throws, so the card never stays
            // busy.
            vm.Busy = false;
        }
    }

    /// <summary>
    /// Labels the test with the card's first sector, or none; a null result from TestAsync shows
    /// the success text instead.
    /// </summary>
    private async Task TestRowAsync(StorePrinterRowViewModel vm)
    {
        vm.Message = "Imprimindo…";
        var sector = vm.Sectors.FirstOrDefault()?.Name;
        vm.Message = await _s.KitchenPrint.TestAsync(vm.Row.LocalKey, sector).ConfigureAwait(true)
                     ?? "Teste enviado para " + vm.Name + ".";
    }
}
