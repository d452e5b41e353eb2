/*
 * Backs the cash screen. It fetches the /cash overview, loads its current session into the bound
 * collections, and saves a copy per user in the local database so the screen can reopen from that
 * copy when offline. Closed sessions come in cursor pages, and each page's missing totals are
 * filled by a few detail requests running at once. While the page is active, a one-minute timer
 * repeats the refresh. Action dialogs get this instance and call PerformedAsync when they finish,
 * which reloads both the session and the history.
 */
using System.IO;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.Sqlite;
using Belbeza.Core.Api;
using Belbeza.Core.Data;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// The Cash page. One open box per user: switching the user in the identity
/// panel shows that user's own session, so the screen offers opening a second
/// box for the same user only when that user has none open. The closed-sessions
/// history lists the user's own boxes.
/// </summary>
public sealed partial class CashViewModel : ObservableObject, IActivatable
{
    /// <summary>
    /// Shared services used here: the API client, the local database, the signed-in user (Me), the
    /// sales queue and the dialog host.
    /// </summary>
    private readonly AppServices _s;

    /// <summary>
    /// Closed-session rows. The first page or a saved copy replaces them, and LoadMore appends to
    /// them.
    /// </summary>
    public ObservableCollection<CashHistoryRow> History { get; } = [];

    public ObservableCollection<CashMovementRow> Movements { get; } = [];

    public ObservableCollection<CashMethodTotal> ByMethod { get; } = [];

    /// <summary>Closed-session totals already fetched; paging a session's detail is costly.</summary>
    private readonly Dictionary<string, long> _totals = new(StringComparer.Ordinal);
    /// <summary>
    /// Created but idle until Activated starts it, and Deactivated stops it, so a hidden page stops
    /// polling.
    /// </summary>
    private readonly System.Windows.Threading.DispatcherTimer _timer = new() { Interval = TimeSpan.FromMinutes(1) };
    /// <summary>
    /// Cursor returned by the last history page. Null means there are no further pages, and HasMore
    /// mirrors it.
    /// </summary>
    private string? _next;

    public CashViewModel(AppServices s)
    {
        _s = s;
        // The tick does not await the refresh. RefreshAsync handles ApiException itself, so a
        // failed poll only updates Error.
        _timer.Tick += (_, _) => _ = RefreshAsync();
    }

    [ObservableProperty]
    public partial CashSession? Current { get; private set; }

    [ObservableProperty]
    public partial string? Error { get; private set; }

    [ObservableProperty]
    public partial bool Loaded { get; private set; }

    [ObservableProperty]
    public partial bool HasMore { get; private set; }

    /// <summary>The signed-in user's cash level (0 none, 1 read, 2 operate, 3 manage).</summary>
    public int Level => _s.Me?.Level("cash") ?? 0;

    /// <summary>Opening, sangria and closing are operations: read-only at level 1.</summary>
    public bool CanOperate => Level >= 2 && StaleNote is null;

    /// <summary>Movements are field-gated on top of the entity level.</summary>
    public bool CanMove => (_s.Me?.Allows("cash_movements") ?? false) && StaleNote is null;

    [ObservableProperty]
    public partial string? StaleNote { get; private set; }

    [ObservableProperty]
    public partial string? QueuedNote { get; private set; }

    /// <summary>The store-wide box, when this place runs one; its operators name it.</summary>
    public CashOverview? Overview { get; private set; }

    /// <summary>One box for the whole store, run by operators: when the
    /// overview names it, every label speaks in the store voice.</summary>
    public bool StoreMode => Overview?.StoreCash == true || (Current?.StoreCash ?? false);

    /// <summary>
    /// These computed labels have no setters of their own. They update on screen because Apply
    /// raises a change for every property.
    /// </summary>
    public string PageTitle => StoreMode ? "Caixa da loja" : "Caixa";

    public string PageSubtitle => StoreMode
        ? "Um só caixa aberto na loja: tudo o que qualquer usuário recebe (PDV, mesas, comandas) entra nele"
        : "Abertura, suprimento, sangria e fechamento";

    public string EmptyTitle => StoreMode ? "Nenhum caixa aberto na loja" : "Nenhum caixa aberto";

    public string EmptyText => StoreMode
        ? "Abra o caixa da loja com o fundo de troco: enquanto ele estiver fechado, ninguém recebe."
        : "Abra o caixa com o fundo de troco para começar a vender.";

    public string OpenText => StoreMode ? "Abrir caixa da loja" : "Abrir caixa";

    public string OpenLabel => StoreMode ? "Caixa da loja aberto" : "Caixa aberto";

    /// <summary>The user may close only their own box, or any at level 3 (manage).</summary>
    public bool CanClose => Current is { } c && (c.Mine || Level >= 3) && StaleNote is null;

    /// <summary>A copy is showing because the free network is off.</summary>
    public string? OfflineNote => StaleNote is not null
        ? StaleNote
        : Overview?.Offline == true ? CashScreen.HubNote(Current?.BaselineAt, DateTimeOffset.UtcNow) : null;

    /// <summary>Two boxes open at once: the operator sees it and picks.</summary>
    public string? ConflictNote => Current?.ConflictSessionId is not null
        || Overview?.Others?.Any(o => o.ConflictSessionId is not null) == true
            ? "Há dois caixas abertos ao mesmo tempo: um foi aberto pelo computador da loja sem internet enquanto outro estava aberto. Confira e feche os dois; nenhum caixa novo abre até lá."
            : null;

    public string CurrentTitle => Current is { } c ? Money.CashNumber(c.Number) : "";

    public string CurrentSince => Current is not { } c ? "" : StoreMode
        ? $"Aberto por {c.OpenedByName} · desde {SaleListRow.At(c.OpenedAt, "HH:mm")} ({Since(c.OpenedAt)})"
        : $"{c.OpenedByName} · desde {SaleListRow.At(c.OpenedAt, "HH:mm")} ({Since(c.OpenedAt)})";

    public string Expected => Current?.Totals.ExpectedCents is { } e ? Money.Brl(e) : "";
    public string Opening => Current is { } c ? Money.Brl(c.OpeningCents) : "";
    /// <summary>
    /// With cash amounts present, this shows money, for example 12500 cents as a BRL value. Without
    /// them, it falls back to the plain sale count, such as "7".
    /// </summary>
    public string Sales => Current?.Totals is not { } t ? "" : t.CashSalesCents is { } cs
        ? Money.Brl(cs)
        : t.SalesCount.ToString(System.Globalization.CultureInfo.InvariantCulture);
    /// <summary>
    /// The count moves into the hint only when the main figure is money, so the count is never
    /// shown twice.
    /// </summary>
    public string SalesHint => Current?.Totals is not { CashSalesCents: not null } t
        ? ""
        : t.SalesCount == 1 ? "1 venda" : $"{t.SalesCount} vendas";
    /// <summary>
    /// Inflows add supplies and receipts, and Outflows add withdrawals, refunds and payouts. All
    /// are in cents and are formatted only at the end.
    /// </summary>
    public string Inflows => Current?.Totals is not { } t ? "" : Money.Brl(t.SuppliesCents + t.ReceiptsCents);
    public string Outflows => Current?.Totals is not { } t
        ? ""
        : Money.Brl(t.WithdrawalsCents + t.RefundsCents + t.PayoutsCents);

    /// <summary>A short "há X min" / "há X h" for the session openings. No date is
    /// shown: the screen is about the current session.</summary>
    public static string Since(string? iso)
    {
        // A null or unparsable timestamp yields an empty string rather than an error.
        if (!DateTimeOffset.TryParse(iso, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out var at)) return "";
        var span = DateTimeOffset.UtcNow - at;
        // Clamping at zero makes a timestamp slightly in the future read as "agora". Worked cases:
        // 45 gives "há 45 min", 120 gives "há 2 h", 135 gives "há 2 h 15 min", and 1500 (25 h)
        // gives "há 1 dia".
        var minutes = (long)Math.Max(0, span.TotalMinutes);
        return minutes switch
        {
            < 1 => "agora",
            < 60 => $"há {minutes} min",
            < 60 * 24 => minutes % 60 == 0 ? $"há {minutes / 60} h" : $"há {minutes / 60} h {minutes % 60} min",
            _ => minutes / 60 / 24 == 1 ? "há 1 dia" : $"há {minutes / 60 / 24} dias",
        };
    }

    /// <summary>
    /// Refresh and history load start together without being awaited, so neither waits on the
    /// other.
    /// </summary>
    public void Activated()
    {
        _ = RefreshAsync();
        _ = LoadHistoryAsync();
        _timer.Start();
    }

    public void Deactivated() => _timer.Stop();

    [RelayCommand]
    public async Task RefreshAsync()
    {
        try
        {
            // ConfigureAwait(true) keeps each continuation on the UI thread, because the code
            // after it changes bound properties and observable collections.
            var view = await _s.Api.GetAsync<CashOverview>("/cash", BelbezaJson.Default.CashOverview).ConfigureAwait(true);
            Overview = view;
            // A live answer clears both offline notes before Apply raises change for all
            // properties, so OfflineNote falls back to the overview's own Offline flag.
            StaleNote = null;
            QueuedNote = null;
            Apply(view.Current);
            Error = null;
            // The cache is written only after a live fetch succeeds. A failed write is swallowed
            // and leaves the screen as shown.
            await SaveViewAsync(view).ConfigureAwait(true);
        }
        catch (ApiException e)
        {
            // When offline, a saved copy takes the place of an error. If no copy exists or it
            // can't be read, control falls through to the error text.
            if ((e.Offline || e.HubOffline) && await ShowSavedAsync().ConfigureAwait(true))
            {
                Error = null;
                return;
            }
            // After the first load, a failed poll leaves the last good screen in place rather than
            // replacing it with an error. Denied.Of takes precedence when it returns a message.
            if (!Loaded)
                Error = Denied.Of(_s, e, global::Belbeza.Core.Route.Cash) ?? (e.Offline || e.HubOffline
                ? "Sem internet: o caixa aparece quando a conexão voltar."
                : e.Message);
        }
        finally { Loaded = true; }
    }

    /// <summary>The overview as seen, for the next offline open.</summary>
    private async Task SaveViewAsync(CashOverview overview)
    {
        // The cache key depends on the user, so without a signed-in user nothing is saved.
        var user = _s.Me?.User.Id;
        if (user is null) return;
        try
        {
            await _s.Db.SaveViewAsync(
                CashScreen.CacheKey(user),
                System.Text.Json.JsonSerializer.Serialize(overview, BelbezaJson.Default.CashOverview),
                DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()).ConfigureAwait(true);
        }
        catch (Exception ex) when (ex is SqliteException or IOException or InvalidOperationException) { }
    }

    /// <summary>The last copy the screen saw, with its age and the family's sales
    /// still owed to the hub.</summary>
    private async Task<bool> ShowSavedAsync()
    {
        var user = _s.Me?.User.Id;
        if (user is null) return false;
        try
        {
            // No saved entry for this user returns false, and the caller then shows its error.
            if (await _s.Db.ViewAsync(CashScreen.CacheKey(user)).ConfigureAwait(true) is not { } saved) return false;
            var (json, savedAt) = saved;
            var view = System.Text.Json.JsonSerializer.Deserialize(json, BelbezaJson.Default.CashOverview);
            if (view is null) return false;
            Overview = view;
            // The stale note is based on the copy's age, from its save time to now. Sales still
            // waiting in the local queue are counted for this user, or for the store box when the
            // copy is in store mode, and become QueuedNote.
            StaleNote = CashScreen.StaleNote(DateTimeOffset.FromUnixTimeMilliseconds(savedAt), DateTimeOffset.UtcNow);
            (var count, var cents) = CashScreen.Queued(
                await _s.Sales.QueuedAsync().ConfigureAwait(true), user, view.StoreCash);
            QueuedNote = CashScreen.QueuedNote(count, cents);
            Apply(view.Current);
            return true;
        }
        catch (Exception ex) when (ex is SqliteException or IOException
            or InvalidOperationException or System.Text.Json.JsonException) { return false; }
    }

    /// <summary>
    /// Every path that changes the session goes through here: live fetch, saved copy and finished
    /// action. Null clears both lists, which shows the empty state.
    /// </summary>
    private void Apply(CashSession? current)
    {
        Current = current;
        Movements.Clear();
        ByMethod.Clear();
        if (current is not null)
        {
            foreach (var m in current.Movements ?? [])
                Movements.Add(new CashMovementRow(m));
            foreach (var m in current.ByMethod ?? [])
                ByMethod.Add(m);
        }
        // An empty property name notifies bindings that every property changed, which updates all
        // the computed labels and permission flags together.
        OnPropertyChanged(string.Empty);
    }

    private async Task LoadHistoryAsync()
    {
        try
        {
            var page = await _s.Api.GetAsync<CashSessionPage>("/cash/sessions",
                BelbezaJson.Default.CashSessionPage).ConfigureAwait(true);
            // An offline page from the server is merged with the saved history and is not written
            // over the cache.
            if (page.Offline)
            {
                ShowHistory(CashScreen.MergeHistory(await SavedHistoryAsync().ConfigureAwait(true), page), false);
                return;
            }
            // Only a normal page replaces the saved history.
            ShowHistory(page, false);
            var user = _s.Me?.User.Id;
            if (user is null) return;
            try { await _s.Db.SaveViewAsync(CashScreen.HistoryKey(user),
                System.Text.Json.JsonSerializer.Serialize(page, BelbezaJson.Default.CashSessionPage),
                DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()).ConfigureAwait(true); }
            catch (Exception ex) when (ex is SqliteException or IOException or InvalidOperationException) { }
        }
        catch (ApiException e) when (History.Count == 0 && (e.Offline || e.HubOffline || e.Code == "not_supported_offline"))
        {
            // The saved history is used only while nothing is listed yet, so a failed reload never
            // replaces rows already showing. Other API errors are ignored.
            await ShowSavedHistoryAsync().ConfigureAwait(true);
        }
        catch (ApiException) { }
    }

    private async Task ShowSavedHistoryAsync()
    {
        // The saved copy's cursor is dropped so HasMore is false, because that cursor can't be
        // followed offline.
        if (await SavedHistoryAsync().ConfigureAwait(true) is { } page)
            ShowHistory(page with { Next = null }, false);
    }

    private async Task<CashSessionPage?> SavedHistoryAsync()
    {
        var user = _s.Me?.User.Id;
        if (user is null) return null;
        try
        {
            var saved = await _s.Db.ViewAsync(CashScreen.HistoryKey(user)).ConfigureAwait(true);
            return saved is not { } view ? null : System.Text.Json.JsonSerializer.Deserialize(
                view.Item1, BelbezaJson.Default.CashSessionPage);
        }
        catch (Exception ex) when (ex is SqliteException or IOException
            or InvalidOperationException or System.Text.Json.JsonException) { return null; }
    }

    /// <summary>
    /// A row's total comes from the server when present, otherwise from a closed total fetched
    /// earlier. Null marks it for FillTotalsAsync.
    /// </summary>
    private void ShowHistory(CashSessionPage page, bool append)
    {
        if (!append) History.Clear();
        var rows = page.Rows
            .Select(r => new CashHistoryRow(r) { TotalCents = r.SalesTotalCents
                ?? (_totals.TryGetValue(r.Id, out var t) ? t : null) })
            .ToList();
        foreach (var row in rows) History.Add(row);
        _next = page.Next;
        HasMore = _next is not null;
        // Not awaited: the rows appear at once and their totals fill in as the requests return.
        _ = FillTotalsAsync(rows);
    }

    /// <summary>Shows each listed box's totals as detail fetches land, off the
    /// initial time: one request per box, fan-out capped so a fast connection
    /// never stacks dozens of round-trips on the server.</summary>
    private async Task FillTotalsAsync(IReadOnlyList<CashHistoryRow> rows)
    {
        // At most four detail requests run at a time, and each one releases its slot in finally,
        // even when it fails.
        using var gate = new SemaphoreSlim(4);
        await Task.WhenAll(rows.Where(r => r.TotalCents is null).Select(async r =>
        {
            await gate.WaitAsync().ConfigureAwait(true);
            try
            {
                var s = await _s.Api.GetAsync<CashSession>("/cash/sessions/" + r.Row.Id,
                    BelbezaJson.Default.CashSession).ConfigureAwait(true);
                // Without cash amounts in the response, the total stays empty rather than being
                // derived.
                if (s.Totals.CashSalesCents is null) return;
                var total = CashScreen.TotalReceived(s.ByMethod);
                r.TotalCents = total;
                // Only closed sessions are cached, because an open session's total can still
                // change.
                if (!s.Open) _totals[r.Row.Id] = total;
            }
            catch (ApiException) { }
            finally { gate.Release(); }
        })).ConfigureAwait(true);
    }

    [RelayCommand]
    private async Task LoadMoreAsync()
    {
        // Does nothing once the last page has been reached.
        if (_next is null) return;
        try
        {
            // Errors here go to Error, unlike the first history load, which stays silent.
            var page = await _s.Api.GetAsync<CashSessionPage>(
                "/cash/sessions" + BelbezaApi.Query(("cursor", _next)), BelbezaJson.Default.CashSessionPage)
                .ConfigureAwait(true);
            ShowHistory(page, append: true);
        }
        catch (ApiException e) { Error = e.Message; }
    }

    /// <summary>
    /// The dialog gets this view model so it can report back through PerformedAsync.
    /// </summary>
    [RelayCommand]
    private void Action(CashAction action)
        => _s.ShowDialog(new CashActionViewModel(_s, this, action, Current));

    [RelayCommand]
    private void OpenHistory(CashHistoryRow? row)
    {
        // Ignored while another dialog is open, so a second detail can't be stacked on top.
        if (row is null || _s.Dialog is not null) return;
        _s.ShowDialog(new CashDetailViewModel(_s, row.Row));
    }

    /// <summary>
    /// A session that is no longer open is shown as none. The overview refresh runs in the
    /// background while the history reload is awaited.
    /// </summary>
    internal async Task PerformedAsync(CashSession session)
    {
        Apply(session.Open ? session : null);
        _ = RefreshAsync();
        await LoadHistoryAsync().ConfigureAwait(true);
    }
}
