using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Core.Hub;
using Belbeza.Core.Sales;
using Belbeza.Core.Services;
using Belbeza.Desktop.Services;
using Key = System.Windows.Input.Key;
using ModifierKeys = System.Windows.Input.ModifierKeys;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// O mapa de MESAS ou CARTÕES: os cartões que o atendente pega, re-sincronizados com o servidor a cada 3 segundos
/// enquanto a tela está à vista. Um toque num cartão abre a conta daquela mesa; o teclado numérico abre pelo número.
/// O mesmo mapa serve Mesas e Cartões; o de Cartões pode ser embutido nas Mesas (ShowTabs).
/// </summary>
public sealed partial class TablesViewModel : ObservableObject, IActivatable, IDisposable, ICounterSalePage
{
    private readonly AppServices _s;
    private readonly DispatcherTimer _timer;
    private long? _version;                     // a última versão vista (a partir dela o hub devolve o novo)
    private bool _loading;
    private readonly bool _tabs;                // é o mapa dos cartões (a aba Cartões) em vez do de mesas
    private TablesViewModel? _tabsSection;      // o mapa dos cartões quando é embutido nas Mesas (ShowTabs)
    private PosViewModel? _counter;             // a venda no balcão das Mesas
    private bool _active;                       // a tela está a mostrar o mapa — só então sincroniza

    /// <summary>O comando de tela cheia (<c>Ctrl+Shift+F</c>): alterna a tela para CHEIA — só as Mesas, sem a navegação nem o cabeçalho da janela.</summary>
    [RelayCommand]
    private void ToggleFullScreen() => Shell?.ToggleFullScreen();

    /// <summary>O casco, para pedir o modo CHEIO e abrir outras telas.</summary>
    public ShellViewModel? Shell { get; init; }

    public TablesViewModel(AppServices s, bool tabs = false)
    {
        _s = s;
        _tabs = tabs;
        Words = TableWords.Of(tabs);
        Keypad = new TableKeypadViewModel(this);
        _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
        // Each tick reads the hub outbox and starts a refresh without awaiting it. Overlaps are
        // dropped by the _loading guard.
        _timer.Tick += (_, _) => { UpdateHubOutbox(); RefreshAsync(); };

        // O filtro de área e os chips (a primeira "Todas"; as outras vêm do servidor, por posição).
        AreaChips.Add(new ChipOption("", "Todas", () => Area, SetArea));
        // Só as Mesas acompanham o acesso aos Cartões e ao balcão.
        if (!tabs)
        {
            s.PropertyChanged += OnServicesChanged;
        }
        s.PropertyChanged += OnMeChanged;
    }

    /// <summary>O casco de serviços, para quem usa este mapa de fora.</summary>
    public AppServices Services => _s;

    /// <summary>Verdadeiro quando este mapa é o embutido nas Mesas (ShowTabs).</summary>
    public bool Embedded { get; init; }

    /// <summary>Verdadeiro nas Mesas quando o atendente atual pode abrir os Cartões.</summary>
    public bool HasTabsSection => !_tabs && !Embedded && Sections.CanOpen(_s.Me, Route.Tabs);

    /// <summary>Os Cartões (o mapa), vivos na própria tela das Mesas, alternados com estas.</summary>
    public TablesViewModel? TabsSection => _tabsSection;

    /// <summary>Alterna o mapa das MESAS para o dos CARTÕES, sem trocar de tela; sem o acesso aos Cartões volta às Mesas.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ShowGrid), nameof(ShowMesasGrid))] private bool showTabs;

    /// <summary>Verdadeiro nas Mesas próprias (nem Cartões nem embutidas) — o cabeçalho com os botões Cartões/Cozinha/balcão.</summary>
    public bool MesasCard => !_tabs && !Embedded;

    /// <summary>O cabeçalho com os contadores — nas telas sem o cabeçalho das Mesas.</summary>
    public bool ShowHeaderCounters => !MesasCard;

    /// <summary>O balcão nas Mesas: a venda à vista, sem abrir mesa — só nelas e para quem pode vender.</summary>
    public bool CanCounter => MesasCard && CounterSaleViewModel.Allowed(_s);

    /// <summary>A única venda no balcão do mapa, criada no primeiro uso.</summary>
    private PosViewModel CounterPos => _counter ??= CounterSaleViewModel.NewPos(_s);

    /// <summary>O botão 🧾 das Mesas (ao lado de Cartões/Cozinha): a venda no balcão.</summary>
    [RelayCommand]
    private void OpenCounter()
    {
        // Only one dialog at a time: a tap while another dialog is open does nothing. The counter
        // sale PosViewModel is created on first use and reused between openings.
        if (!CanCounter || _s.Dialog != null) return;
        _s.ShowAnchoredDialog(new CounterSaleViewModel(_s, CounterPos, Shell));
    }

    /// <summary>A grade das Mesas está à vista (não os Cartões); ligá-la volta às Mesas.</summary>
    public bool ShowGrid
    {
        get => !ShowTabs;
        set { if (value) ShowTabs = false; }
    }

    /// <summary>O botão da Cozinha — só nas telas não embutidas e com a permissão.</summary>
    public bool HasKitchen => !Embedded && Sections.CanOpen(_s.Me, Route.Kitchen);

    [RelayCommand]
    private void OpenKitchen()
    {
        if (HasKitchen) Shell?.Open(Route.Kitchen);
    }

    /// <summary>Com a troca do login, o acesso à Cozinha e ao teclado é relido.</summary>
    private void OnMeChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(AppServices.Me)) return;
        OnPropertyChanged(nameof(HasKitchen));
        OnPropertyChanged(nameof(ShowKeypad));
    }

    public bool ShowMesasGrid => ShowGrid;

    /// <summary>Com a troca do login, o acesso aos Cartões e ao balcão é relido; sem o acesso, o mapa dos Cartões
    /// embutido é fechado (com o aviso, se estava à vista).</summary>
    private void OnServicesChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(AppServices.Me)) return;
        OnPropertyChanged(nameof(HasTabsSection));
        OnPropertyChanged(nameof(CanCounter));
        // Only the Mesas map subscribes here. When access to Cartões remains, or the embedded map
        // was never created, there is nothing to tear down. Otherwise it is hidden first (with the
        // notice only if visible), then disposed so its timer and event handlers stop.
        if (HasTabsSection || _tabsSection is null) return;
        if (ShowTabs) { ShowTabs = false; _s.ShowNotice(Sections.ClosedNotice(_s.Me, Route.Tabs)); }
        _tabsSection.Dispose();
        _tabsSection = null;
        OnPropertyChanged(nameof(TabsSection));
    }

    partial void OnShowTabsChanged(bool value)
    {
        if (value)
        {
            // The flag is refused and reset when the attendant lacks access. The embedded map is
            // created lazily once and reused. It starts syncing only if this screen is itself
            // active; hiding it stops its timer.
            if (!HasTabsSection) { ShowTabs = false; return; }
            _tabsSection ??= new TablesViewModel(_s, true) { Embedded = true, Shell = Shell };
            OnPropertyChanged(nameof(TabsSection));
            if (_active) _tabsSection.Activated();
        }
        else _tabsSection?.Deactivated();
    }

    public void Dispose()
    {
        _timer.Stop();
        // Unsubscribes exactly what the constructor subscribed: OnServicesChanged only when this
        // is not the Cartões map. AppServices outlives this view model, so leaving a handler would
        // keep it alive.
        if (!_tabs) _s.PropertyChanged -= OnServicesChanged;
        _s.PropertyChanged -= OnMeChanged;
        _tabsSection?.Dispose();
        _tabsSection = null;
    }

    /// <summary>Avisado quando chega uma versão nova do mapa (não na primeira leitura).</summary>
    public event EventHandler? VersionChanged;

    [ObservableProperty] public partial string Area { get; private set; } = "";        // "" = Todas
    [ObservableProperty] private string query = "";
    [ObservableProperty] private bool onlyMine;
    [ObservableProperty] public partial string? Error { get; private set; }
    [ObservableProperty] public partial bool Loaded { get; private set; }
    [ObservableProperty] private int columns = 6;

    partial void OnQueryChanged(string value) => Rebuild();

    partial void OnOnlyMineChanged(bool value) => Rebuild();

    public TableSettings Settings { get; private set; } = new(true, Tables.FeeDefaultBp, false, 0, 30, null, null, null);
    public IReadOnlyList<TableSummary> Accounts { get; private set; } = [];
    public IReadOnlyList<TableMergedNumber> Merged { get; private set; } = [];
    public IReadOnlyList<TableArea> Areas { get; private set; } = [];

    public ObservableCollection<TableTile> Tiles { get; } = [];
    public ObservableCollection<ChipOption> AreaChips { get; } = [];

    public int OpenCount => Accounts.Count(t => Tables.DisplayStatus(t.Status) == "open");       // mesas prontas para receber
    public int PrebillCount => Accounts.Count(t => Tables.DisplayStatus(t.Status) == "prebill"); // aguardando pagamento

    /// <summary>O filtro da lista/grade: toda mesa, só mesas abertas, só pré-conta.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(FilterAll), nameof(FilterOpen), nameof(FilterPrebill))]
    public partial string StatusFilter { get; private set; } = "";
    public bool FilterAll => StatusFilter == "";
    public bool FilterOpen => StatusFilter == "open";
    public bool FilterPrebill => StatusFilter == "prebill";

    [RelayCommand]
    private void FilterStatus(string? status)
    {
        // Any value other than "open" or "prebill", including null, means all tables.
        StatusFilter = status is "open" or "prebill" ? status : "";
        Rebuild();
    }

    /// <summary>Preenchido pela venda no balcão.</summary>
    public string? StaleWarned { get; set; }

    // — os textos das duas telas: Mesas produz "Mesa"; Cartões, "Cartão" —
    public TableWords Words { get; }
    public string Title => Words.Many;
    public string FullScreenTip => Words.W("Tela cheia: só as Mesas, sem o menu (Ctrl+Shift+F)");
    public string AllTip => Words.W("Mostrar todas as mesas (abertas e pré-conta)");
    /// <summary>O nível (0/1/2/3) do atendente no módulo desta tela.</summary>
    public int Level => _s.Me?.Level(Module) ?? 0;
    public bool CanOperate => Level >= 2;
    /// <summary>Nível 3 (ou a permissão _see_all): vê e comanda as mesas de todo mundo.</summary>
    public bool SeesAll => Level >= 3 || (_s.Me?.Allows(Module + "_see_all") ?? false);
    public bool ShowMine => TableRequests.ShowMine(Settings, SeesAll);
    public bool HasAreas => AreaChips.Count > 1;
    public bool HasTiles => Tiles.Count > 0;
    public string EmptyText => Accounts.Count == 0
        ? (ShowKeypad ? Words.W("Nenhuma mesa aberta. Digite o número no teclado ao lado e toque em ✓ para abrir.") : Words.W("Nenhuma mesa aberta."))
        : Words.W("Nenhuma mesa com esses filtros.");
    public string SearchHint => Words.W("Nº da mesa");

    private void SetArea(string id)
    {
        Area = id;
        foreach (var b in AreaChips) b.Refresh();
        Rebuild();
    }

    // --- o serviço e o módulo desta tela (mapa de mesas ou de cartões) -----------------------

    public bool IsTabs => _tabs;
    public TableService Service => _tabs ? _s.Tabs : _s.Tables;
    public string Module => _tabs ? "tabs" : "tables";
    /// <summary>Nos cartões, quem tem ao menos o nível 1 nas mesas pode vincular.</summary>
    public bool CanLink => _tabs && (_s.Me?.Level("tables") ?? 0) >= 1;

    // — atualização periódica: o hub é a fonte de mesas E cartões —
    public void Activated()
    {
        _active = true;
        // Clearing the version makes the next LiveAsync return the full snapshot. Changes missed
        // while the screen was hidden are never diffed against a stale version.
        _version = null;                // volta do modo off: o próximo live traz o instantâneo inteiro
        UpdateHubOutbox();
        RefreshAsync();
        _timer.Start();
        // O acesso pode ter mudado enquanto a tela estava escondida.
        OnPropertyChanged(nameof(HasTabsSection));
        OnPropertyChanged(nameof(CanCounter));
        if (ShowTabs) _tabsSection?.Activated();   // os Cartões embutidos à vista também sincronizam
    }

    /// <summary>O texto do aviso da fila do hub (o que falta enviar); vazio = não mostra.</summary>
    [ObservableProperty] public partial string HubOutboxText { get; private set; } = "";

    /// <summary>Lê a fila do hub (sem drenar) e monta o texto do aviso.</summary>
    private void UpdateHubOutbox()
    {
        var (queued, online) = _s.Hub.Outbox();
        // The banner is shown as online when the hub reports online or the app itself is offline.
        // Then an offline app is not also told the hub queue is stuck.
        HubOutboxText = HubCentralReport.OfflineBanner(queued, online || !_s.Online);
    }

    public void Deactivated()
    {
        _active = false;
        _timer.Stop();      // quem sai da tela para de sincronizar as mesas
        _tabsSection?.Deactivated();
    }

    /// <summary>Atualiza do hub (desde a última versão) e remonta — o filtro de área vem dele.</summary>
    public async Task RefreshAsync(bool force = false)
    {
        // One refresh at a time: the 3-second tick and an Activated or forced call can overlap
        // while a slow LiveAsync is pending, and the second caller simply returns. The finally
        // resets the flag even on failure, so the next tick retries.
        if (_loading) return;
        _loading = true;
        try
        {
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(20));
            // A forced refresh passes a null version and gets the whole snapshot. Otherwise only
            // what changed since _version comes back. The 20-second token bounds a hung request so
            // _loading cannot stay set.
            var live = await Service.LiveAsync(force ? null : _version, cts.Token);
            _s.ReportConnection(true);
            Error = null;
            Settings = live.Settings;
            Keypad.SettingsChanged();                 // as permissões e os cartões da seleção mudam com a configuração
            OnPropertyChanged(nameof(ShowMine));
            // When the settings no longer offer the "only mine" filter, a lingering OnlyMine would
            // hide tables with no visible switch to undo it, so it is turned off here. That
            // triggers Rebuild through OnOnlyMineChanged.
            if (!ShowMine && OnlyMine) OnlyMine = false;
            // The version is captured before it is overwritten, so the first snapshot (before
            // null) raises no VersionChanged. A later change with a different version does.
            var before = _version;
            if (live.Changed)
            {
                _version = live.Version;
                Accounts = live.Accounts;
                Merged = live.Merged ?? [];
                Areas = live.Areas ?? [];
                RebuildAreas();
                // Só avisa a mudança de versão quando já havia uma versão anterior.
                if (before is not null && live.Version != before.Value) VersionChanged?.Invoke(this, EventArgs.Empty);
            }
            // Rebuild runs even when nothing changed, because the idle state of each tile depends
            // on the server clock and Settings.IdleMinutes, which move without a new version.
            Rebuild();
        }
        catch (ApiException e)
        {
            if (e.Offline) _s.ReportConnection(false);
            // A permission denial message takes priority over the offline or generic error text.
            Error = Denied.Of(_s, e, _tabs ? Route.Tabs : Route.Tables) ?? (e.Offline ? Words.W("Sem internet: as mesas funcionam só online. Aguarde a conexão voltar.") : Words.Error(e));
        }
        catch (Exception e) when (e is not OutOfMemoryException and not StackOverflowException)
        {
            App.Log(e);
            Error = Words.W("Não foi possível atualizar as mesas agora. Tentando de novo…");
        }
        finally { _loading = false; Loaded = true; }
    }

    private void RebuildAreas()
    {
        var current = Area;
        AreaChips.Clear();
        // The "Todas" chip is always first. The server areas follow ordered by Position, then
        // FromNumber, so equal positions keep a stable order.
        AreaChips.Add(new ChipOption("", "Todas", () => Area, SetArea));
        foreach (var a in Areas.OrderBy(a => a.Position).ThenBy(a => a.FromNumber))
        {
            AreaChips.Add(new ChipOption(a.Id, a.Name, () => Area, SetArea));
        }
        // A selected area that disappeared from the server falls back to "" (all). Otherwise the
        // filter would match no area and the grid would look empty.
        if (current.Length > 0 && Areas.All(a => a.Id != current)) Area = "";
        OnPropertyChanged(nameof(HasAreas));
    }

    private void Rebuild()
    {
        var now = _s.ServerNow;
        var area = Areas.FirstOrDefault(a => a.Id == Area);
        var tiles = TableBoard.Filter(Accounts, StatusFilter, area, OnlyMine, Query)
                          .Select(a => new TableTile(a, now, Settings.IdleMinutes, Words)).ToList();
        // Tiles are rebuilt only when count, order, S, Opened or Idle differ from what is shown. A
        // sync that brings nothing new leaves the collection untouched, so the grid keeps its
        // scroll position. A field shown on a tile but not compared here will not refresh until
        // one of those changes. The header counts come from every account, filtered out or not.
        OnPropertyChanged(nameof(OpenCount));
        OnPropertyChanged(nameof(PrebillCount));
        OnPropertyChanged(nameof(EmptyText));
        if (tiles.Count == Tiles.Count && tiles.Zip(Tiles)
                .All(p => p.First.S == p.Second.S && p.First.Opened == p.Second.Opened && p.First.Idle == p.Second.Idle))
            return;   // zero atualização = zero desenho (a grade rola livre, sem o "tremor" a cada 3s)
        Tiles.Clear();
        foreach (var t in tiles) Tiles.Add(t);
        OnPropertyChanged(nameof(HasTiles));
    }

    // --- ações -----------------------------------------------------------------------------

    [RelayCommand]
    private void Open(TableTile? tile)
    {
        if (tile is not null && _s.Dialog is null) _s.ShowDialog(new TableAccountViewModel(_s, this, tile.Id));
    }

    /// <summary>Abre a conta de uma mesa pelo id.</summary>
    public void ShowAccount(string id) => _s.ShowDialog(new TableAccountViewModel(_s, this, id));

    /// <summary>O teclado numérico para abrir a mesa pelo número.</summary>
    public TableKeypadViewModel Keypad { get; }

    /// <summary>As Mesas mostram o teclado quando quem está atendendo pode comandá-las.</summary>
    public bool ShowKeypad => CanOperate;

    /// <summary>Verdadeiro só nos cartões com numeração automática.</summary>
    public bool Sequential => _tabs && !TableRequests.ManualNumbering(Settings);

    /// <summary>O teclado físico no mapa (dígitos, vírgula, ⌫, Esc, ⏎) vai ao teclado da tela. Devolve se o atalho
    /// pertence ao mapa agora; com os Cartões embutidos à vista, o atalho é deles.</summary>
    public bool HandleKey(Key key, ModifierKeys modifiers, bool inText)
    {
        // While the embedded Cartões are showing, every key belongs to them, and the Mesas keypad
        // never sees it.
        if (ShowTabs) return _tabsSection?.HandleKey(key, modifiers, inText) ?? false;
        // Keys typed into a text box, keys from attendants without the keypad, and combinations
        // with Ctrl or Alt are never taken. Shift is let through only so shifted digit keys still
        // reach KeyDigit. The shortcuts below require no modifier at all.
        if (inText || !ShowKeypad || modifiers is not (ModifierKeys.None or ModifierKeys.Shift)) return false;
        if (modifiers == ModifierKeys.None)
            if (KeyDigit(key) is { } d) return Keypad.Type((char)('0' + d));

        if (modifiers != ModifierKeys.None) return false;
        switch (key)
        {
            case Key.OemComma:
            case Key.Decimal: return Keypad.Type(',');
            case Key.Back: Keypad.BackCommand.Execute(null); return true;              // apagar o último dígito
            case Key.Escape:
                // NÃO consome quando o teclado já está VAZIO na pergunta do número, sem mensagem.
                if (Keypad.AskingNumber && Keypad.IsEmpty && Keypad.Message is null) return false;
                Keypad.ClearCommand.Execute(null); return true;                       // apagar o número
            case Key.Enter:
                // Vazio na pergunta do número (fora do sequencial) não é deste atalho — passa adiante, como o Esc.
                if (Keypad.AskingNumber && Keypad.IsEmpty && !Sequential) return false;
                // Enter is consumed even when the confirm command cannot run, so it does not fall
                // through to another handler.
                if (Keypad.ConfirmCommand.CanExecute(null)) Keypad.ConfirmCommand.Execute(null);
                return true;                                                          // = tocar no ✓ do teclado da tela
            default: return false;
        }
    }

    /// <summary>O dígito da linha de cima do teclado ou do teclado numérico.</summary>
    private static int? KeyDigit(Key key) => key switch
    {
        >= Key.D0 and <= Key.D9 => key - Key.D0,
        >= Key.NumPad0 and <= Key.NumPad9 => key - Key.NumPad0,
        _ => null,
    };

    /// <summary>Abre a mesa: o aviso de "a mesa foi aberta por" se ela não está visível; a conta, se só pode ver ou a mesa
    /// não aceita itens; o gate do atendente quando exigido; senão a seleção da mesa.</summary>
    public void LaunchOn(TableAccount account, string? openedFor = null, TableWaiterResolved? waiter = null)
    {
        // Visible == false is tested explicitly, so a null Visible takes the normal path. A table
        // hidden from this attendant closes the open dialog and shows who it was opened for
        // instead of the account.
        if (account.Visible == false)
        {
            _s.CloseDialog();
            _s.ShowNotice(TableRequests.OpenedFor(Words, account.TableNumber, openedFor));
        }
        else if (!CanOperate || !TableRequests.AcceptsItems(account.Status))
            ShowAccount(account.Id);        // só vê (ou já está paga): a conta, sem abrir seleção que vai ser recusada
        else if (waiter is null && WaiterGate.Start(_s.Me?.WaiterLoginRequired ?? true) == WaiterGateStep.Ask)
            _s.ShowOverlay(new WaiterGateViewModel(_s, this, account));
        else _s.ShowDialog(new TableLaunchViewModel(_s, this, account, waiter));
    }

    /// <summary>Lê a conta pelo id e a abre; devolve a mensagem de erro, ou nulo.</summary>
    public async Task<string?> GoToAccountAsync(string id, TableWaiterResolved? waiter = null)
    {
        try { LaunchOn(await Service.GetAsync(id), waiter: waiter); return null; }
        catch (ApiException e) { return Words.Error(e); }
        catch (Exception e) when (e is not OutOfMemoryException and not StackOverflowException)
        {
            App.Log(e);
            return Words.W("Não foi possível abrir a mesa agora. Tente de novo.");
        }
    }

    /// <summary>Abre a conta pelo número (sem número, a próxima da sequência), em nome do garçom que se identificou,
    /// e segue para o lançamento nela; devolve a mensagem de erro, ou nulo.</summary>
    public async Task<string?> OpenAndLaunchAsync(int? number, TableWaiterResolved? waiter = null)
    {
        try
        {
            var opened = _tabs || number is null
                ? await Service.OpenTabAsync(_tabs, 1, null, null, waiter?.UserId, number)
                : await Service.OpenAsync(number.Value, 1, null, waiter?.UserId);
            // The map shows the new account without waiting for the next tick.
            _ = RefreshAsync(true);
            LaunchOn(opened, waiter?.Name, waiter);
            return null;
        }
        catch (ApiException e) { return number is { } n ? Words.Error(e, n) : Words.Error(e); }
        catch (Exception e) when (e is not OutOfMemoryException and not StackOverflowException)
        {
            App.Log(e);
            return Words.W("Não foi possível abrir a mesa agora. Tente de novo.");
        }
    }
}
