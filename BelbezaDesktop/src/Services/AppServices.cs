using System.IO;
using System.Text.Json;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Core.Data;
using Belbeza.Core.Hub;
using Belbeza.Core.Hub.Client;
using Belbeza.Core.Kitchen;
using Belbeza.Core.Printing;
using Belbeza.Core.Sales;
using Belbeza.Core.Security;
using Belbeza.Core.Services;
using Belbeza.Desktop.Services.Printing;
using Belbeza.Desktop.ViewModels;
using Microsoft.Data.Sqlite;

namespace Belbeza.Desktop.Services;

/// <summary>
/// A raiz do programa: cria, guarda e liga os serviços, e carrega o estado da sessão (loja, operador,
/// conexão) que as telas leem. Também é quem abre e fecha os diálogos, a camada por cima e os avisos.
/// </summary>
public sealed class AppServices : ObservableObject, IDisposable
{
    /// <summary>Chave do último /me guardado no banco local, para o menu e o login sem internet.</summary>
    const string MeView = "me";
    /// <summary>Sem pedido de força, o cardápio não é buscado de novo antes deste intervalo.</summary>
    static readonly TimeSpan MenuRecheck = TimeSpan.FromMinutes(1);
    static readonly TimeSpan NoticeTime = TimeSpan.FromSeconds(4);

    readonly HubClient _hubClient;
    readonly AccessWatch _access = new();
    readonly Dictionary<string, PizzaService> _menus = new(StringComparer.Ordinal);
    readonly Dictionary<string, DateTime> _menuSyncedAt = new(StringComparer.Ordinal);
    readonly Dictionary<(string, EventHandler), EventHandler> _menuHandlers = [];
    readonly List<IDialogAnchor> _anchors = [];
    readonly DispatcherTimer _noticeTimer;
    readonly SemaphoreSlim _syncGate = new(1, 1);
    ObservationService _observations = null!;
    bool _refreshingMe;
    /// <summary>The offline sign-in and who granted it, so sign-out closes it there.</summary>
    (IOfflineAuthenticator Auth, OfflineLoginResult Session)? _offline;

    public AppServices()
    {
        Store = new SecretStore(AppInfo.DataDir, "pdv.dat");
        Identity = new DeviceIdentity(Store, DeviceIdentity.DefaultKeyName);
        Api = new BelbezaApi(Identity);
        OpenData();

        Tables = new TableService(Api);
        Tabs = new TableService(Api, "tabs");
        Kitchen = new KitchenService(Api);
        Comandeira = new ComandeiraService(Api);
        Logo = new CompanyLogo(Api);

        // O cliente da central fala com o computador da loja; nesta máquina, quando ela mesma é a
        // central, as rotas em processo atendem e o cliente fica desligado.
        _hubClient = new HubClient(Store, new DeviceIdentitySigner(Identity), new HubCloudClient(Api),
            disabled: () => Hub!.Running);
        Hub = new HubHostService(Store, Identity, Api, () => Me?.User.Id ?? "", new LocalDbHubCatalog(() => Db));
        Hub.RemoteRoutes = new HubRemoteRoutes(_hubClient);
        Hub.RemoteOfflineRoutes = new HubRemoteRoutes(_hubClient, cashOnly: true);
        Api.LocalRoutes = Hub.RemoteRoutes;
        Api.OfflineRoutes = Hub.RemoteOfflineRoutes;

        Scale = new ScaleService(Store);
        Printer = new PrinterService(Store);
        // The scale search skips the serial port the receipt printer is on.
        Scale.BusyPorts = () => Printer.Target is { Link: PrinterLink.Com } target ? new[] { target.Address } : Array.Empty<string>();
        Devices = new DeviceStatus(Printer, Scale, () => Me?.HasModule("scales") == true,
            route => Sections.CanOpenFromStatus(Me, route));
        Updates = new UpdateService(Api);

        _noticeTimer = new DispatcherTimer { Interval = NoticeTime };
        _noticeTimer.Tick += (_, _) => { _noticeTimer.Stop(); Notice = null; };

        Hub.Notice += (_, text) => Ui.Post(() => ShowNotice(text));
        Scale.Notice += (_, text) => Ui.Post(() => ShowNotice(text));
        Hub.Changed += (_, _) => Ui.Post(() => OnPropertyChanged(nameof(HubSessionMissing)));
        _hubClient.Changed += (_, _) => Ui.Post(() => OnPropertyChanged(nameof(HubSessionMissing)));
        Api.OperatorLost += (_, _) => Ui.Post(OnOperatorLost);
        Api.AccessSeen += (_, version) => Ui.Post(() =>
        {
            if (Operator is not null && _access.ShouldRefresh(AccessWatch.Of(Me), version, DateTimeOffset.UtcNow))
                _ = RefreshMeQuietlyAsync();
        });
        Api.ModuleDisabledOnDevice += (_, _) => Ui.Post(() => _ = RefreshMeQuietlyAsync());

        // A sessão lembrada: o operador que estava dentro continua, com o último /me guardado.
        if (Identity.IsPaired && Identity.OperatorEmail is { } email)
        {
            _operator = email;
            _offlineSession = Identity.OperatorToken is null;
            _me = CachedMe();
        }
        if (Identity.IsPaired) _ = Hub.EnsureStartedAsync();

        KitchenPrint = new KitchenPrintService(this);
        KitchenPrint.Start();
    }

    // ----------------------------------------------------------------- serviços

    public SecretStore Store { get; }
    public DeviceIdentity Identity { get; }
    public BelbezaApi Api { get; }
    public LocalDb Db { get; private set; } = null!;
    public SalesService Sales { get; private set; } = null!;
    public ProductService Products { get; private set; } = null!;
    public PromotionService Promotions { get; private set; } = null!;
    public KitchenService Kitchen { get; }
    public TableService Tables { get; }
    public TableService Tabs { get; }
    public ComandeiraService Comandeira { get; }
    public HubHostService Hub { get; }
    public ScaleService Scale { get; }
    public PrinterService Printer { get; }
    public KitchenPrintService KitchenPrint { get; }
    public DeviceStatus Devices { get; }
    public UpdateService Updates { get; }
    /// <summary>O logotipo da empresa para o papel.</summary>
    public CompanyLogo Logo { get; }

    /// <summary>Abre o banco local com a chave deste aparelho e os serviços que guardam nele.</summary>
    void OpenData()
    {
        Db = LocalDb.Open(Path.Combine(AppInfo.DataDir, LocalDb.FileName), Identity.DatabaseKey());
        Sales = new SalesService(Api, Db, () => Me?.User.Id);
        Products = new ProductService(Api, Db);
        _ = new ProductThumbs(Products); // the product images' photo source (ProductThumbs.Current)
        Promotions = new PromotionService(Api, Db);
        _observations = new ObservationService(Api, Db);
        _observations.Changed += (_, _) => Ui.Post(() => OnPropertyChanged(nameof(ObservationsOn)));
    }

    void CloseData()
    {
        foreach (var menu in _menus.Values) menu.Dispose();
        _menus.Clear();
        _menuSyncedAt.Clear();
        _observations.Dispose();
        Promotions.Dispose();
        Products.Dispose();
        Sales.Dispose();
        Db.Dispose();
    }

    // ----------------------------------------------------------------- sessão

    MeInfo? _me;
    /// <summary>A loja, o usuário e as permissões do último /me; nulo sem operador.</summary>
    public MeInfo? Me
    {
        get => _me;
        private set => SetProperty(ref _me, value);
    }

    string? _operator;
    /// <summary>O e-mail de quem está dentro; nulo na tela de login.</summary>
    public string? Operator
    {
        get => _operator;
        private set
        {
            if (SetProperty(ref _operator, value)) OnPropertyChanged(nameof(HubSessionMissing));
        }
    }

    bool _online = true;
    public bool Online
    {
        get => _online;
        private set => SetProperty(ref _online, value);
    }

    bool _offlineSession;
    /// <summary>O operador entrou pelo computador da loja, sem a nuvem.</summary>
    public bool OfflineSession
    {
        get => _offlineSession;
        private set => SetProperty(ref _offlineSession, value);
    }

    /// <summary>Há um computador da loja para este PDV, mas o operador ainda não confirmou a senha nele.</summary>
    public bool HubSessionMissing =>
        Operator is not null && !Hub.Running && _hubClient.Active && !_hubClient.HasSession;

    string? _catalogProblem;
    /// <summary>Por que o catálogo de produtos não chegou; nulo quando chegou.</summary>
    public string? CatalogProblem
    {
        get => _catalogProblem;
        private set => SetProperty(ref _catalogProblem, value);
    }

    /// <summary>A hora do servidor, pelo relógio deste computador corrigido.</summary>
    public DateTimeOffset ServerNow => DateTimeOffset.UtcNow.AddMilliseconds(Identity.ClockOffsetMs);

    IReadOnlyList<PaymentMethodConfig> _payMethods = [];
    public IReadOnlyList<PaymentMethodConfig> CompanyPayMethods
    {
        get => _payMethods;
        private set => SetProperty(ref _payMethods, value);
    }

    bool _allowZeroTotal;
    public bool AllowZeroTotal
    {
        get => _allowZeroTotal;
        set => SetProperty(ref _allowZeroTotal, value);
    }

    /// <summary>Os produtos que são tamanhos dos cardápios montados: vendidos pela montagem, não soltos.</summary>
    public IReadOnlySet<string> PizzaSizeProducts =>
        _menus.Values.SelectMany(m => m.Catalog?.Sizes ?? []).Select(s => s.ProductId).OfType<string>().ToHashSet(StringComparer.Ordinal);

    /// <summary>A loja tem o catálogo de observações.</summary>
    public bool ObservationsOn => _observations.Catalog is not null;

    /// <summary>O catálogo de produtos foi sincronizado de novo.</summary>
    public event EventHandler? CatalogSynced;

    public void ReportConnection(bool online) => Online = online;

    /// <summary>Um 403 do servidor: as permissões mudaram, o /me é relido.</summary>
    public void ReportForbidden() => _ = RefreshMeQuietlyAsync();

    public void WindowActivated()
    {
        if (Operator is not null && !OfflineSession && _access.ShouldPollOnActivate(DateTimeOffset.UtcNow))
            _ = RefreshMeQuietlyAsync();
    }

    /// <summary>Relê o /me e o guarda para o uso sem internet. Numa sessão sem nuvem, fica o /me da central.</summary>
    public async Task RefreshMeAsync()
    {
        if (Operator is null || OfflineSession) return;
        await LoadMeAsync();
    }

    async Task LoadMeAsync()
    {
        MeInfo me;
        try { me = await Api.GetAsync("/me", BelbezaJson.Default.MeInfo); }
        catch (ApiException e) when (e.Offline) { Online = false; throw; }
        Online = true;
        _access.MeReceived(DateTimeOffset.UtcNow);
        Me = me;
        await SaveMeAsync(me);
    }

    /// <summary>Guarda o /me de quem está dentro, para a próxima abertura sem internet.</summary>
    async Task SaveMeAsync(MeInfo me)
    {
        try
        {
            await Db.SaveViewAsync(MeView, JsonSerializer.Serialize(me, BelbezaJson.Default.MeInfo),
                DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        }
        catch (SqliteException e) { App.Log(e); }
    }

    async Task RefreshMeQuietlyAsync()
    {
        if (_refreshingMe) return;
        _refreshingMe = true;
        try { await RefreshMeAsync(); }
        catch (ApiException) { }
        finally { _refreshingMe = false; }
    }

    MeInfo? CachedMe()
    {
        try
        {
            return Db.ViewAsync(MeView).GetAwaiter().GetResult() is { } saved
                ? JsonSerializer.Deserialize(saved.Payload, BelbezaJson.Default.MeInfo)
                : null;
        }
        catch (Exception e) when (e is JsonException or SqliteException) { return null; }
    }

    /// <summary>
    /// Entra pela nuvem; sem ela, pelo computador da loja. Erro de senha sai como
    /// <see cref="ApiException"/> com o código <c>invalid_login</c>.
    /// </summary>
    public async Task OperatorLoginAsync(string email, string password)
    {
        try
        {
            using (var cloud = new CancellationTokenSource(OfflineLogin.CloudTimeout))
            {
                try { await Api.OperatorLoginAsync(email, password, cloud.Token); }
                catch (OperationCanceledException) { throw new ApiException("offline", "O servidor demorou para responder.", 0); }
            }
            OfflineSession = false;
            Online = true;
            // The store and permissions come first, so the shell opens with its menu.
            try { await LoadMeAsync(); } catch (ApiException) { }
            Operator = Identity.OperatorEmail;
            // A mesma senha abre a sessão no computador da loja, para ele atender sem internet.
            if (_hubClient.Active) _ = _hubClient.LoginAsync(email, password);
        }
        catch (ApiException e) when (OfflineLogin.CloudUnreachable(e))
        {
            Online = false;
            await OfflineLoginAsync(email, password);
        }
    }

    async Task OfflineLoginAsync(string email, string password)
    {
        IOfflineAuthenticator auth = await Hub.EnsureStartedAsync() is not null && Identity.DeviceId is { } me
            ? new HubPcAuthenticator(() => Hub.Runtime?.Logins, () => Hub.Runtime?.Roster, me)
            : new HubRemoteAuthenticator(_hubClient);
        var result = await auth.LoginAsync(email, password);
        if (!result.Ok)
            throw new ApiException(result.Error ?? "error", OfflineLogin.Message(result) ?? "");
        var normalized = email.Trim().ToLowerInvariant();
        Identity.SaveOfflineOperator(normalized);
        _offline = (auth, result);
        OfflineSession = true;
        var session = OfflineLogin.Me(result.Me!, CachedMe()?.Company);
        Me = session;
        // The remembered session reopens with the saved /me: it must be this operator's, not the last cloud one.
        await SaveMeAsync(session);
        Operator = normalized;
    }

    public async Task OperatorLogoutAsync()
    {
        CloseOverlay();
        CloseAllDialogs();
        // The cloud logout also clears the saved operator, whether or not the server answers.
        await Api.OperatorLogoutAsync();
        if (_offline is { } offline) await offline.Auth.LogoutAsync(offline.Session);
        _offline = null;
        await _hubClient.LogoutAsync();
        OfflineSession = false;
        Operator = null;
        Me = null;
    }

    void OnOperatorLost()
    {
        // A nuvem não reconhece mais o operador: volta ao login. Uma sessão pela central não tem
        // token da nuvem a perder.
        if (Operator is null || OfflineSession) return;
        CloseOverlay();
        CloseAllDialogs();
        Identity.ClearOperator();
        Operator = null;
        Me = null;
    }

    /// <summary>Desliga este PDV da loja: o servidor esquece o aparelho e os dados dela saem daqui.</summary>
    public async Task LeaveStoreAsync()
    {
        CloseOverlay();
        CloseAllDialogs();
        try { await Api.DeviceDisconnectAsync(); }
        catch (ApiException e) { App.Log(e); }
        await _hubClient.LogoutAsync();
        await Task.Run(() => Hub.Shutdown(wipe: true));
        CloseData();
        SqliteConnection.ClearAllPools();
        foreach (var f in Directory.GetFiles(AppInfo.DataDir, LocalDb.FileName + "*")) File.Delete(f);
        Identity.Clear();
        OpenData();
        _offline = null;
        OfflineSession = false;
        CompanyPayMethods = [];
        Operator = null;
        Me = null;
        // Leaving from the login screen changes no operator: the window is told all the same.
        OnPropertyChanged(nameof(Operator));
    }

    /// <summary>Confirma a senha do operador no computador da loja; devolve o erro, ou nulo.</summary>
    public async Task<string?> HubConfirmPasswordAsync(string password)
    {
        if (Operator is not { } email) return "Entre primeiro.";
        var result = await new HubRemoteAuthenticator(_hubClient).LoginAsync(email, password);
        OnPropertyChanged(nameof(HubSessionMissing));
        return OfflineLogin.Message(result);
    }

    /// <summary>Vendas na fila deste operador ainda a enviar.</summary>
    public Task<int> PendingSalesAsync() => Sales.PendingCountAsync();

    /// <summary>Todas as vendas ainda na fila, de qualquer operador.</summary>
    public Task<int> UnsentSalesAsync() => Sales.QueuedCountAsync();

    // ----------------------------------------------------------------- sincronização

    /// <summary>Envia a fila e traz de novo o que o PDV guarda, sem avisar nada; uma passada por vez.</summary>
    public async Task BackgroundSyncAsync()
    {
        if (!await _syncGate.WaitAsync(0)) return;
        try
        {
            try { await _hubClient.RefreshAsync(); }
            catch (Exception e) when (e is ApiException or HubUnreachableException) { }
            await SyncCatalogAsync();
            await Sales.FlushAsync();
            await SyncPaymentMethodsAsync();
            await SyncPromotionsAsync();
            await SyncSaleSettingsAsync();
            try { await _observations.SyncAsync(); }
            catch (ApiException) { }
            foreach (var line in ComposedLine.All)
                if (Me?.HasModule(line.Module) == true) await SyncMenuAsync(line, false);
        }
        catch (ApiException e) { if (e.Offline) Online = false; }
        catch (SqliteException e) { App.Log(e); }
        finally { _syncGate.Release(); }
    }

    /// <summary>O botão de sincronizar: o que foi enviado, o que chegou, e o que deu errado.</summary>
    public async Task<SyncResult> SyncNowAsync()
    {
        int sent = 0, products = 0;
        try
        {
            sent = await Sales.FlushAsync();
            products = await SyncCatalogAsync(rethrow: true);
            await SyncPaymentMethodsAsync();
            await SyncPromotionsAsync();
            return new SyncResult(sent, products, false, null);
        }
        catch (ApiException e)
        {
            if (e.Offline) Online = false;
            return new SyncResult(sent, products, e.Offline, e.Offline ? null : e.Message);
        }
    }

    async Task<int> SyncCatalogAsync(bool rethrow = false)
    {
        try
        {
            bool categories = await Products.SyncCategoriesAsync();
            int changed = await Products.SyncAsync();
            Online = true;
            CatalogProblem = null;
            if (categories || changed > 0) CatalogSynced?.Invoke(this, EventArgs.Empty);
            return changed;
        }
        catch (ApiException e)
        {
            if (e.Offline) Online = false;
            else CatalogProblem = e.Forbidden
                ? "Este usuário não tem acesso aos produtos: o catálogo não foi baixado."
                : "O catálogo não chegou: " + e.Message;
            if (rethrow) throw;
            return 0;
        }
    }

    public async Task SyncPaymentMethodsAsync()
    {
        try { await Sales.SyncPaymentMethodsAsync(); }
        catch (ApiException e) { if (e.Offline) Online = false; }
        await LoadPaymentMethodsAsync();
    }

    public async Task LoadPaymentMethodsAsync()
    {
        try { CompanyPayMethods = await Sales.PaymentMethodsAsync(); }
        catch (SqliteException e) { App.Log(e); }
    }

    public async Task SyncPromotionsAsync()
    {
        try { await Promotions.SyncAsync(); }
        catch (ApiException e) { if (e.Offline) Online = false; }
    }

    public async Task SyncSaleSettingsAsync()
    {
        try { AllowZeroTotal = (await Sales.SettingsAsync()).AllowZeroTotal; }
        catch (ApiException e) { if (e.Offline) Online = false; }
    }

    // ----------------------------------------------------------------- cardápios montados

    /// <summary>O cardápio de uma linha (pizza, açaí, sorvete, lanche), um por linha.</summary>
    public PizzaService Menu(ComposedLine line)
    {
        if (!_menus.TryGetValue(line.Key, out var menu))
            _menus[line.Key] = menu = new PizzaService(Api, Db, line);
        return menu;
    }

    /// <summary>O cardápio guardado, buscado de novo no servidor; sem força, só passado o intervalo.</summary>
    public async Task<PizzaCatalog?> SyncMenuAsync(ComposedLine line, bool force = true)
    {
        var menu = Menu(line);
        await menu.LoadAsync();
        if (force || !_menuSyncedAt.TryGetValue(line.Key, out var at) || DateTime.UtcNow - at > MenuRecheck)
        {
            try
            {
                await menu.SyncAsync();
                _menuSyncedAt[line.Key] = DateTime.UtcNow;
                Online = true;
            }
            catch (ApiException e) { if (e.Offline) Online = false; }
        }
        return menu.Catalog;
    }

    /// <summary>Liga (ou, com <paramref name="add"/> falso, desliga) quem ouve as mudanças de um cardápio,
    /// avisado na thread da tela (a sincronização termina fora dela).</summary>
    public void OnMenuChanged(ComposedLine line, EventHandler handler, bool add = true)
    {
        if (add) Menu(line).Changed += _menuHandlers[(line.Key, handler)] = (sender, e) => Ui.Post(() => handler(sender, e));
        else if (_menuHandlers.Remove((line.Key, handler), out var posted)) Menu(line).Changed -= posted;
    }

    // ----------------------------------------------------------------- observações e produção

    /// <summary>
    /// Lança um item passando pelas frases de observação da categoria dele. Sem catálogo de
    /// observações ou sem frases para a categoria, lança direto com o que veio.
    /// </summary>
    public void LaunchWithObservations(string description, string? categoryId, string? typed, int? quantity,
        Action<string, int> launch, Action? cancel = null, int quantityMax = ObservationPicker.QuantityMaxDefault)
        => _ = LaunchWithObservationsAsync(description, categoryId, typed, quantity, launch, cancel, quantityMax);

    async Task LaunchWithObservationsAsync(string description, string? categoryId, string? typed, int? quantity,
        Action<string, int> launch, Action? cancel, int quantityMax)
    {
        IReadOnlyList<ObservationOptionRef> options = [];
        if (ObservationsOn)
        {
            try
            {
                var parents = (await Products.CategoriesAsync())
                    .Where(c => c.ParentId is not null).ToDictionary(c => c.Id, c => c.ParentId!);
                options = _observations.OptionsFor(categoryId, parents) ?? [];
            }
            catch (SqliteException e) { App.Log(e); }
        }
        if (options.Count == 0)
        {
            launch(typed ?? "", quantity ?? 1);
            return;
        }
        ShowOverlay(new ObservationPickerViewModel(this,
            new ObservationPicker(description, options, typed, quantity, quantityMax), launch, cancel));
    }

    /// <summary>
    /// Depois de lançar numa mesa ou comanda: se nenhuma impressora da produção vai imprimir o
    /// pedido, ele aparece na tela.
    /// </summary>
    public async Task ShowProductionIfNoPrinterAsync(TableAccount account, int count, bool tabs)
    {
        bool kitchen = Me?.HasModule("kitchen") == true;
        if (!kitchen) return;
        try
        {
            var settings = await Kitchen.SettingsAsync();
            var printers = await Kitchen.PrintersAsync();
            if (!ProductionPreview.Show(kitchen, settings.PrintEnabled, printers, printsHere: false)) return;
        }
        catch (ApiException) { return; }
        var launches = ProductionPreview.Launched(account, count);
        if (launches.Count == 0) return;
        var payload = ProductionPreview.Payload(account, launches, tabs, Printer.Width, ServerNow);
        var bytes = KitchenTicket.Build(payload, Printer.Model ?? PrinterModels.ElginI9, 1, ServerNow);
        ShowOverlay(new ReceiptPreviewViewModel(this, "Pedido para a produção", EscPosPreview.Decode(bytes), null,
            "Nenhuma impressora da produção está ligada: mostre o pedido na tela."));
    }

    // ----------------------------------------------------------------- diálogos, camada e avisos

    object? _dialog;
    /// <summary>O diálogo à vista; nulo sem diálogo.</summary>
    public object? Dialog
    {
        get => _dialog;
        private set
        {
            var old = _dialog;
            if (!SetProperty(ref _dialog, value)) return;
            // Quem sai de vez é descartado; uma âncora volta depois e fica.
            if (old is IDisposable gone && !(old is IDialogAnchor anchor && _anchors.Contains(anchor)))
                gone.Dispose();
        }
    }

    IOverlay? _overlay;
    /// <summary>A camada por cima de tudo (observações, garçom, cupom na tela); nula sem camada.</summary>
    public IOverlay? Overlay
    {
        get => _overlay;
        private set => SetProperty(ref _overlay, value);
    }

    string? _notice;
    /// <summary>O aviso passageiro à vista.</summary>
    public string? Notice
    {
        get => _notice;
        private set => SetProperty(ref _notice, value);
    }

    public void ShowDialog(object vm) => Dialog = vm;

    /// <summary>Fecha o diálogo; por baixo dele, a âncora volta e é avisada.</summary>
    public void CloseDialog()
    {
        if (Dialog is IDialogAnchor self && _anchors.Contains(self)) _anchors.Remove(self);
        if (_anchors.Count == 0) { Dialog = null; return; }
        var anchor = _anchors[^1];
        Dialog = anchor;
        anchor.Returned();
    }

    public void CloseAllDialogs()
    {
        var anchors = _anchors.ToList();
        _anchors.Clear();
        var open = Dialog;
        Dialog = null;
        foreach (var anchor in anchors)
            if (!ReferenceEquals(anchor, open)) (anchor as IDisposable)?.Dispose();
    }

    /// <summary>Um diálogo sobre o qual os outros se empilham, e que volta quando eles fecham.</summary>
    public void ShowAnchoredDialog(IDialogAnchor vm)
    {
        if (!_anchors.Contains(vm)) _anchors.Add(vm);
        Dialog = vm;
    }

    /// <summary>Abre <paramref name="vm"/> por cima de <paramref name="anchor"/>, que volta quando ele fechar.</summary>
    public void ShowDialogOver(IDialogAnchor anchor, object vm)
    {
        if (!_anchors.Contains(anchor)) _anchors.Add(anchor);
        Dialog = vm;
    }

    /// <summary>A âncora voltou e segue como diálogo comum.</summary>
    public void ReleaseAnchor(IDialogAnchor anchor) => _anchors.Remove(anchor);

    public void ShowOverlay(IOverlay vm)
    {
        if (Overlay is { } open && !ReferenceEquals(open, vm)) { Overlay = null; open.Closed(); }
        Overlay = vm;
    }

    public void CloseOverlay()
    {
        if (Overlay is not { } open) return;
        Overlay = null;
        open.Closed();
    }

    public void ShowNotice(string text)
    {
        Notice = text;
        _noticeTimer.Stop();
        _noticeTimer.Start();
    }

    public void Dispose()
    {
        _noticeTimer.Stop();
        KitchenPrint.Dispose();
        Hub.Dispose();
        Updates.Dispose();
        Scale.Dispose();
        _hubClient.Dispose();
        CloseData();
        Api.Dispose();
        Identity.Dispose();
        _syncGate.Dispose();
    }
}
