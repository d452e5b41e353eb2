/*
 * Backs the promotions screen: it loads pages of promotions from the API, filtered by a search
 * text and a status tab, and wraps each one in a display row computed against the server clock. It
 * also opens an editor dialog for a new or an existing promotion. Changing Query or Status starts
 * RefreshAsync, which cancels any earlier request through the shared _cts. LoadMoreAsync appends
 * the next page using the _next cursor and that same token, so a later refresh discards its
 * results. Tabs read and write Status through delegates and take their counts from each refreshed
 * page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Core.Services;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// Now is fixed when the row is built, so Progress and When only change after the list is rebuilt.
/// </summary>
public sealed record PromotionListRow(PromotionRow R, DateTimeOffset Now)
{
    public string Id => R.Id;
    public string Number => "#" + R.Number.ToString(System.Globalization.CultureInfo.InvariantCulture);
    public string Name => R.Name;
    /// <summary>
    /// With Preview ["A","B"] and ItemsCount 5, this gives "A, B e mais 3"; a null or empty preview
    /// gives "—".
    /// </summary>
    public string Products => (R.Preview ?? Array.Empty<string>()).Count > 0 ? string.Join(", ", R.Preview) + (R.ItemsCount > R.Preview.Count ? $" e mais {R.ItemsCount - R.Preview.Count}" : "") : "—";
    public string ItemsCount => R.ItemsCount == 1 ? "1 produto" : $"{R.ItemsCount} produtos";
    public string Period => PromoText.Stamp(R.StartsAt) + " → " + PromoText.Stamp(R.EndsAt);
    public bool HasRepeat => !Promotions.IsEveryDay(R.Weekdays);
    public string RepeatText => Promotions.WeekdaysText(R.Weekdays);
    public string Discount => Promotions.FormatRange(R.PercentRange, R.AmountRange);
    public string Result => PromoText.Result(R.SalesCount, R.DiscountGivenCents);
    public string Status => R.Status;
    public string StatusLabel => Promotions.StatusLabel(R.Status);
    public bool IsActive => R.Status == "active";
    /// <summary>Fração que já passou do tempo da promoção (a barrinha do cartão); 0 quando não há prazo.</summary>
    public double Progress
    {
        get
        {
            var s = Promotions.ParseInstant(R.StartsAt);
            var e = Promotions.ParseInstant(R.EndsAt);
            // With a start of 10:00, an end of 12:00 and Now at 11:30, this gives 0.75. Before the
            // start it clamps to 0 and after the end to 1. An unparsable date or an end not after
            // the start gives 0.
            return s is not { } start || e is not { } end || e <= start ? 0 : Math.Clamp((Now - start).TotalMilliseconds / (end - start).TotalMilliseconds, 0, 1);
        }
    }
    /// <summary>O detalhe de quando a promoção começa ou termina, conforme a situação dela.</summary>
    public string When
    {
        get
        {
            var s = Promotions.ParseInstant(R.StartsAt);
            var e = Promotions.ParseInstant(R.EndsAt);
            // Active needs a parsable end and scheduled needs a parsable start; if a date is
            // missing, or the status is unknown, the result is an empty string.
            return R.Status switch
            {
                "active" when e is { } end => PromoText.Relative("termina", end - Now),
                "scheduled" when s is { } start => PromoText.Relative("começa", start - Now),
                "paused" => "pausada (não vale na venda)",
                "ended" when e is { } end => "terminou em " + PromoText.ToSp(end).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture),
                _ => ""
            };
        }
    }
}

/// <summary>Uma aba da lista — aba selecionada é a quem está em <see cref="PromotionsViewModel.Status"/>.</summary>
public sealed partial class TabOption(string id, string label, Func<string> current, Action<string> select) : ObservableObject
{
    public string Id { get; } = id;
    [ObservableProperty] private string _label = label;
    /// <summary>
    /// Holds no state of its own and reads the selection through current(). Setting it to false
    /// does nothing; setting it to true selects this tab only if it is not already selected.
    /// </summary>
    public bool IsSelected { get => current() == Id; set { if (value && current() != Id) select(Id); } }
    /// <summary>
    /// Lets bindings read IsSelected again after Status changes, since no field here changes.
    /// </summary>
    public void Refresh() => OnPropertyChanged(nameof(IsSelected));
}

/// <summary>Promoções: a lista do que tem no seu negócio, uma busca, as abas de situação e abrir uma
/// para abrir/editar tudo o que diz respeito a ela. É aqui que a promo é criada e editada.</summary>
public sealed partial class PromotionsViewModel : ObservableObject, IActivatable
{
    private readonly AppServices _s;
    public PromotionsViewModel(AppServices s)
    {
        _s = s;
        CountText = "";
        // The lambdas capture this view model, so every tab reads and sets the live Status.
        Tabs = TabNames.Select(t => new TabOption(t.Id, t.Label, () => Status, v => Status = v)).ToList();
    }

    public AppServices Services => _s;
    public ObservableCollection<PromotionListRow> Rows { get; } = new();
    public IReadOnlyList<TabOption> Tabs { get; }
    /// <summary>O que a pessoa está olhando agora ("all", "active", "scheduled", "paused", "ended").</summary>
    [ObservableProperty] private string _status = "all";
    [ObservableProperty] private string _query = "";
    [ObservableProperty] public partial bool Loading { get; private set; }
    [ObservableProperty] public partial bool HasMore { get; private set; }
    [ObservableProperty] public partial string? Error { get; private set; }
    [ObservableProperty] public partial string CountText { get; private set; }
    /// <summary>
    /// Cursor returned with the last page; null means there are no more pages.
    /// </summary>
    private string? _next;
    private CancellationTokenSource? _cts;

    /// <summary>Criar e editar pedem nível 2 em promoções; excluir pede nível 3.</summary>
    public bool CanEdit => (_s.Me?.Level("promotions") ?? 0) >= 2;
    public bool CanDelete => (_s.Me?.Level("promotions") ?? 0) >= 3;

    public void Activated() => _ = RefreshAsync();

    public async Task RefreshAsync(int delayMs = 0)
    {
        _cts?.Cancel();
        // Each call replaces _cts, so an older call still in flight sees its token cancelled.
        var cts = _cts = new CancellationTokenSource();
        try
        {
            // Used as a debounce: each keystroke cancels the previous delay, so only the last
            // query reaches the API.
            if (delayMs > 0) await Task.Delay(delayMs, cts.Token).ConfigureAwait(true);
            Loading = true;
            // A blank or whitespace-only query is sent as null, and a null cursor asks for the
            // first page.
            var page = await _s.Promotions.ListAsync(Query.Trim() is { Length: > 0 } q ? q : null, Status, null, cts.Token).ConfigureAwait(true);
            // A newer refresh may cancel while this call is awaiting. The cancelled call drops its
            // page and leaves Loading for the newer call to clear.
            if (cts.IsCancellationRequested) return;
            var now = _s.ServerNow;
            // A refresh replaces the rows instead of appending to them.
            Rows.Clear();
            foreach (var r in page.Rows) Rows.Add(new PromotionListRow(r, now));
            _next = page.Next;
            HasMore = _next is not null;
            if (page.Counts is { } counts) SetCounts(counts);
            Error = null;
        }
        catch (OperationCanceledException) { }
        catch (ApiException e)
        {
            // A permission message from Denied.Of takes priority, then the offline text, then a
            // general error text.
            Error = Denied.Of(_s, e, Route.Promotions) ??
                (e.Offline ? "Sem internet: as promoções aparecem quando a conexão voltar. As que já estavam guardadas continuam valendo na venda." : PromoText.Error(e));
        }
        finally { if (!cts.IsCancellationRequested) Loading = false; }
    }

    private void SetCounts(PromotionCounts c)
    {
        // Any id not listed, including "all", maps to the total count.
        int Of(string id) => id switch
        {
            "active" => c.Active, "scheduled" => c.Scheduled, "paused" => c.Paused, "ended" => c.Ended, _ => c.All,
        };
        // The label is rebuilt from the base name in TabNames, giving for example "Agendadas (3)",
        // so counts never pile up across refreshes.
        foreach (var t in Tabs) t.Label = $"{TabNames.First(n => n.Id == t.Id).Label} ({Of(t.Id)})";
        CountText = c.All == 1 ? "1 campanha" : $"{c.All} campanhas";
    }

    [RelayCommand]
    private async Task LoadMoreAsync()
    {
        // Skips the call while any load is running, so pages cannot overlap or land in the middle
        // of a refresh.
        if (_next is null || Loading) return;
        // A refresh started meanwhile cancels this token, so a stale page is dropped.
        var token = _cts?.Token ?? CancellationToken.None;
        Loading = true;
        try
        {
            // Uses the current Query, Status and cursor; changing either filter starts a refresh
            // that cancels this token.
            var page = await _s.Promotions.ListAsync(Query.Trim() is { Length: > 0 } q ? q : null, Status, _next, token).ConfigureAwait(true);
            if (token.IsCancellationRequested) return;
            var now = _s.ServerNow;
            foreach (var r in page.Rows) Rows.Add(new PromotionListRow(r, now));
            _next = page.Next;
            HasMore = _next is not null;
        }
        catch (OperationCanceledException) { }
        catch (ApiException e) { if (!token.IsCancellationRequested) Error = PromoText.Error(e); }
        finally { if (!token.IsCancellationRequested) Loading = false; }
    }

    [RelayCommand]
    private void New()
    {
        // Below level 2 the command returns without opening the editor.
        if (!CanEdit) return;
        _s.ShowDialog(new PromotionEditorViewModel(_s, this, null));
    }

    [RelayCommand]
    private void Open(PromotionListRow? row)
    {
        // The editor receives the row's underlying PromotionRow; a null row does nothing.
        if (row is not null) _s.ShowDialog(new PromotionEditorViewModel(_s, this, row.R));
    }

    private static readonly (string Id, string Label)[] TabNames =
    [
        ("all", "Todas"), ("active", "Em andamento"), ("scheduled", "Agendadas"), ("paused", "Pausadas"), ("ended", "Encerradas"),
    ];

    /// <summary>
    /// Waits 250 ms before reloading, to batch fast typing.
    /// </summary>
    partial void OnQueryChanged(string value) => _ = RefreshAsync(250);
    partial void OnStatusChanged(string value)
    {
        // Tab selections are updated before the reload starts, so the new tab shows as selected
        // right away.
        foreach (var t in Tabs) t.Refresh();
        _ = RefreshAsync();
    }
}
