using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>Consulta de vendas: busca, período, filtros e ordenação no servidor; resumo
/// calculado lá, recarregando (debounce) ao digitar a busca; detalhe da venda; venda de balcão,
/// reimpressão e cancelamento (restrito à permissão); fila de vendas desta máquina ainda não
/// confirmadas, com tentar de novo e descartar.</summary>
public sealed partial class SalesViewModel : ObservableObject, IActivatable, ICounterSalePage
{
    private readonly AppServices _s;
    private string? _next;
    private CancellationTokenSource? _cts;
    private bool _syncing;
    private bool _forbidden;

    public SalesViewModel(AppServices s)
    {
        _s = s;
        Rows = new BulkCollection<SaleListRow>();
        Queued = [];
    }

    public BulkCollection<SaleListRow> Rows { get; }

    /// <summary>Vendas desta máquina na fila de envio que o servidor ainda não confirmou — a forma
    /// de vê-las, tentar de novo ou descartá-las sem reimprimir o cupom.</summary>
    public System.Collections.ObjectModel.ObservableCollection<QueuedRow> Queued { get; }

    public static IReadOnlyList<FilterOption> Statuses { get; } =
    [
        new FilterOption("", "Todas as situações"),
        new FilterOption("completed", "Concluídas"),
        new FilterOption("canceled", "Canceladas"),
    ];

    public static IReadOnlyList<FilterOption> Methods { get; } =
    [
        new FilterOption("", "Todas as formas"),
        ..Belbeza.Core.Api.PaymentMethods.Bases.Select(m => new FilterOption(m, Belbeza.Core.Api.PaymentMethods.Label(m))),
    ];

    public static IReadOnlyList<FilterOption> Origins { get; } =
    [
        new FilterOption("", "Todas as origens"),
        ..Belbeza.Core.Sales.SaleList.Origins.Select(o => new FilterOption(o, Belbeza.Core.Sales.SaleList.OriginLabel(o))),
    ];

    [ObservableProperty] private IReadOnlyList<FilterOption> sellers = [new FilterOption("", "Todos os operadores")];
    [ObservableProperty] private string query = "";
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsCustom))] private string period = "month";
    public bool IsCustom => Period == "custom";
    /// <summary>
    /// The default custom range covers seven days counting today: today minus six through today.
    /// </summary>
    [ObservableProperty] private DateTime? customFrom = Belbeza.Core.Sales.Payments.TodaySp().AddDays(-6).ToDateTime(TimeOnly.MinValue);
    [ObservableProperty] private DateTime? customTo = Belbeza.Core.Sales.Payments.TodaySp().ToDateTime(TimeOnly.MinValue);
    [ObservableProperty, NotifyPropertyChangedFor(nameof(FiltersOn))] private string status = "", method = "", seller = "", origin = "";
    /// <summary>
    /// An empty string means "all", so any non-empty filter value counts as active.
    /// </summary>
    public bool FiltersOn => Status.Length > 0 || Method.Length > 0 || Seller.Length > 0 || Origin.Length > 0;
    [ObservableProperty] private string sort = "date", dir = "desc";

    partial void OnQueryChanged(string value) => _ = RefreshAsync(250);
    partial void OnPeriodChanged(string value) => _ = RefreshAsync();
    /// <summary>
    /// Custom dates only affect the query when the custom period is active, so editing them
    /// otherwise costs no reload.
    /// </summary>
    partial void OnCustomFromChanged(DateTime? value) { if (IsCustom) _ = RefreshAsync(); }
    partial void OnCustomToChanged(DateTime? value) { if (IsCustom) _ = RefreshAsync(); }
    partial void OnStatusChanged(string value) => Changed();
    partial void OnMethodChanged(string value) => Changed();
    partial void OnSellerChanged(string value) => Changed();
    partial void OnOriginChanged(string value) => Changed();

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HeaderText), nameof(ShowCover), nameof(ShowTotals),
        nameof(FootLabel), nameof(FootSubtotal), nameof(FootDiscount), nameof(FootService), nameof(FootCover),
        nameof(FootTotal), nameof(LoadMoreText))]
    private SaleListSummary? summary;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(ShowTotals), nameof(EmptyText), nameof(ShowLoading))] private bool loaded;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ShowLoading))] private bool loading;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(LoadMoreText))] private bool loadingMore;
    [ObservableProperty] private bool hasMore;
    [ObservableProperty] private string? error;
    [ObservableProperty] private Sale? selected;
    [ObservableProperty] private SaleListRow? selectedRow;

    /// <summary>Acesso à tela de vendas pela seção e enquanto o servidor não negou.</summary>
    public bool CanRead => Sections.CanOpen(_s.Me, Route.Sales) && !_forbidden;
    public string DeniedText => "Acesso negado. " + Sections.DeniedText(Route.Sales);

    /// <summary>Cancelar vendas: nível de vendas ≥ 2 e permissão "cancel_sales".</summary>
    public bool CanCancel => (_s.Me?.Level("sales") ?? 0) >= 2 && (_s.Me?.Allows("cancel_sales") ?? false);

    /// <summary>Resumo do filtro vindo do servidor; sem resumo, o subtítulo padrão.</summary>
    public string HeaderText => Summary is { } m ? Belbeza.Core.Sales.SaleList.SummaryText(m) : "Vendas do PDV, do painel, das mesas e das comandas";

    /// <summary>Coluna Cobertura aparece se o resumo trouxe valor ou se alguma linha tem (não exibe
    /// em comércio sem couvert, onde todas são 0).</summary>
    public bool ShowCover => (Summary is { CoverCents: > 0 }) || Rows.Any(r => r.Row.CoverCents > 0);

    /// <summary>Rodapé de totais da lista: aparece depois do carregamento se alguma venda
    /// atendeu ao filtro (lista vazia mantém EmptyText e some o rodapé).</summary>
    public bool ShowTotals => Loaded && Summary != null && Rows.Count > 0;

    /// <summary>"Totais · 24 concluídas" — concluídas no filtro.</summary>
    public string FootLabel => Summary is { } m ? $"Totais · {m.Count} {(m.Count == 1 ? "concluída" : "concluídas")}" : "";
    public string FootSubtotal => Belbeza.Core.Sales.Money.Brl(Summary?.SubtotalCents ?? 0);
    /// <summary>
    /// The minus sign is shown only for a positive discount. Zero or a missing summary shows plain
    /// zero.
    /// </summary>
    public string FootDiscount => (Summary?.DiscountCents is > 0 and var d ? "−" + Belbeza.Core.Sales.Money.Brl(d) : Belbeza.Core.Sales.Money.Brl(0));
    public string FootService => Belbeza.Core.Sales.Money.Brl(Summary?.ServiceCents ?? 0);
    public string FootCover => Belbeza.Core.Sales.Money.Brl(Summary?.CoverCents ?? 0);
    public string FootTotal => Belbeza.Core.Sales.Money.Brl(Summary?.Paid ?? 0);
    /// <summary>Rodapé do botão de mais resultados: reflete o que já carregou do filtro atual.</summary>
    public string LoadMoreText => LoadingMore
        ? "Carregando…"
        : $"Carregar mais ({Rows.Count} de {(Summary?.Count ?? 0) + (Summary?.CanceledCount ?? 0)})";

    /// <summary>Esqueleto só na primeira carga; recarga com filtro mantém a lista anterior
    /// até a resposta chegar (coluna nunca esvazia durante a busca).</summary>
    public bool ShowLoading => Loading && !Loaded;

    /// <summary>Atualizar sem demora: recarrega já, sem o debounce do digitar; cancela a carga em curso.</summary>
    [RelayCommand]
    private Task ReloadAsync() => RefreshAsync();
    public bool ShowEmpty => Loaded && Rows.Count == 0;
    public string EmptyText => Loaded
        ? (Query.Trim().Length > 0 || FiltersOn ? "Tente outro termo, filtro ou período." : "Nenhuma venda neste período.")
        : "";

    /// <summary>Shell repassado à venda de balcão.</summary>
    public ShellViewModel Shell { get; init; } = null!;
    public bool CanCounter => CounterSaleViewModel.Allowed(_s);

    /// <summary>PDV da venda de balcão, criado uma vez e reaproveitado entre aberturas.</summary>
    private PosViewModel? _counter;
    /// <summary>
    /// The counter PDV is created once, so its state carries over between openings of the dialog.
    /// </summary>
    private PosViewModel CounterPos => _counter ??= CounterSaleViewModel.NewPos(_s);

    [RelayCommand]
    private void OpenCounter()
    {
        // Nothing opens while another dialog is up, so dialogs never stack.
        if (!CanCounter || _s.Dialog is not null) return;
        // Recarrega a lista ao vender.
        _s.ShowAnchoredDialog(new CounterSaleViewModel(_s, CounterPos, Shell, () => RefreshAsync()));
    }

    public void Activated()
    {
        // The server's denial is forgotten on each activation, so permission granted since then is
        // checked again by the next load.
        _forbidden = false;
        OnPropertyChanged(nameof(CanCounter));
        OnPropertyChanged(nameof(CanCancel));
        OnPropertyChanged(nameof(CanRead));
        RefreshAsync();
    }

    // Sem acesso: limpa a lista, a fila e o detalhe.
    private void Deny()
    {
        Rows.ReplaceAll([]);
        Queued.Clear();
        Selected = null;
        SelectedRow = null;
        Summary = null;
        HasMore = false;
        Loaded = false;
        Loading = false;
        Error = null;
        OnPropertyChanged(nameof(CanRead));
        OnPropertyChanged(nameof(ShowEmpty));
        // Only a server denial (403) is reported. A section-level denial just clears the screen
        // quietly.
        if (_forbidden) _s.ReportForbidden();
    }

    /// <summary>Filtros no servidor: troca reconsulta sem debounce — a digitação da busca já
    /// reconsulta via Query; aqui o usuário terminou uma escolha.</summary>
    private void Changed() { if (!_syncing) _ = RefreshAsync(); }

    // Data reconhecida na busca vira o filtro de período do servidor; o resto da busca vai como texto livre.
    public Belbeza.Core.Sales.SaleListFilter Filter()
    {
        static DateOnly? D(DateTime? v) => v.HasValue ? DateOnly.FromDateTime(v.Value) : null;
        var hoje = Belbeza.Core.Sales.Payments.TodaySp();
        var q = Query.Trim();
        var day = Belbeza.Core.Sales.SaleList.ParseDateQuery(q, hoje);
        var p = Period switch
        {
            "today" => Belbeza.Core.Sales.SalePeriod.Today,
            "yesterday" => Belbeza.Core.Sales.SalePeriod.Yesterday,
            "7d" => Belbeza.Core.Sales.SalePeriod.Week,
            "custom" => Belbeza.Core.Sales.SalePeriod.Custom,
            _ => Belbeza.Core.Sales.SalePeriod.Month,
        };
        // A date recognised in the search replaces the chosen period with that single day (from =
        // to = day). The text is then not sent as free search, so the date isn't also matched as a
        // term.
        var (from, to) = day is null ? Belbeza.Core.Sales.SaleList.Range(p, hoje, D(CustomFrom), D(CustomTo)) : (day, day);
        return new Belbeza.Core.Sales.SaleListFilter(day is null && q.Length > 0 ? q : null, from, to,
            Status, Method, Seller, Origin, Sort, Dir);
    }

    public async Task RefreshAsync(int delayMs = 0)
    {
        // Cancel the previous load before creating the new source. LoadMoreAsync compares its
        // captured _cts with the current one, so every refresh must replace _cts, even one that
        // ends denied.
        var prev = _cts; if (prev != null) await prev.CancelAsync();
        var cts = _cts = new CancellationTokenSource();
        try
        {
            // This is the typing debounce. A new keystroke cancels this token, Task.Delay throws
            // OperationCanceledException, and the catch below swallows it, so only the last pause
            // reloads.
            if (delayMs > 0) await Task.Delay(delayMs, cts.Token);
            // Permission is checked after the debounce, since it may have changed while waiting.
            if (!CanRead) { Deny(); return; }
            // The local queue is reloaded on every refresh, online or not, because unsent sales
            // live only on this machine.
            await LoadQueuedAsync();
            Loading = true;
            // Filtro congelado na chamada (`filter`, não `Filter()` relido depois) pro cache offline
            // e o merge com a fila ficarem no mesmo contexto mesmo se o filtro mudar no meio do
            // await.
            var filter = Filter();
            SalePage page;
            try
            {
                page = await _s.Sales.ListAsync(filter, null, cts.Token);
                if (page.Offline)
                {
                    // PDV offline: fila local + último snapshot salvo da mesma combinação de filtro.
                    var cached = await SavedPageAsync(filter);
                    // Offline, the saved page for this exact filter is combined with the queued
                    // sales. With no saved page, only what the offline response carries is shown.
                    page = Belbeza.Core.Sales.SaleList.MergeOffline(cached?.Page, page, filter);
                    OfflineNote = Belbeza.Core.Sales.SaleList.OfflineNote(true, cached?.At, DateTimeOffset.UtcNow);
                }
                else
                {
                    OfflineNote = null;
                    await SavePageAsync(filter, page); // última resposta online, sem guardar página > 1
                }
            }
            catch (ApiException ex) when (ex.Offline || ex.HubOffline)
            {
                // Servidor ou rede fora: última lista salva; sem ela, o erro segue.
                var cached = await SavedPageAsync(filter);
                // Without a saved list, the original ApiException is rethrown and reaches the
                // error message below.
                if (cached == null) throw;
                // Next is cleared so "load more" cannot ask the unreachable server for page 2 of a
                // snapshot. The cache only ever holds the first page.
                page = cached.Page with { Next = null };
                OfflineNote = Belbeza.Core.Sales.SaleList.OfflineNote(false, cached.At, DateTimeOffset.UtcNow);
            }
            // A newer refresh may have started during the await. Its result owns the list, so this
            // stale page is dropped instead of overwriting it.
            if (cts.IsCancellationRequested) return;
            Rows.ReplaceAll(page.Rows.Select(r => new SaleListRow(r)));
            _next = page.Next;
            HasMore = _next != null;
            SetSellers(page.Summary?.Sellers);
            Summary = page.Summary;
            Loaded = true;
            Error = null;
            OnPropertyChanged(nameof(EmptyText)); OnPropertyChanged(nameof(ShowEmpty));
            OnPropertyChanged(nameof(ShowTotals)); OnPropertyChanged(nameof(ShowCover));
            OnPropertyChanged(nameof(LoadMoreText));
            ScrollToTop?.Invoke(this, EventArgs.Empty); // lista voltou ao início
        }
        catch (OperationCanceledException) { }
        catch (ApiException ex)
        {
            if (cts.IsCancellationRequested) return;
            // A 403 from the server marks the screen as forbidden and clears it. CanRead stays
            // false until the next activation.
            if (ex.Forbidden) { _forbidden = true; Deny(); return; }
            // Sem rede: mensagem própria; vendas novas seguem guardadas na fila.
            Error = ex.Offline
                ? "Sem internet: as vendas aparecem quando a conexão voltar. Vendas novas ficam guardadas e são enviadas sozinhas."
                : "Não foi possível carregar as vendas. " + ex.Message;
        }
        finally { if (!cts.IsCancellationRequested) Loading = false; }
    }

    /// <summary>Aviso de lista offline (mostrando o que foi salvo e quando); some quando a lista
    /// volta do servidor.</summary>
    [ObservableProperty] private string? offlineNote;

    private async Task SavePageAsync(Belbeza.Core.Sales.SaleListFilter filter, SalePage page)
    {
        // The cache key includes the login, so nothing is saved without a user. This keeps one
        // operator's list from showing for another.
        var login = _s.Me?.User.Id;
        if (login == null) return;
        try
        {
            await _s.Db.SaveViewAsync(
                Belbeza.Core.Sales.SaleList.CacheKey(login, filter),
                System.Text.Json.JsonSerializer.Serialize(page, Belbeza.Core.Api.BelbezaJson.Default.SalePage),
                DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()).ConfigureAwait(true);
        }
        catch (Exception e) when (e is Microsoft.Data.Sqlite.SqliteException or System.IO.IOException or InvalidOperationException)
        {
            // Cache opcional: falha local não derruba a tela nem bloqueia a primeira página online.
        }
    }

    /// <summary>Página salva + quando foi salva (UTC).</summary>
    private sealed record SavedPage(SalePage Page, DateTimeOffset At);

    /// <summary>Null se não há login, registro ausente ou JSON ilegível; o chamador apenas omite a
    /// página offline.</summary>
    private async Task<SavedPage?> SavedPageAsync(Belbeza.Core.Sales.SaleListFilter filter)
    {
        var login = _s.Me?.User.Id;
        if (login == null) return null;
        try
        {
            var saved = await _s.Db.ViewAsync(Belbeza.Core.Sales.SaleList.CacheKey(login, filter)).ConfigureAwait(true);
            if (saved is not { } v) return null;
            // Item1 is the serialized page and Item2 the save time in Unix milliseconds, as
            // written by SavePageAsync.
            var page = System.Text.Json.JsonSerializer.Deserialize(v.Item1, Belbeza.Core.Api.BelbezaJson.Default.SalePage);
            return page == null ? null : new SavedPage(page, DateTimeOffset.FromUnixTimeMilliseconds(v.Item2));
        }
        catch (Exception e) when (e is Microsoft.Data.Sqlite.SqliteException or System.IO.IOException or InvalidOperationException or System.Text.Json.JsonException)
        {
            return null;
        }
    }

    /// <summary>View pede pra rolar a lista ao topo depois de um recarregamento (não em "carregar
    /// mais" — lá o usuário já rolou pro botão).</summary>
    public event EventHandler? ScrollToTop;

    private void SetSellers(IReadOnlyList<SaleSeller>? list)
    {
        // Operadores agregados pelo servidor a partir das vendas do recorte. O filtro ativo fica
        // na lista mesmo sem venda no recorte.
        var chosen = Seller;
        var sellers = new List<FilterOption> { new("", "Todos os operadores") };
        // A chosen operator with no sales in the current slice is kept as an option. Its old label
        // is reused, or "Operador" if none is known, so the filter doesn't silently vanish.
        if (chosen.Length > 0
            && !(list?.Any(s => s.Id == chosen) ?? false))
            sellers.Add(Sellers.FirstOrDefault(o => o.Id == chosen) ?? new FilterOption(chosen, "Operador"));
        // The label carries the sale count from the summary, e.g. "Sem nome (3)" for an unnamed
        // operator with three sales.
        sellers.AddRange((list ?? []).Select(s => { var id = s.Id; return new FilterOption(id, $"{s.Name ?? "Sem nome"} ({s.Count})"); }));
        // Writing Seller fires OnSellerChanged. Without the flag, rebuilding the list after each
        // load would start another refresh, and that one another.
        _syncing = true;
        // Seller is re-notified after Sellers is swapped so the combo reselects the kept id in the
        // new item list.
        try { Sellers = sellers; Seller = chosen; OnPropertyChanged(nameof(Seller)); }
        finally { _syncing = false; }
    }

    // Fila de envio deste aparelho: mostra o que está aguardando e oferece tentar agora ou
    // descartar, sem reimprimir o cupom.
    private async Task LoadQueuedAsync()
    {
        var rows = await _s.Sales.QueuedAsync().ConfigureAwait(true);
        Queued.Clear();
        foreach (var r in rows) Queued.Add(new QueuedRow(r));
    }

    [RelayCommand]
    private async Task LoadMoreAsync()
    {
        // Load more is skipped while a full reload is running, because that reload will replace
        // the rows and the cursor.
        if (_next == null || LoadingMore || Loading) return;
        LoadingMore = true;
        var cts = _cts;
        try
        {
            var page = await _s.Sales.ListAsync(Filter(), _next);
            // If a refresh ran while this page was loading, _cts was replaced. The page belongs to
            // an older filter and appending it would mix results.
            if (cts != _cts) return; // filtro mudou no meio: a página nova seria de outra busca
            foreach (var r in page.Rows) Rows.Add(new SaleListRow(r));
            _next = page.Next;
            HasMore = _next != null;
            OnPropertyChanged(nameof(ShowCover));
        }
        catch (ApiException) { Error = "Não foi possível carregar mais vendas."; }
        finally { LoadingMore = false; }
    }

    /// <summary>Clique no cabeçalho ordena no servidor; clique de novo inverte o sentido.</summary>
    public void SortBy(string column)
    {
        if (!Belbeza.Core.Sales.SaleList.Sorts.Contains(column)) return;
        var (next, dir) = Belbeza.Core.Sales.SaleList.Toggle(Sort, Dir, column);
        Sort = next; Dir = dir;
        _ = RefreshAsync();
    }

    [RelayCommand]
    private void ClearFilters()
    {
        // Clearing four filters would trigger four refreshes. The flag mutes them, and the single
        // refresh follows.
        _syncing = true; try { Status = Method = Seller = Origin = ""; } finally { _syncing = false; }
        _ = RefreshAsync();
    }

    /// <summary>Abre o detalhe completo da venda buscando no servidor.</summary>
    [RelayCommand]
    private async Task OpenAsync(SaleListRow? row)
    {
        if (row == null || !CanRead) return;
        PrintMessage = null;   // "Cupom impresso" de uma venda não pode aparecer na ficha da outra
        try { Selected = await _s.Sales.GetAsync(row.Id); }
        catch (ApiException ex) when (ex.Forbidden) { _forbidden = true; Deny(); }
        catch (ApiException ex) { Error = OfflineNote != null && (ex.Status == 404 || ex.Offline || ex.HubOffline) ? "Sem internet: os detalhes desta venda aparecem quando a conexão voltar." : ex.Message; }
    }

    [RelayCommand]
    private void CloseDetail() { Selected = null; SelectedRow = null; }

    /// <summary>Reimpressão do cupom na impressora configurada; a mensagem mostra o erro ou a
    /// confirmação.</summary>
    public bool CanPrint => _s.Printer.Configured;
    [ObservableProperty] private string? printMessage;

    [RelayCommand]
    private async Task ReprintAsync()
    {
        var sel = Selected; if (sel == null) return;
        PrintMessage = "Imprimindo…";
        // PrintSaleAsync returns an error message, or null on success, which becomes the
        // confirmation.
        PrintMessage = await _s.Printer.PrintSaleAsync(sel, _s.Me?.Company) ?? "Cupom impresso.";
    }

    [RelayCommand]
    private void Cancel()
    {
        var sel = Selected;
        // Already canceled sales and users without permission never reach the cancel dialog.
        if (sel == null || !CanCancel || sel.Canceled) return;
        _s.ShowDialog(new CancelSaleViewModel(_s, sel, this));
    }

    /// <summary>CancelSaleViewModel chama isto quando o estorno dá certo: a lista reflete o
    /// cancelamento na hora (linha cancelada, total/contagem do resumo descontados) sem
    /// recarregar tudo.</summary>
    internal Task CanceledAsync(Sale sale)
    {
        // The detail is swapped for the returned sale only if it still shows the same sale.
        if (Selected?.Id == sale.Id) Selected = sale;
        for (var i = 0; i < Rows.Count; i++)
        {
            var cur = Rows[i];
            // Rows already canceled are skipped so the summary is never discounted twice for the
            // same sale.
            if (cur.Id != sale.Id || cur.Canceled) continue;
            var updated = cur.Row with { Status = "canceled" };
            var row = new SaleListRow(updated);
            // A new SaleListRow is set rather than editing the old one, so the collection raises a
            // replace and the row redraws.
            Rows[i] = row;
            // The selection points at the old instance and is moved to the replacement so the
            // detail stays linked.
            if (ReferenceEquals(SelectedRow, cur)) SelectedRow = row;
            // The summary is adjusted once, from the row's values before cancellation, and then
            // the loop stops.
            if (Summary is { } s) Summary = Belbeza.Core.Sales.SaleList.Canceled(s, cur.Row);
            break;
        }
        return Task.CompletedTask;
    }

    // ---- Fila de venda presa neste aparelho (um clique, sem reimprimir o cupom) ----

    [RelayCommand]
    private async Task RetryAsync(QueuedRow row)
    {
        await _s.Sales.RetryAsync(row.RequestId);
        // A full refresh follows so both the queue and the list show whether the sale went
        // through.
        await RefreshAsync();
    }

    [RelayCommand]
    private void Discard(QueuedRow row)
    {
        _s.ShowDialog(new ConfirmViewModel(_s,
            "Descartar esta venda?",
            row.Summary + " (" + row.Total + ") não será registrada.",
            "Descartar", true,
            async () => { await _s.Sales.DiscardAsync(row.RequestId); await LoadQueuedAsync(); }));
    }
}
