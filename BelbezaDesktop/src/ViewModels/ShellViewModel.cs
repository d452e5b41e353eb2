using System.Collections.ObjectModel;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Core.Hub;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

public sealed partial class ShellViewModel : ObservableObject, IDisposable
{
    readonly AppServices _s;
    readonly Dictionary<Route, object> _pages = [];
    /// <summary>
    /// The clock refreshes every 20 seconds, so the minute shown can lag by up to that long.
    /// </summary>
    readonly DispatcherTimer _clock = new() { Interval = TimeSpan.FromSeconds(20) };
    string id = "";
    bool _disposed;
    bool _hubPasswordDismissed;
    HubFirewallState? _firewallDismissed;
    Route _lastAppRoute;

    /// <summary>
    /// The pt-BR culture gives Portuguese day and month abbreviations. The text is re-read on every
    /// clock tick.
    /// </summary>
    public string Now => DateTime.Now.ToString("ddd, dd 'de' MMM · HH:mm", new System.Globalization.CultureInfo("pt-BR"));
    public ObservableCollection<object> Menu { get; } = [];

    public ShellViewModel(AppServices s)
    {
        _s = s;
        _clock.Tick += OnClock; _clock.Start();
        _s.PropertyChanged += OnServicesChanged;
        _s.Sales.OutboxChanged += OnOutboxChanged;
        Updates = s.Updates;
        _s.Devices.Start();
        _s.Hub.Changed += OnHubChanged;
        BuildMenu();
        UpdateHubFirewall();
        StartAsync();
    }

    /// <summary>The PDV is operating on the local computer instead of the store PC.</summary>
    public bool OfflineSession => _s.OfflineSession;

    public bool ShowHubPassword => _s.HubSessionMissing && !_hubPasswordDismissed;

    public string HubPassword
    {
        get => id;
        // Typing clears the previous error and re-evaluates whether the confirm button is enabled.
        set { id = value; HubPasswordError = null; ConfirmHubPasswordCommand.NotifyCanExecuteChanged(); }
    }

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ConfirmHubPasswordCommand))]
    public partial bool HubPasswordBusy { get; private set; }

    [ObservableProperty]
    public partial string? HubPasswordError { get; private set; }

    public event EventHandler? HubPasswordAccepted;

    /// <summary>
    /// Confirming needs a non-empty password and no confirmation already running.
    /// </summary>
    bool CanConfirmHubPassword() => !HubPasswordBusy && HubPassword.Length > 0;

    [RelayCommand(CanExecute = nameof(CanConfirmHubPassword))]
    async Task ConfirmHubPasswordAsync()
    {
        HubPasswordBusy = true;
        try
        {
            string? error = await _s.HubConfirmPasswordAsync(HubPassword).ConfigureAwait(true);
            if (error is null)
            {
                // The typed password is cleared before listeners are told it was accepted.
                HubPassword = "";
                HubPasswordAccepted?.Invoke(this, EventArgs.Empty);
                _s.ShowNotice("Pronto: este computador usa o computador da loja, inclusive sem internet.");
            }
            // A null error also clears any message left from an earlier failed attempt.
            HubPasswordError = error;
        }
        finally
        {
            HubPasswordBusy = false;
            // A successful confirmation can clear HubSessionMissing, so the prompt's visibility is
            // re-evaluated whatever the outcome.
            OnPropertyChanged(nameof(ShowHubPassword));
        }
    }

    [RelayCommand]
    void DismissHubPassword()
    {
        // The dismissal lasts for the life of this view model. The prompt stays hidden even if the
        // session is still missing.
        _hubPasswordDismissed = true;
        OnPropertyChanged(nameof(ShowHubPassword));
    }

    void OnHubChanged(object? sender, EventArgs e)
        => Ui.Post(() => { if (!_disposed) UpdateHubFirewall(); });

    [ObservableProperty]
    public partial string? HubFirewallNotice { get; private set; }

    [ObservableProperty]
    public partial bool HubFirewallCanAllow { get; private set; }

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(AllowHubFirewallCommand))]
    public partial bool HubFirewallBusy { get; private set; }

    void UpdateHubFirewall()
    {
        var check = _s.Hub.Firewall;
        string? notice = HubFirewallTexts.Notice(check);
        // Closing the alert once keeps it out of the way until the network state really changes.
        HubFirewallNotice = notice is not null && check?.State != _firewallDismissed ? notice : null;
        HubFirewallCanAllow = check?.NeedsRules == true;
        HubFirewallBusy = _s.Hub.FirewallBusy;
    }

    bool CanAllowHubFirewall() => !HubFirewallBusy;

    [RelayCommand(CanExecute = nameof(CanAllowHubFirewall))]
    async Task AllowHubFirewallAsync()
    {
        HubFirewallBusy = true;
        string message = await _s.Hub.AllowFirewallAsync().ConfigureAwait(true);
        _s.ShowNotice(message);
        UpdateHubFirewall();
    }

    [RelayCommand]
    async Task RecheckHubFirewallAsync()
    {
        await _s.Hub.CheckFirewallAsync().ConfigureAwait(true);
        UpdateHubFirewall();
        if (_s.Hub.Firewall?.State is HubFirewallState.Ok)
            _s.ShowNotice("Tudo certo: os celulares conseguem achar este computador.");
    }

    [RelayCommand]
    void DismissHubFirewall()
    {
        // This remembers the state, not the text, so a new notice for the same state stays hidden
        // while any other state shows again.
        _firewallDismissed = _s.Hub.Firewall?.State;
        HubFirewallNotice = null;
    }

    void OnClock(object? sender, EventArgs e)
    {
        // The clock stops for good once no operator is signed in. Nothing here restarts it.
        if (_s.Operator is null) { _clock.Stop(); return; }
        OnPropertyChanged(nameof(Now));
    }

    /// <summary>
    /// This is posted for the same reason, and it is fire-and-forget: the pending count is updated
    /// whenever the query finishes.
    /// </summary>
    void OnOutboxChanged(object? sender, EventArgs e) => Ui.Post(() => { if (!_disposed) RefreshPendingAsync(); });

    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        _clock.Stop();
        _clock.Tick -= OnClock;
        _s.PropertyChanged -= OnServicesChanged;
        _s.Sales.OutboxChanged -= OnOutboxChanged;
        _s.Hub.Changed -= OnHubChanged;
        _s.Devices.Stop();
        (Page as IActivatable)?.Deactivated();
        // Only cached pages are disposed here. A denied page was never stored in _pages.
        foreach (object page in _pages.Values) (page as IDisposable)?.Dispose();
        _pages.Clear();
        Page = null;
    }

    /// <summary>Exposed to the shell for the runtime Visual switch.</summary>
    public AppServices Services => _s;

    /// <summary>True while the full-quality visual is in use (the gear draws a check then).</summary>
    public bool RichVisual => Visuals.IsRich;

    public string VisualTip => Visuals.IsRich
        ? "Visual em alta qualidade — clique para a versão leve (mais rápida)"
        : "Visual leve (mais rápido) — clique para alta qualidade";

    /// <summary>Top-right gear shortcut. Applies the Visual instantly across open screens.</summary>
    [RelayCommand]
    void ToggleVisual() => Visuals.Save(_s.Store, Visuals.IsRich ? "lite" : "rich");

    /// <summary>True while the dark theme is applied (the toggle button highlights then).</summary>
    public bool DarkTheme => Theme.IsDark;

    public string ThemeTip => Theme.IsDark ? "Tema escuro — clique para o claro" : "Tema claro — clique para o escuro";

    /// <summary>Applies and saves the given theme (light when none is given).</summary>
    [RelayCommand]
    void SetTheme(string? theme)
    {
        Theme.Save(_s.Store, theme ?? "light");
        OnPropertyChanged(nameof(DarkTheme));
        OnPropertyChanged(nameof(ThemeTip));
    }

    /// <summary>Top-right gear shortcut: one click switches between dark and light. The button
    /// highlights while the dark theme is on. Applies instantly across open screens.</summary>
    [RelayCommand]
    void ToggleTheme() => SetTheme(Theme.IsDark ? "light" : "dark");

    /// <summary>The update banner's state.</summary>
    public UpdateService Updates { get; }

    /// <summary>The page currently open.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(FullScreen))]
    public partial Route Current { get; private set; }

    [ObservableProperty]
    public partial object? Page { get; private set; }

    [ObservableProperty]
    public partial bool Collapsed { get; set; }

    [ObservableProperty]
    public partial int PendingSales { get; private set; }

    public string OperatorName => _s.Me?.User.Name ?? _s.Operator ?? "";

    /// <summary>The account e-mail, shown under the name in the window bar like before.</summary>
    public string OperatorEmail => _s.Operator ?? "";

    /// <summary>The store's own name (falls back to whatever the activation screen remembered).</summary>
    public string CompanyName => _s.Me?.CompanyName is { Length: > 0 } name ? name : _s.Identity.CompanyName ?? "";
    public string Initials
    {
        get
        {
            // Words that do not start with a letter are ignored. "Ana Maria Souza" gives "AS",
            // "ana" gives "A", and an empty name gives "?".
            var parts = OperatorName.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Where(p => char.IsLetter(p[0])).ToArray();
            if (parts.Length == 0) return "?";
            return (parts.Length > 1 ? $"{parts[0][0]}{parts[^1][0]}" : $"{parts[0][0]}").ToUpperInvariant();
        }
    }

    async Task StartAsync()
    {
        // An API failure on refresh is ignored so an offline start still reaches the pending count
        // and background sync.
        try { await _s.RefreshMeAsync(); } catch (ApiException) { }
        await RefreshPendingAsync();
        // The sync runs without being awaited.
        _ = _s.BackgroundSyncAsync();
    }

    async Task RefreshPendingAsync()
    {
        PendingSales = await _s.PendingSalesAsync();
    }

    void OnServicesChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (_disposed) return;
        // Session-state changes only affect the hub prompt and offline flag, so the menu is not
        // rebuilt for them.
        if (e.PropertyName is nameof(AppServices.HubSessionMissing) or nameof(AppServices.OfflineSession))
        {
            OnPropertyChanged(nameof(ShowHubPassword));
            OnPropertyChanged(nameof(OfflineSession));
            return;
        }
        // Only a change of the store profile rebuilds the menu and refreshes the identity, device
        // links and device status.
        if (e.PropertyName != nameof(AppServices.Me)) return;
        BuildMenu();
        OnPropertyChanged(nameof(OperatorName));
        OnPropertyChanged(nameof(CompanyName));
        OnPropertyChanged(nameof(Initials));
        OnPropertyChanged(nameof(PrinterStatusLink));
        OnPropertyChanged(nameof(ScaleStatusLink));
        Devices.Refresh();
    }

    /// <summary>
    /// This flattens groups into their items. Any top-level entry that is not a group must be a
    /// MenuItemViewModel, which BuildMenu guarantees.
    /// </summary>
    IEnumerable<MenuItemViewModel> Allowed => Menu.SelectMany<object, MenuItemViewModel>(e => e is MenuGroupViewModel g ? g.Items : [(MenuItemViewModel)e]);

    /// <summary>Whether the active store could actually use `route` right now.</summary>
    public bool CanOpen(Route route) => Sections.CanOpen(_s.Me, route);

    Route FirstAllowed(Route? except = null)
    {
        var first = Allowed.FirstOrDefault(i => i.Route != except);
        // Settings is the fallback when every menu item is filtered out or equals the excluded
        // route.
        return first is not null ? first.Route : Route.Settings;
    }

    MenuItemViewModel Item(Route route, string label, string icon, Route? parent = null)
        => new(route, label, icon, this, parent);

    void BuildMenu()
    {
        bool Ok(MenuItemViewModel m) => CanOpen(m.Route);

        var store = _s.Me; // null while offline — the cached catalogue still builds the menu
        List<object> menu =
        [
            Item(Route.Home, "Início", "Icon.Home"),
            new MenuGroupViewModel("Vendas", "Icon.Bag",
            [
                Item(Route.Cash, "Caixa", "Icon.Cash"),
                Item(Route.Pdv, "PDV", "Icon.Scan"),
                Item(Route.Pizzeria, "Pizzaria", "Icon.Pizza"),
                Item(Route.Acai, "Açaí", "Icon.Acai"),
                Item(Route.Sorveteria, "Sorveteria", "Icon.Sorvete"),
                Item(Route.Hamburgueria, "Hamburgueria", "Icon.Burger"),
                Item(Route.Sales, "Vendas", "Icon.Receipt"),
                Item(Route.Tables, "Mesas", "Icon.Table", Route.Sales),
                Item(Route.Tabs, "Comandas", "Icon.Tab", Route.Sales),
                Item(Route.Comandeira, "Comandeira", "Icon.Scale", Route.Sales),
                Item(Route.Kitchen, "Cozinha", "Icon.Chef", Route.Sales),
                Item(Route.Quotes, "Orçamentos", "Icon.Bag"),
                Item(Route.Promotions, "Promoções", "Icon.PercentTag"),
            ]),
            new MenuGroupViewModel("Cadastros", "Icon.Folder",
            [
                Item(Route.Customers, "Clientes", "Icon.People"),
                Item(Route.Suppliers, "Fornecedores", "Icon.Truck"),
            ]),
            Item(Route.Inventory, "Estoque", "Icon.Stack"),
            new MenuGroupViewModel("Outros", "Icon.Grid",
            [
                Item(Route.Finance, "Financeiro", "Icon.Wallet"),
                Item(Route.Reports, "Relatórios", "Icon.Chart"),
                Item(Route.Printers, "Impressoras", "Icon.Printer"),
                Item(Route.Settings, "Ajustes", "Icon.Gear"),
            ]),
        ];

        Menu.Clear();
        foreach (object candidate in menu)
        {
            if (candidate is MenuItemViewModel item) { if (Ok(item)) Menu.Add(item); continue; }
            var group = (MenuGroupViewModel)candidate;
            List<MenuItemViewModel> groupItems = [.. group.Items.Where(Ok)];
            // A group with a single allowed item is flattened into a plain top-level item. A group
            // with none is left out.
            if (groupItems.Count == 1) Menu.Add(groupItems[0]);
            else if (groupItems.Count > 1)
            {
                foreach (MenuItemViewModel child in groupItems)
                {
                    // A child whose parent route is also visible in the same group is indented one
                    // level deeper. For example, Mesas sits at depth 2 under Vendas when Vendas is
                    // allowed, and at depth 1 when it is not.
                    child.Depth = child.Parent is { } parentRoute && groupItems.Any(x => x.Route == parentRoute) ? 2 : 1;
                }
                // The group is rebuilt with only the allowed items, and its icon is picked again
                // from the label.
                Menu.Add(new MenuGroupViewModel(group.Label, group.Label switch
                {
                    "Vendas" => "Icon.Bag", "Cadastros" => "Icon.Folder", _ => "Icon.Grid",
                }, groupItems));
            }
        }

        // Pages belong to the active store's sections. The section may close while an
        // operator is still on that screen (the store is switched elsewhere, or this is a
        // logout sweeping the cache).
        Route? closed = null;
        // The key list is copied with ToList because entries are removed from _pages inside the
        // loop, and changing a Dictionary while enumerating it throws.
        foreach (Route route in _pages.Keys.Where(r => !CanOpen(r)).ToList())
        {
            object page = _pages[route];
            _pages.Remove(route);
            // Only the page on screen needs deactivating and replacing. Pages cached in the
            // background are just dropped and disposed.
            if (Page == page)
            {
                closed = route;
                _s.CloseAllDialogs(); // an open action panel of a closed screen is equally gone
                (page as IActivatable)?.Deactivated();
                Page = null;
            }
            (page as IDisposable)?.Dispose();
        }
        if (closed is { } closedRoute)
        {
            // The closed route is excluded so the operator never lands back on it. FirstAllowed
            // falls back to Settings when no menu item is left.
            Open(FirstAllowed(closedRoute));
            _s.ShowNotice(Sections.ClosedNotice(_s.Me, closedRoute));
        }

        // Page is null on the first build from the constructor. While offline (store null) the
        // current route is kept, because the cached catalogue still decides access.
        if (Page is null)
        {
            // A permission change while online can make the current screen disallowed — without this
            // the content area keeps showing a page the operator just lost access to.
            Open(store is null || CanOpen(Current) ? Current : FirstAllowed());
        }
        else if (Page is AccessDeniedViewModel denied && CanOpen(denied.Route))
        {
            // The store the operator was switched INTO gives this operator that screen, so the
            // stale "no access" notice is replaced by the screen itself.
            Open(denied.Route);
        }

        foreach (MenuItemViewModel item in Allowed) item.Refresh();
    }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(FullScreen))]
    public partial bool FullScreenOn { get; private set; }

    /// <summary>Whether the current screen CAN be brought full screen at all.</summary>
    public static bool SupportsFullScreen(Route route) => route is Route.Pdv
        or Route.Tables or Route.Tabs or Route.Comandeira or Route.Pizzeria
        or Route.Acai or Route.Sorveteria or Route.Hamburgueria or Route.Kitchen;

    /// <summary>Depends on `Current` too: going off to the not-allowed screen has to release
    /// the whole-window presentation, since that notice belongs to the normal window.</summary>
    public bool FullScreen => SupportsFullScreen(Current) && FullScreenOn && Page is not AccessDeniedViewModel;

    public void ToggleFullScreen()
    {
        // Routes without full-screen support, and the denied notice, ignore the toggle. This keeps
        // FullScreenOn from being set where it would have no effect.
        if (!SupportsFullScreen(Current) || Page is AccessDeniedViewModel) return;
        FullScreenOn = !FullScreenOn;
    }

    /// <summary>One button in the bottom bar both enters and leaves the PDV, so the operator can
    /// always get back to the screen it brought them from.</summary>
    public void TogglePdv()
    {
        if (Current == Route.Pdv) { LeavePdv(); return; }
        Open(Route.Pdv);
    }

    void LeavePdv()
    {
        // This goes back to the last non-PDV screen if it is still allowed. Otherwise it goes to
        // the first allowed screen other than Pdv.
        Open(_lastAppRoute is not Route.Pdv && CanOpen(_lastAppRoute) ? _lastAppRoute : FirstAllowed(Route.Pdv));
    }

    /// <summary>From a tile's "Venda anotada" chip: opens Comandas showing that one account.</summary>
    public void OpenTab(string id)
    {
        Open(Route.Tabs);
        // The page is a TablesViewModel only if Open succeeded. A denied route leaves an
        // AccessDeniedViewModel, and the jump is skipped.
        if (Page is TablesViewModel tabs) tabs.ShowAccount(id);
    }

    /// <summary>Same jump for the Mesas tile's <i>Conta aberta</i> chip and the comandeira history:
    /// Mesas serves both shapes (Quantos lugares? versus Quantas comandas?), so the chip names which
    /// one the account is actually in instead of always dumping the waiter in the wrong list.</summary>
    public void OpenTableAccount(bool tabs, string accountId)
    {
        Route route = tabs ? Route.Tabs : Route.Tables;
        Open(route);
        // Open may show the access-denied page instead, so the account is only selected when the
        // requested route really became current.
        if (Current == route && Page is TablesViewModel view) view.ShowAccount(accountId);
    }

    public void Open(Route route)
    {
        if (_disposed) return;
        if (!CanOpen(route)) { ShowDenied(route); return; }
        if (!_pages.TryGetValue(route, out object? page))
        {
            page = route switch
            {
                Route.Home => new HomeViewModel(_s, this),
                Route.Sales => new SalesViewModel(_s) { Shell = this },
                Route.Quotes => new QuotesViewModel(),
                Route.Pdv => new PdvViewModel(_s) { Shell = this },
                Route.Cash => new CashViewModel(_s),
                Route.Settings => new SettingsViewModel(_s, this),
                Route.Customers => new PartiesViewModel(_s, PartyKind.Customers),
                Route.Suppliers => new PartiesViewModel(_s, PartyKind.Suppliers),
                Route.Inventory => new InventoryViewModel(_s),
                Route.Finance => new FinanceViewModel(_s),
                Route.Printers => new PrintersViewModel(_s),
                Route.Scales => new ScalesViewModel(_s),
                Route.Promotions => new PromotionsViewModel(_s),
                Route.Tables => new TablesViewModel(_s, tabs: false) { Shell = this },
                Route.Tabs => new TablesViewModel(_s, tabs: true) { Shell = this },
                Route.Comandeira => new ComandeiraViewModel(_s) { Shell = this },
                Route.Pizzeria => new PizzeriaViewModel(_s) { Shell = this },
                Route.Acai => new PizzeriaViewModel(_s, ComposedLine.Acai) { Shell = this },
                Route.Sorveteria => new PizzeriaViewModel(_s, ComposedLine.Sorvete) { Shell = this },
                Route.Hamburgueria => new PizzeriaViewModel(_s, ComposedLine.Burger) { Shell = this },
                Route.Kitchen => new KitchenViewModel(_s) { Shell = this },
                _ => new ReportsViewModel(_s),
            };
            _pages[route] = page;
        }
        // Pdv is never stored, so leaving the PDV can return to the screen the operator came from.
        if (route != Route.Pdv) _lastAppRoute = route;
        // Reopening the page already shown skips Deactivated, but Activated below still runs
        // again.
        if (Page != page) (Page as IActivatable)?.Deactivated();
        // Every navigation drops full screen, so a new screen always starts in the normal window.
        FullScreenOn = false;
        Current = route;
        Page = page;
        // FullScreen also depends on Page, which carries no notify attribute for it, so it is
        // raised by hand here.
        OnPropertyChanged(nameof(FullScreen));
        (page as IActivatable)?.Activated();
        foreach (MenuItemViewModel item in Allowed) item.Refresh();
    }

    void ShowDenied(Route route)
    {
        (Page as IActivatable)?.Deactivated();
        FullScreenOn = false;
        Current = route;
        // The denied page is never cached in _pages. A fresh one is built each time, and its
        // button reopens the first other allowed route.
        Page = new AccessDeniedViewModel(route, () => Open(FirstAllowed(route)));
        OnPropertyChanged(nameof(FullScreen));
        foreach (MenuItemViewModel item in Allowed) item.Refresh();
    }

    [RelayCommand]
    void ToggleMenu() => Collapsed = !Collapsed;

    /// <summary>The small printer/scale icons next to the clock.</summary>
    public DeviceStatus Devices => _s.Devices;

    /// <summary>
    /// When the store cannot open printers from the status icon, a null command leaves the icon
    /// unlinked.
    /// </summary>
    public IRelayCommand? PrinterStatusLink =>
        Sections.CanOpenFromStatus(_s.Me, Route.Printers) ? OpenPrinterStatusCommand : null;

    public IRelayCommand? ScaleStatusLink =>
        Sections.CanOpenFromStatus(_s.Me, Route.Scales) ? OpenScaleStatusCommand : null;

    [RelayCommand]
    void OpenPrinterStatus() => OpenDevice(Route.Printers);

    [RelayCommand]
    void OpenScaleStatus() => OpenDevice(Route.Scales);

    void OpenDevice(Route route)
    {
        Devices.Refresh();
        // Access is checked again at click time because the store profile may have changed since
        // the link was bound.
        if (Sections.CanOpenFromStatus(_s.Me, route)) Open(route);
    }

    [RelayCommand]
    void Logout()
    {
        // The warning about pending offline sales uses singular or plural to match the count.
        string msg = PendingSales <= 0
            ? "Outra pessoa poderá entrar com o e-mail e a senha do PDV."
            : $"Há {PendingSales} {(PendingSales == 1 ? "venda" : "vendas")} sem internet aguardando envio. Elas continuam guardadas e serão enviadas quando você entrar de novo.";
        _s.ShowDialog(new ConfirmViewModel(_s, "Sair do PDV?", msg, "Sair", true, _s.OperatorLogoutAsync));
    }

    [RelayCommand]
    async Task InstallUpdateAsync()
    {
        // When the app cannot install updates itself, it shows a manual-download notice instead.
        if (!UpdateService.CanInstall)
        {
            _s.ShowDialog(new ConfirmViewModel(_s, "Versão " + Updates.Available + " disponível",
                "Baixe a nova versão em atualizacoes.example e instale por cima desta. Seus dados e a conexão com a loja são mantidos.",
                "Entendi", false, () => Task.CompletedTask));
            return;
        }
        // A failed install is reported as a connection problem, and the operator can try again
        // later.
        if (!await Updates.InstallAsync().ConfigureAwait(true))
            _s.ShowDialog(new ConfirmViewModel(_s, "Não foi possível atualizar agora",
                "Verifique a internet e tente de novo em alguns minutos.", "Entendi", false, () => Task.CompletedTask));
    }
}
