using System.Collections.ObjectModel;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Core.Data;
using Belbeza.Core.Sales;
using Belbeza.Core.Scales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>Comandeira (light app for deli/bar counter staff): tap a weighed product → weigh → issue a
/// numbered ticket → reprint. Tickets are issued through the tenant API (comandeira endpoints).</summary>
public sealed partial class ComandeiraViewModel : ObservableObject, IActivatable, IDisposable
{
    private const string ConfirmText = "Abrir comanda (Enter)";

    public ObservableCollection<ComandeiraTile> Tiles { get; } = [];

    [ObservableProperty]
    private int columns = 3;

    [ObservableProperty] private string query = "";
    [ObservableProperty] public partial string? Message { get; private set; }

    // Config problem (module off / offline) — paints instead of the tiles, so the screen never looks broken.
    [ObservableProperty] public partial string? ConfigError { get; private set; }

    /// <summary>Configured default-kg slots, from the server config.</summary>
    public ObservableCollection<ComandeiraSlot> Slots { get; } = [];

    // Busy overlay (whole-screen, like weighing/issuing).
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanTap))]
    public partial bool Busy { get; private set; }

    [ObservableProperty] public partial string? BusyText { get; private set; }

    /// <summary>Upcoming ticket number ("Próxima comanda: Nº x") — or the manual-numbering caption.</summary>
    [ObservableProperty] public partial string? NextNumberText { get; private set; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasResult))]
    public partial ComandeiraTicket? LastTicket { get; private set; }

    public bool HasResult => LastTicket != null;

    [ObservableProperty] public partial string? ResultTitle { get; private set; }
    [ObservableProperty] public partial string? ResultDetail { get; private set; }
    [ObservableProperty] public partial bool ResultPrinted { get; private set; }
    [ObservableProperty] public partial string? PrintProblem { get; private set; }

    /// <summary>Offline failure during send: the ticket was NOT issued; Retry re-sends with the SAME request id,
    /// so reconnecting never yields two tickets.</summary>
    [ObservableProperty] public partial bool HasRetry { get; private set; }

    // ---- Scale ---------------------------------------------------------------------------------------
    // A big live readout + one tap = produce: read → confirm → API-issue → print → next ticket.

    [ObservableProperty] public partial bool UsesScale { get; private set; }

    [ObservableProperty] public partial string ScaleWeightText { get; private set; } = "—";
    [ObservableProperty] public partial string ScaleStatusText { get; private set; } = "Lendo a balança…";
    [ObservableProperty] public partial bool ScaleGreen { get; private set; }
    [ObservableProperty] public partial bool ScaleDown { get; private set; }
    [ObservableProperty] public partial string? ScaleError { get; private set; }

    private List<LocalProduct> _all = [];
    private string? _pendingDescription;

    private ComandeiraTicketInput? _pending;
    private readonly AppServices _s;
    private bool _weighing;

    private readonly DispatcherTimer _clock;

    public ComandeiraViewModel(AppServices s)
    {
        _s = s;
        _s.CatalogSynced += OnCatalogSynced;
        _s.Scale.PropertyChanged += OnScaleChanged;
        _s.PropertyChanged += OnScaleChanged; // Me loads after boot — keep the scale truthful then.
        _clock = new() { Interval = TimeSpan.FromMilliseconds(500) };
        _clock.Tick += OnClock;
        _errorClock = new() { Interval = TimeSpan.FromSeconds(6) };
        _errorClock.Tick += OnErrorClock;
        SetSlots(null);
    }

    /// <summary>Window owner — used by the fullscreen toggle.</summary>
    public ShellViewModel Shell { get; init; }

    [RelayCommand]
    private void ToggleFullScreen() => Shell?.ToggleFullScreen();

    /// <summary>Manage default kgs, then reload the slot strip from the config (it may have changed).</summary>
    [RelayCommand]
    private void OpenItems()
    {
        // Only one dialog at a time; the config reload runs right after ShowDialog returns.
        if (_s.Dialog != null) return;
        _s.ShowDialog(new ComandeiraItemsViewModel(_s, Slots));
        _ = LoadConfigAsync();
    }

    /// <summary>Slots and numbering mode from the server; on failure the screen shows the config error instead.</summary>
    private async Task LoadConfigAsync()
    {
        try
        {
            ComandeiraConfig cfg = await _s.Comandeira.ConfigAsync().ConfigureAwait(true);
            _s.ReportConnection(true);
            ConfigError = null;

            SetSlots(cfg.Items);
            // Any value other than "manual" means server numbering.
            _manualNumber = cfg.Numbering == "manual";
            NextNumberText = _manualNumber
                ? "Número da comanda escolhido na hora (pedido depois de pesar)."
                : cfg.NextNumber is { } n and > 0 ? $"Próxima comanda: Nº {n}" : "Todos os números de comanda estão em uso.";
        }
        catch (ApiException e)
        {
            if (e.Offline) _s.ReportConnection(false);
            // A denial text from Denied takes precedence over both the offline and the domain-code
            // messages.
            ConfigError = Denied.Of(_s, e, Route.Comandeira) ?? (e.Offline
                ? "Sem internet: a Comandeira funciona só online. Aguarde a conexão voltar."
                : ErrorText(e));
        }
    }

    /// <summary>Paint the slots from the server config.</summary>
    private void SetSlots(IEnumerable<ComandeiraItem>? items)
    {
        Slots.Clear();
        foreach ((int index, string label) in Belbeza.Core.Sales.Comandeira.Slots(items))
        {
            Slots.Add(new ComandeiraSlot(index, label));
        }
    }

    private void OnCatalogSynced(object? sender, EventArgs e) => _ = LoadProductsAsync();

    /// <summary>Weighed products only (vendidos por kg), from the local catalog.</summary>
    private async Task LoadProductsAsync()
    {
        // Any of these three storage failures leaves an empty catalog, and EmptyText then asks for
        // products to be registered.
        try { _all = await _s.Products.WeighedAsync().ConfigureAwait(true); }
        catch (Exception e) when (e is Microsoft.Data.Sqlite.SqliteException or InvalidOperationException or System.IO.IOException)
        {
            App.Log(e); // keep the cause in the log
            _all = [];
        }
        Rebuild();
    }

    partial void OnQueryChanged(string value) => Rebuild();

    /// <summary>Filtered tile set; each tile is filled with a rotating category color.</summary>
    private void Rebuild()
    {
        string s = Belbeza.Core.Sales.Money.NormalizeSearch(Query);
        Tiles.Clear();
        int i = 0;
        foreach (LocalProduct p in _all)
        {
            // The colour index advances for every product, matching or not, so a product keeps the
            // same colour whatever the search text.
            var cat = Belbeza.Core.Sales.CategoryColors.All[i++ % Belbeza.Core.Sales.CategoryColors.All.Count];
            TilePaint paint = CategoryPaints.Of(cat);
            // An empty normalized query shows every weighed product; matching is ordinal on the
            // normalized description plus code.
            if (s.Length == 0 || Belbeza.Core.Sales.Money.NormalizeSearch(p.Description + " " + p.Code).Contains(s, StringComparison.Ordinal))
            {
                Tiles.Add(new ComandeiraTile(p, paint));
            }
        }
        // Both are computed from Tiles and _all, which have no change notification of their own.
        OnPropertyChanged(nameof(HasTiles));
        OnPropertyChanged(nameof(EmptyText));
    }

    /// <summary>Cashier level for Comandeira (Level 1 = view only, Level 2 = operate). Unbound → 0.</summary>
    public int Level => _s.Me?.Level("comandeira") ?? 0;

    /// <summary>
    /// Level 1 may only view; issuing needs level 2 or higher, and a missing user counts as level
    /// 0.
    /// </summary>
    public bool CanIssue => Level >= 2; // Nivel1 = only open/see comandeira; abrir comanda needs nivel 2.

    public bool CanTap => !Busy;

    public bool HasTiles => Tiles.Count > 0;

    public string EmptyText => _all.Count != 0
        ? "Nenhum produto com esse nome."
        : "Cadastre produtos vendidos por kg no painel.";

    /// <summary>How long a scale reading counts as fresh (derived from the scale settings).</summary>
    private TimeSpan _freshFor = TimeSpan.FromSeconds(3);

    private bool _awaitClear = false;

    /// <summary>Last LIVE reading (data arrived) — null while the scale has been silent.</summary>
    private ScaleLive? _live;

    /// <summary>The scale is being read (Comandeira open, scale configured, user allowed to see it).</summary>
    private IDisposable? _listening;

    /// <summary>Manual numbering: the ticket number is asked after weighing.</summary>
    private bool _manualNumber;

    /// <summary>When listening started — drives the warm-up state of the readout.</summary>
    private DateTime _listenSince;

    private bool _active;

    private readonly DispatcherTimer _errorClock;

    public void Activated()
    {
        _active = true;
        OnPropertyChanged(nameof(CanIssue));
        StartScale();
        _ = LoadProductsAsync();
        _ = LoadConfigAsync();
    }

    public void Deactivated()
    {
        _active = false;
        StopScale();
    }

    /// <summary>Start reading the scale while this screen is active — scale configured AND user level admit.</summary>
    private void StartScale()
    {
        UsesScale = _s.Me?.CanSeeScale == true && _s.Scale.Configured;
        // Idempotent: a second activation while already listening does not subscribe or listen
        // twice.
        if (!UsesScale || _listening != null) return;

        if (_s.Scale.Settings is { } settings) _freshFor = ComandeiraScale.FreshFor(settings.PollMs, settings.EffectiveTimeoutMs);
        _s.Scale.Live += OnScaleLive;
        // Seeds from the last known reading so the readout is not blank while the first frame
        // arrives.
        _live = _s.Scale.Last;
        _listenSince = DateTime.Now;
        _listening = _s.Scale.Listen();
        _clock.Start();
        RefreshScale();
    }

    private void StopScale()
    {
        // Unsubscribe before disposing the listener so no new frame reaches OnScaleLive during
        // teardown.
        _s.Scale.Live -= OnScaleLive;
        _listening?.Dispose();
        _listening = null;
        _clock.Stop();
        _errorClock.Stop();
        ScaleError = null;
    }

    /// <summary>Live level/settings can arrive AFTER the user load that spawned this VM.</summary>
    private void OnScaleChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only these two property names can change whether the scale should be read; everything
        // else from either source is ignored.
        if (e.PropertyName is not ("Configured" or "Me")) return;
        Ui.Post(() =>
        {
            if (!_active) return;
            bool should = _s.Me?.CanSeeScale == true && _s.Scale.Configured;
            // Restart only when the wanted state differs from the current one, so repeated
            // notifications do not drop and reopen the read.
            if (should == (_listening != null)) return;
            StopScale();
            StartScale();
        });
    }

    private void OnScaleLive(object? sender, ScaleLive live) => Ui.Post(() =>
    {
        // Live frames are posted to the UI thread and can arrive after StopScale; they are ignored
        // once the listener is released.
        if (_listening == null) return; // a frame landed after we released the read
        _live = live;
        RefreshScale();
    });

    private void OnClock(object? sender, EventArgs e) => RefreshScale();

    /// <summary>Clears the scale error after its timeout.</summary>
    private void OnErrorClock(object? sender, EventArgs e)
    {
        _errorClock.Stop();
        ScaleError = null;
    }

    private (ScaleWeight? Weight, bool Fresh, bool WarmingUp) Reading()
    {
        DateTime now = DateTime.Now;
        ScaleWeight? weight = _live?.Weight;
        bool fresh = ComandeiraScale.Fresh(_live?.At, now, _freshFor);
        return (weight, fresh, ComandeiraScale.WarmingUp(_live?.At, _listenSince, now));
    }

    /// <summary>Redraw the readout from the latest reading; a fresh cleared scale re-arms the next tap.</summary>
    private void RefreshScale()
    {
        var (w, fresh, warmUp) = Reading();
        if (fresh && ComandeiraScale.Cleared(w))
        {
            // Re-arming needs both a fresh reading and a cleared weight; a stale zero from a
            // silent scale does not re-arm.
            _awaitClear = false; // balance back at 0 → armed for the next plate
        }

        ComandeiraScaleLight light = ComandeiraScale.Light(w, fresh, warmUp);
        ScaleWeightText = light.WeightText;
        ScaleStatusText = light.Label;
        ScaleGreen = light.Green;
        ScaleDown = light.Down;
    }

    /// <summary>Scale-only problem: shown at the readout for a few seconds.</summary>
    private void ShowScaleError(string text)
    {
        ScaleError = text;
        // Stop then Start restarts the 6-second countdown, so each new error is shown for the full
        // time.
        _errorClock.Stop();
        _errorClock.Start();
    }

    [RelayCommand]
    private void DismissScaleError()
    {
        _errorClock.Stop();
        ScaleError = null;
    }

    /// <summary>Tap a weighed product → producing: read the scale (or manual) → issue → next ticket.</summary>
    [RelayCommand]
    private async Task WeighAsync(ComandeiraTile? tile)
    {
        // Ignored while busy, while a weighing is in progress or while any dialog is open, so one
        // tap never stacks two flows.
        if (tile == null || Busy || _weighing || _s.Dialog != null) return;
        if (!CanIssue)
        {
            Message = "Seu usuário só pode ver a Comandeira. Para abrir comandas, peça ao administrador em Usuários, no painel.";
            return;
        }

        Message = null;
        DismissScaleError();

        LocalProduct p = tile.Product;
        // A user who may not see the scale always types the weight, even when a scale is
        // configured.
        if (_s.Me?.CanSeeScale != true)
        {
            // Manual-only profile (admin's per-user choice): no read, no auto-detect — the ticket is ALWAYS
            // typed, so a counter without a scale never even trips the "A balança…" errors below.
            _s.ShowDialog(new WeighValueViewModel(_s, p, grams => Issue(p, grams, "manual"), null, null, ConfirmText));
            return;
        }

        // The live path runs only while this screen holds a scale listener; otherwise it falls
        // through to the one-shot detect-and-read flow below.
        if (UsesScale && _listening != null)
        {
            // The live read while THIS Comandeira is open: a fresh stable reading prints; an unstable one
            // shows an error; silence/disconnect offers the manual fallback.
            RefreshScale();
            var (w, fresh, warmUp) = Reading();
            ComandeiraTap tap = ComandeiraScale.Tap(w, fresh, warmUp, p.TareGrams, _awaitClear);
            switch (tap.Action)
            {
                case ComandeiraTapAction.Issue:
                    // Set before issuing so a second tap on the same still reading is refused
                    // until a fresh reading shows the scale cleared again.
                    _awaitClear = true; // the same (still) reading cannot fire a second ticket
                    Issue(p, tap.NetGrams, "scale");
                    break;
                case ComandeiraTapAction.Manual:
                    _s.ShowDialog(new WeighValueViewModel(_s, p, grams => Issue(p, grams, "manual"), "A balança não respondeu (desligada ou sem cabo). Digite o peso ou o valor.", null, ConfirmText));
                    break;
                default:
                    ShowScaleError(tap.Error ?? "Peso não estabilizou. Espere a luz ficar verde e toque de novo.");
                    break;
            }
            return;
        }

        // Guards the awaited detect/respond steps below against a second tap re-entering before a
        // dialog is shown.
        _weighing = true;
        try
        {
            // Search for the scale only once.
            if (!_s.Scale.Configured && !_s.Scale.Searched)
            {
                Message = "Procurando a balança…";
                await _s.Scale.AutoDetectAsync().ConfigureAwait(true);
                Message = null;
            }

            if (!_s.Scale.Configured)
            {
                // No scale found: straight to the typed-value fallback.
                _s.ShowDialog(new WeighValueViewModel(_s, p, grams => Issue(p, grams, "manual"), null, null, ConfirmText));
                return;
            }

            Message = "Lendo a balança…";
            bool responds = await _s.Scale.RespondsAsync().ConfigureAwait(true);
            Message = null;
            if (responds)
            {
                _s.ShowDialog(new WeighViewModel(_s, p,
                    grams => Issue(p, grams, "scale"),
                    grams => Issue(p, grams, "manual"),
                    ConfirmText));
            }
            else
            {
                _s.ShowDialog(new WeighValueViewModel(_s, p, grams => Issue(p, grams, "manual"), "A balança não respondeu (desligada ou sem cabo). Digite o peso ou o valor.", null, ConfirmText));
            }
        }
        finally
        {
            _weighing = false;
        }
    }

    /// <summary>Stage the issue, then send now or — manual numbering — open the number dialog first.</summary>
    private void Issue(LocalProduct p, long grams, string weighedBy)
    {
        // Zero, negative and weights past int range are dropped silently, because the ticket input
        // carries grams as an int.
        if (grams <= 0 || grams > int.MaxValue) return;

        // Every new weighing gets its own request id; only Retry and re-entering the same number
        // reuse it.
        _pending = new ComandeiraTicketInput(p.Id, (int)grams, weighedBy, Guid.NewGuid().ToString(), null);
        _pendingDescription = p.Description;
        if (_manualNumber)
        {
            // Posted rather than called directly, so the number dialog opens after the weighing
            // dialog that invoked this callback has been dealt with.
            Ui.Post(() => AskNumber());
        }
        else
        {
            _ = SendAsync();
        }
    }

    /// <summary>Manual numbering: free number (1..max) asked only now, after weighing. 0/cancel → nothing.</summary>
    private void AskNumber(string? error = null)
    {
        if (_pending == null) return;
        string what = _pendingDescription + " · " + Belbeza.Core.Sales.Comandeira.Kg(_pending.NetGrams);
        _s.ShowDialog(new ComandeiraNumberViewModel(_s, what, n =>
        {
            if (_pending != null)
            {
                // A new number = a new intent: fresh request id (reusing one would replay the kept 409).
                _pending = _pending with { Number = n, RequestId = _pending.Number == n ? _pending.RequestId : Guid.NewGuid().ToString() };
                _ = SendAsync();
            }
        }, () => _pending = null, error));
    }

    /// <summary>Retry a failed send — same request id, so reconnecting never yields two tickets.</summary>
    [RelayCommand]
    private Task RetryAsync() => _pending != null && !Busy ? SendAsync() : Task.CompletedTask;

    /// <summary>Offline = NOT issued (Retry re-sends the same request id); HTTP rejections clear. (number_unavailable/table_busy in manual mode
    /// reopen the number dialog with a clear message.)</summary>
    private async Task SendAsync()
    {
        // Snapshot the pending input: the catch blocks below read its Number even if a later tap
        // replaces _pending while the send is awaited.
        ComandeiraTicketInput? input = _pending;
        if (input == null) return;

        Busy = true;
        BusyText = "Abrindo a comanda (" + _pendingDescription + ")…";
        Message = null;
        HasRetry = false;
        try
        {
            ComandeiraTicket t = await _s.Comandeira.IssueAsync(input).ConfigureAwait(true);
            _s.ReportConnection(true);
            // Cleared only after the server confirmed the ticket, so an offline failure leaves the
            // same input (and request id) in place for Retry.
            _pending = null;

            LastTicket = t;
            ResultTitle = $"Comanda Nº {t.Number} aberta — {Belbeza.Core.Sales.Money.Brl(t.TotalCents)}";
            ResultDetail = $"{t.ProductDescription} · {Belbeza.Core.Sales.Comandeira.Kg(t.NetGrams)} × {Belbeza.Core.Sales.Comandeira.PricePerKgText(t.PricePerKgCents)}";
            ResultPrinted = false;
            PrintProblem = null;
            // Predicts the next number locally as issued plus one; the config reload shows the
            // server's value.
            if (!_manualNumber) NextNumberText = $"Próxima comanda: Nº {t.Number + 1}";

            BusyText = "Imprimindo a comanda…";
            // A print failure does not undo the issued ticket; it is only reported on the result
            // and Reprint can try again.
            await PrintAsync(t).ConfigureAwait(true); // failure stays on the result; Reprint retries manually
        }
        catch (ApiException e) when (e.Offline)
        {
            _s.ReportConnection(false);
            HasRetry = true;
            Message = "Sem internet: a comanda não foi aberta. Toque em “Tentar de novo” quando a conexão voltar (não abre duas).";
        }
        catch (ApiException e) when (_manualNumber && e.Code is "number_unavailable" or "table_busy" && input.Number is { } busyNumber)
        {
            AskNumber($"O número {busyNumber} já está em uso por outra comanda. Digite outro.");
            return;
        }
        catch (ApiException e)
        {
            // Any other server rejection drops the pending input, so Retry cannot resend a request
            // the server already refused.
            _pending = null;
            Message = Denied.Of(_s, e, Route.Comandeira) ?? ErrorText(e);
            return;
        }
        finally
        {
            Busy = false;
            BusyText = null;
        }
    }

    /// <summary>Print the ticket; a failure is kept as PrintProblem.</summary>
    private async Task PrintAsync(ComandeiraTicket ticket)
    {
        string? problem;
        if (!_s.Printer.Configured)
        {
            problem = "Nenhuma impressora configurada neste computador (Outros › Impressoras).";
        }
        else
        {
            try { problem = await _s.Printer.PrintComandeiraAsync(ticket, _s.Logo).ConfigureAwait(true); }
            catch (Exception e) when (e is InvalidOperationException or ArgumentException or System.IO.IOException)
            {
                // Building the ticket image failed — keep the cause in the log.
                App.Log(e);
                problem = "Não foi possível montar a imagem da comanda.";
            }
        }

        // Printed is true exactly when no problem text came back, whether from the printer or from
        // a missing configuration.
        ResultPrinted = problem == null;
        PrintProblem = problem;
    }

    /// <summary>Reprint the last ticket (same content as the first print).</summary>
    [RelayCommand]
    private async Task ReprintAsync()
    {
        ComandeiraTicket? t = LastTicket;
        // Reprint uses the ticket as returned by the server, so the content matches the first
        // print.
        if (t == null || Busy) return;

        Busy = true;
        BusyText = "Imprimindo a comanda…";
        try { await PrintAsync(t).ConfigureAwait(true); }
        finally
        {
            Busy = false;
            BusyText = null;
        }
    }

    [RelayCommand]
    private void DismissResult() => LastTicket = null;

    [RelayCommand]
    private void DismissMessage()
    {
        Message = null;
        HasRetry = false;
        // Dismissing also drops the pending input, so Retry has nothing left to resend.
        _pending = null;
    }

    /// <summary>Friendly text for known domain codes of Comandeira.</summary>
    private static string ErrorText(ApiException e) => e.Code switch
    {
        "module_inactive" => "O módulo Comandeira não está ativo nesta loja. O dono pode ativar no painel web, em Outros › Loja APP.",
        "product_inactive" => "Este produto está inativo no cadastro. Ative no painel ou escolha outro.",
        "product_not_found" => "Este produto não existe mais. Aguarde a sincronização dos produtos.",
        _ => e.Message,
    };

    public void Dispose()
    {
        _s.CatalogSynced -= OnCatalogSynced;
        _s.Scale.PropertyChanged -= OnScaleChanged;
        _s.PropertyChanged -= OnScaleChanged;
        _clock.Tick -= OnClock;
        _errorClock.Tick -= OnErrorClock;
        // StopScale also releases the scale listener and stops both timers.
        StopScale();
    }
}
