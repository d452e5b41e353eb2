using System.Collections.ObjectModel;
using System.Globalization;
using System.Media;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Core.Kitchen;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>Tela de Cozinha: pedidos na tela do cozinheiro. Consulta o servidor a
/// cada 2,5 segundos com a versão da última resposta e só vem o que mudou.
/// Tempo e cor do cartão seguem o relógio do servidor do tenant (a diferença vem
/// em cada resposta): se o PC da cozinha está com o horário fora do lugar o tempo
/// não pode estourar nem adiantar.</summary>
public sealed partial class KitchenViewModel : ObservableObject, IActivatable, IDisposable
{
    /// <summary>Zoom do quadro (escolha de quem opera, como o som de novo pedido):
    /// preferência local, não do tenant.</summary>
    private static readonly double[] Zooms = [1, 1.15, 1.3, 1.5, 1.75];

    /// <summary>Quais setores aparecem nesta tela: preferência local, como zoom e som.</summary>
    private const string SectorsKey = "kitchen_screen_sectors";

    private const string SoundKey = "kitchen_sound";
    private const string ZoomKey = "kitchen_zoom";

    private readonly AppServices _s;
    private readonly DispatcherTimer _poll = new() { Interval = TimeSpan.FromSeconds(2.5) };
    private readonly DispatcherTimer _clock = new() { Interval = TimeSpan.FromSeconds(1) };
    private readonly Dictionary<string, KitchenCard> _byId = new(StringComparer.Ordinal);
    private long? _version;
    private bool _loading;
    private int _sectorGen;
    private bool _loadedOnce;
    private bool _sectorsLoaded;
    private TimeSpan _skew;
    private int _warnPct = KitchenConst.WarnPctDefault;

    /// <summary>A última ação (pedido finalizado ou item) para o Desfazer. Os
    /// filtros de setor entram junto para poder refazer a consulta exata.</summary>
    private (string Kind, string Id, string? ItemId, IReadOnlyList<string>? Sectors)? _last;

    /// <summary>Montando o painel de setores: não refaz a consulta a cada chip.</summary>
    private bool _restoring;

    public KitchenViewModel(AppServices s)
    {
        _s = s;
        _poll.Tick += (_, _) => _ = RefreshAsync();
        _clock.Tick += (_, _) => TickCards();
        Sound = s.Store.Get(SoundKey) != "0";
        // Só zoom da lista: valor salvo fora dela reabre no 115%.
        Zoom = double.TryParse(s.Store.Get(ZoomKey), NumberStyles.Float,
            CultureInfo.InvariantCulture, out var z) && Zooms.Contains(z) ? z : Zooms[1];
    }

    /// <summary>Null quando não há janela principal.</summary>
    public ShellViewModel? Shell { get; init; }

    public ObservableCollection<KitchenCard> Cards { get; } = [];
    public ObservableCollection<KitchenSectorChip> SectorChips { get; } = [];
    public ObservableCollection<KitchenRecentRow> Recent { get; } = [];

    /// <summary>Mensagem de erro da última operação. Null quando tudo certo.</summary>
    [ObservableProperty]
    public partial string? Error { get; private set; }

    /// <summary>Aviso da impressora da cozinha (texto de `KitchenPrinterAlerts`).
    /// Null quando tudo certo.</summary>
    [ObservableProperty]
    public partial string? PrinterAlert { get; private set; }

    /// <summary>Já veio a primeira resposta do servidor (com ou sem erro).</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Empty))]
    public partial bool Loaded { get; private set; }

    /// <summary>Colunas do quadro: <see cref="BoardWidth"/> calcula este número.</summary>
    [ObservableProperty] private int _columns = 4;

    /// <summary>Zoom em etapas (a lista <see cref="Zooms"/>): a tela inteira cresce
    /// junto, ícones e número.</summary>
    [ObservableProperty]
    public partial double Zoom { get; private set; }

    /// <summary>Som quando chega pedido novo ou um pedido já na tela ganha item ou
    /// cancelamento: preferência local.</summary>
    [ObservableProperty]
    public partial bool Sound { get; private set; }

    /// <summary>Lista de pedidos finalizados recentes, que podem ser reabertos.</summary>
    [ObservableProperty]
    public partial bool ShowRecent { get; private set; }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(UndoCommand))]
    public partial bool CanUndo { get; private set; }

    /// <summary>Cozinha vazia só conta depois da primeira resposta: antes é "carregando".</summary>
    public bool Empty => Loaded && Cards.Count == 0;

    /// <summary>Setores marcados, na ordem da tela; vazio mostra todos.</summary>
    public IReadOnlyList<string> ScreenSectors => SectorChips.Where(c => c.Selected)
        .Select(c => c.Id).ToList();

    /// <summary>Os setores escolhidos (• entre os nomes) ou "Todos os setores"
    /// quando nenhum está marcado.</summary>
    public string SectorsText => ScreenSectors.Count == 0
        ? "Todos os setores"
        : string.Join(" · ", SectorChips.Where(c => c.Selected).Select(c => c.Name));

    /// <summary>"Reimprimir pedido" (<see cref="ReprintAsync"/>): nível 2 na permissão da cozinha.</summary>
    public bool CanReprint => (_s.Me?.Level("kitchen") ?? 0) >= 2;

    private string SectorName(string? id) =>
        SectorChips.FirstOrDefault(c => c.Id == id)?.Name ?? "";

    /// <summary>
    /// The sector label on cards is shown only when more than one sector could appear: exactly one
    /// chip selected hides it, and so does having a single sector.
    /// </summary>
    private bool ShowSector => ScreenSectors.Count != 1 && SectorChips.Count > 1;

    /// <summary>Do relógio do tenant, não do PC da cozinha.</summary>
    private DateTimeOffset Now => DateTimeOffset.UtcNow + _skew;

    public void Activated()
    {
        // Ressincroniza do zero: enquanto esta tela ficou fechada a versão guardada
        // virava "não mudou nada" mesmo com pedido novo depois.
        _version = null;
        _poll.Start();
        _clock.Start();
        _ = StartAsync();
    }

    public void ViewLoaded()
    {
        // Covers a view loaded while the kitchen route is already current but the timers never
        // started. The IsEnabled check avoids a second activation.
        if (Shell is { Current: Route.Kitchen } && !_poll.IsEnabled) Activated();
    }

    public void Deactivated()
    {
        _poll.Stop();
        _clock.Stop();
    }

    public void Dispose() => Deactivated();

    /// <summary>Ordem certa na partida: painel de setores antes do primeiro
    /// pedido, senão o primeiro quadro sai misturado com tudo e some ao montar.</summary>
    private async Task StartAsync()
    {
        // Sectors are loaded only once per instance. Later activations reuse the chips and just
        // poll.
        if (!_sectorsLoaded) await LoadSectorsAsync().ConfigureAwait(true);
        await RefreshAsync().ConfigureAwait(true);
    }

    private async Task LoadSectorsAsync()
    {
        try
        {
            var all = await _s.Kitchen.SectorsAsync().ConfigureAwait(true);
            // Saved ids that no longer match an active sector are simply ignored, because only
            // sectors returned by the server get a chip.
            var saved = (_s.Store.Get(SectorsKey) ?? "")
                .Split(',', StringSplitOptions.RemoveEmptyEntries).ToHashSet(StringComparer.Ordinal);
            // Suppresses OnSectorsChanged while chips are built with their saved state. Otherwise
            // each chip would save the setting again and start a new query.
            _restoring = true;
            SectorChips.Clear();
            foreach (var s in all.Where(x => x.Active).OrderBy(x => x.Position)
                         .ThenBy(x => x.Name, StringComparer.CurrentCulture))
                SectorChips.Add(new KitchenSectorChip(s, saved.Contains(s.Id), OnSectorsChanged));
            _restoring = false;
            _sectorsLoaded = true;
            OnPropertyChanged(nameof(SectorsText));
        }
        catch (ApiException ex)
        {
            // Also reset here so a failed load does not leave later chip toggles ignored forever.
            // _sectorsLoaded stays false, so the next activation tries again.
            _restoring = false;
            Error = ex.Message;
        }
    }

    /// <summary>Mudou o painel: lembra a escolha e refaz a consulta do zero.</summary>
    private void OnSectorsChanged()
    {
        if (_restoring) return;
        _s.Store.Set((SectorsKey, string.Join(',', ScreenSectors)));
        OnPropertyChanged(nameof(SectorsText));
        // A different sector filter makes the old version and cards invalid. Clearing everything
        // and resetting _loadedOnce rebuilds the board without flashing it.
        _version = null;
        _sectorGen++;
        _byId.Clear();
        _loadedOnce = false;
        Cards.Clear();
        _ = RefreshAsync();
    }

    [RelayCommand]
    private void AllSectors()
    {
        // Clears all chips silently, then saves and queries a single time.
        _restoring = true;
        foreach (var c in SectorChips)
        {
            c.Selected = false;
        }
        _restoring = false;
        OnSectorsChanged();
    }

    /// <summary>Uma consulta ao servidor: sem mudança o quadro fica como está;
    /// cortou a rede e a grade para na última resposta, só mostrando o aviso.</summary>
    public async Task RefreshAsync()
    {
        // Polls that fire while a request is still running are dropped here rather than queued.
        // This keeps two responses from applying out of order or overwriting the version with a
        // stale one.
        if (_loading) return;
        _loading = true;
        var gen = _sectorGen;
        try
        {
            var board = await _s.Kitchen.BoardAsync(ScreenSectors, _version).ConfigureAwait(true);
            if (gen != _sectorGen) return;
            // Recomputed on every response, so a kitchen PC clock that drifts or jumps is
            // corrected within one poll. Example: server at 12:00:10 and PC at 12:00:00 gives a
            // skew of +10 s, and Now moves ahead by that amount.
            _skew = board.ServerTime - DateTimeOffset.UtcNow;
            _warnPct = board.Settings.WarnPct;
            if (!board.NotModified) Apply(board.Orders, board.Full);
            // Só sobrescreve quando a resposta trouxer o campo.
            if (board.PrinterAlerts is { } alerts)
                PrinterAlert = KitchenPrinterAlerts.Text(alerts);
            _version = board.Version;
            Error = null;
        }
        catch (ApiException ex)
        {
            // Clearing the version makes the next successful poll a full resync. Orders that
            // changed during the outage are then not lost behind a "not modified".
            _version = null; // na volta tem que vir tudo de novo de toda forma
            Error = ex.Offline
                ? "Sem conexão com o servidor. Os pedidos voltam sozinhos quando a conexão voltar."
                : ex.Message;
        }
        finally
        {
            _loading = false;
            // Set in finally so the "loading" state ends even when the first response is an error.
            // Empty only becomes true after this.
            Loaded = true;
            OnPropertyChanged(nameof(Empty));
            if (gen != _sectorGen) _ = RefreshAsync();
        }
    }

    private void Apply(IReadOnlyList<KitchenOrder> orders, bool full)
    {
        var alert = false;
        var seen = new HashSet<string>(StringComparer.Ordinal);
        foreach (var order in orders)
        {
            seen.Add(order.Id);
            if (!order.Active) { Remove(order.Id); continue; }
            if (_byId.TryGetValue(order.Id, out var card))
            {
                // Sum of canceled quantities before the update. The flash only fires when this
                // total grows, not when it stays the same or falls.
                var canceledBefore = card.Order.Items.Sum(i => i.CanceledQty);
                // Taken before Update replaces card.Order. After Update, both counts would compare
                // the new order with itself.
                var hadMore = order.Items.Count > card.Order.Items.Count;
                card.Update(order, SectorName, ShowSector);
                // The first load after a resync only fills the board. Without this check every
                // existing order would flash and beep on startup or after a sector change.
                if (!_loadedOnce) continue;
                // Pisca quando o pedido ganhou item ou teve mais cancelamento.
                if (order.Items.Sum(i => i.CanceledQty) > canceledBefore || hadMore) Flash(card, ref alert);
            }
            else
            {
                card = new KitchenCard(order, SectorName, ShowSector);
                card.Tick(Now, _warnPct);
                _byId[order.Id] = card;
                Insert(card);
                if (_loadedOnce) Flash(card, ref alert);
            }
        }
        // Resposta completa: o pedido que não veio mais sai do quadro.
        if (full)
            foreach (var id in _byId.Keys.Where(id => !seen.Contains(id)).ToList()) Remove(id);
        // Any Apply call ends the silent first load, even one with no orders. Later arrivals will
        // flash.
        _loadedOnce = true;
        // At most one sound per response, however many cards flashed.
        if (alert && Sound) SystemSounds.Asterisk.Play();
        OnPropertyChanged(nameof(Empty));
    }

    /// <summary>Pisca o cartão por 6 segundos e marca que o som deve tocar.</summary>
    private static void Flash(KitchenCard card, ref bool alert)
    {
        alert = true;
        card.Flash = true;
        var t = new DispatcherTimer { Interval = TimeSpan.FromSeconds(6) };
        // Each flash gets its own one-shot timer. A card that flashes again within 6 s is turned
        // off by the earlier timer.
        t.Tick += (_, _) => { t.Stop(); card.Flash = false; };
        t.Start();
    }

    /// <summary>Ordem: o pedido mais antigo primeiro (<c>CreatedAt</c>), empate pelo Id.</summary>
    private void Insert(KitchenCard card)
    {
        var i = 0;
        // A linear scan keeps Cards sorted without resorting the whole collection. Ties on
        // CreatedAt use ordinal Id, so the order is stable between polls.
        while (i < Cards.Count
            && (Cards[i].CreatedAt < card.CreatedAt
                || (Cards[i].CreatedAt == card.CreatedAt
                    && string.CompareOrdinal(Cards[i].Id, card.Id) < 0)))
            i++;
        Cards.Insert(i, card);
    }

    private void Remove(string id)
    {
        if (!_byId.Remove(id, out var card)) return;
        Cards.Remove(card);
    }

    /// <summary>A cada segundo o tempo e a cor dos cartões são recalculados.</summary>
    private void TickCards()
    {
        var now = Now;
        foreach (var c in Cards) c.Tick(now, _warnPct);
    }

    /// <summary>Aplica o pedido que volta de uma ação, só com os itens dos setores
    /// da tela: some do quadro quando não sobra item pendente.</summary>
    private void ApplyAction(KitchenOrder order)
    {
        var sectors = ScreenSectors;
        var shown = sectors.Count == 0
            ? order.Items
            : order.Items.Where(i => sectors.Contains(i.SectorId)).ToList();
        // Active is recomputed from the filtered items only. An order counts as done on this
        // screen when every item of its sectors has ReadyAt set, even if other sectors are still
        // pending.
        var visible = order with { Items = shown, Active = shown.Any(i => i.ReadyAt is null) };
        // The action touched no item of this screen's sectors, so the board is left alone.
        if (shown.Count == 0) return;
        if (!visible.Active) { Remove(visible.Id); }
        else if (_byId.TryGetValue(visible.Id, out var card)) card.Update(visible, SectorName, ShowSector);
        else
        {
            card = new KitchenCard(visible, SectorName, ShowSector);
            card.Tick(Now, _warnPct);
            _byId[visible.Id] = card;
            Insert(card);
        }
        OnPropertyChanged(nameof(Empty));
    }

    [RelayCommand]
    private async Task DoneAsync(KitchenCard card)
    {
        if (card is null) return;
        // The API gets null for "all sectors" instead of an empty list. The same rule is used in
        // Reopen and Reprint.
        var sectors = ScreenSectors.Count == 0 ? null : ScreenSectors;
        try
        {
            var order = await _s.Kitchen.DoneAsync(card.Id, sectors).ConfigureAwait(true);
            // Stored only after the server accepts the action, with the sectors in force at that
            // moment. Undo reopens exactly what was closed, even if the chips change later.
            _last = ("order", card.Id, null, sectors);
            CanUndo = true;
            ApplyAction(order);
            Error = null;
        }
        catch (ApiException ex)
        {
            Error = ex.Message;
        }
    }

    /// <summary>Toque num item (a dica da linha): pendente ou cancelado fica pronto (visto); pronto volta a pendente.</summary>
    [RelayCommand]
    private async Task ItemAsync(KitchenItemRow row)
    {
        if (row is null || Cards.FirstOrDefault(c => c.Items.Contains(row)) is not { } card) return;
        try
        {
            var order = row.IsReady
                ? await _s.Kitchen.UndoAsync(card.Id, row.Id).ConfigureAwait(true)
                : await _s.Kitchen.ReadyAsync(card.Id, row.Id).ConfigureAwait(true);
            _last = row.IsReady ? null : ("item", card.Id, row.Id, null);
            CanUndo = _last is not null;
            ApplyAction(order);
            Error = null;
        }
        catch (ApiException ex)
        {
            Error = ex.Message;
        }
    }

    /// <summary>Desfaz a última ação: o item volta a pendente ou o pedido reabre.</summary>
    [RelayCommand(CanExecute = nameof(CanUndo))]
    private async Task UndoAsync()
    {
        if (_last is not { } last) return;
        try
        {
            var order = last.Kind == "item"
                ? await _s.Kitchen.UndoAsync(last.Id, last.ItemId!).ConfigureAwait(true)
                : await _s.Kitchen.ReopenAsync(last.Id, last.Sectors).ConfigureAwait(true);
            // Undo works once: a successful undo clears the slot and disables the command.
            _last = null;
            CanUndo = false;
            ApplyAction(order);
            Error = null;
        }
        catch (ApiException ex)
        {
            Error = ex.Message;
        }
    }

    /// <summary>Abre ou fecha a lista de recentes; ao abrir, busca os últimos 20.</summary>
    [RelayCommand]
    private async Task ToggleRecentAsync()
    {
        ShowRecent = !ShowRecent;
        if (!ShowRecent) return;
        try
        {
            var recent = await _s.Kitchen.RecentAsync(ScreenSectors, 20).ConfigureAwait(true);
            Recent.Clear();
            foreach (var o in recent.Orders) Recent.Add(new KitchenRecentRow(o));
        }
        catch (ApiException ex)
        {
            Error = ex.Message;
        }
    }

    [RelayCommand]
    private async Task ReopenAsync(KitchenRecentRow? row)
    {
        if (row is null) return;
        try
        {
            var order = await _s.Kitchen.ReopenAsync(
                row.Order.Id, ScreenSectors.Count == 0 ? null : ScreenSectors).ConfigureAwait(true);
            Recent.Remove(row);
            ApplyAction(order);
            // The list closes on its own once the last recent order has been reopened.
            if (Recent.Count == 0) ShowRecent = false;
        }
        catch (ApiException ex)
        {
            Error = ex.Message;
        }
    }

    /// <summary>"Reimprimir pedido": envia o pedido de novo para as impressoras dos
    /// setores da tela e acorda a fila de impressão da cozinha.</summary>
    [RelayCommand]
    private async Task ReprintAsync(KitchenCard? card)
    {
        if (card is null || !CanReprint) return;
        try
        {
            var result = await _s.Kitchen.ReprintAsync(
                card.Id, ScreenSectors.Count == 0 ? null : ScreenSectors).ConfigureAwait(true);
            _s.ShowNotice(result.Jobs == 0
                ? "Nenhuma impressora ligada aos setores deste pedido."
                : "Pedido " + card.Number + " enviado para reimprimir.");
            // Kick is called even when zero jobs were created.
            _s.KitchenPrint.Kick(false);
        }
        catch (ApiException ex)
        {
            Error = ex.Message;
        }
    }

    [RelayCommand]
    private void ToggleSound()
    {
        Sound = !Sound;
        // Sound on removes the saved key (null). Only "0" means off, which matches the != "0"
        // check when loading.
        _s.Store.Set((SoundKey, Sound ? null : "0"));
    }

    /// <summary>Largura real do quadro (a view informa): um cartão mede
    /// <c>300 × Zoom</c> px, daí sai <see cref="Columns"/> (de 1 a 8).</summary>
    public double BoardWidth
    {
        get => _boardWidth;
        set
        {
            _boardWidth = value;
            // Width 0, before layout, keeps the current column count. Example: 1400 px at zoom
            // 1.15 gives 1400 / 345 = 4.05, which is 4 columns.
            if (value > 0) Columns = Math.Clamp((int)(value / (300 * Zoom)), 1, 8);
        }
    }

    [RelayCommand]
    private void ZoomIn()
        => SetZoom(Zooms.FirstOrDefault(z => z > Zoom + 0.01, Zooms[^1]));

    [RelayCommand]
    private void ZoomOut()
        => SetZoom(Zooms.LastOrDefault(z => z < Zoom - 0.01, Zooms[0]));

    private double _boardWidth;

    private void SetZoom(double z)
    {
        Zoom = z;
        // Rerunning the setter recalculates columns for the new zoom at the same width.
        BoardWidth = _boardWidth; // recalcula quantas colunas cabem nesta mesma largura
        _s.Store.Set((ZoomKey, z.ToString(CultureInfo.InvariantCulture)));
    }

    [RelayCommand]
    private void ToggleFullScreen() => Shell?.ToggleFullScreen();
}
