using System.Collections.ObjectModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// A conta de uma mesa ou comanda: os itens agrupados, o total e o que falta, e o que se faz
/// nela — lançar, mais/menos uma unidade, cancelar os itens marcados, desconto, taxa de serviço,
/// nome do cliente, transferir itens, juntar e desagrupar contas, vincular a comanda a uma mesa,
/// pré-conta (com a impressão), reabrir e receber. Tudo passa pelo <see cref="TableService"/>
/// do mapa (mesas ou comandas); cada resposta traz a conta inteira, que redesenha a tela.
/// </summary>
public sealed partial class TableAccountViewModel : ObservableObject, IDisposable
{
    private readonly AppServices _s;
    private readonly TablesViewModel _owner;
    private readonly string _id;

    /// <summary>Um id por ação até o servidor aceitar: o reenvio depois de uma falha de rede é deduplicado.</summary>
    private string _requestId = Guid.NewGuid().ToString();

    public TableAccountViewModel(AppServices s, TablesViewModel owner, string accountId)
    {
        _s = s;
        _owner = owner;
        _id = accountId;
        _owner.VersionChanged += OnVersionChanged;
        _ = LoadAsync();
    }

    public TableWords Words => _owner.Words;

    [ObservableProperty] public partial TableAccount? Account { get; private set; }

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(CancelItemsCommand), nameof(ApplyDiscountCommand), nameof(MoveCommand), nameof(CancelAccountCommand))]
    public partial bool Busy { get; private set; }

    [ObservableProperty] public partial string? Error { get; private set; }
    [ObservableProperty] public partial string? Info { get; private set; }

    /// <summary>Os grupos de itens da conta, marcáveis para cancelar, dar desconto ou mexer na taxa.</summary>
    public ObservableCollection<TableGroupRow> Rows { get; } = [];

    /// <summary>Os grupos com saldo aberto, com quanto de cada um transferir.</summary>
    public ObservableCollection<MoveGroupRow> MoveRows { get; } = [];

    // --- o que a tela mostra -------------------------------------------------------------

    public string Title => Account is { } a ? Words.One + " " + a.TableNumber.ToString(CultureInfo.InvariantCulture) : Words.One;
    public string StatusText => Account is { } a ? Tables.StatusLabel(a.Status) : "";
    public string Subtitle => Account is not { } a ? ""
        : string.Join(" · ", new[]
        {
            a.WaiterName,
            TableTile.PeopleText(a.Individual, a.People),
            Tables.Duration(Tables.MinutesSince(a.OpenedAt, _s.ServerNow)),
        }.Where(p => p is { Length: > 0 }));

    public string ItemsText => Money.Brl(Account?.Due.ItemsCents ?? 0);
    public bool HasService => Account?.Due.ServiceCents > 0;
    public string ServiceText => Money.Brl(Account?.Due.ServiceCents ?? 0);
    public bool HasCover => Account?.Due.CoverCents > 0;
    public string CoverText => Money.Brl(Account?.Due.CoverCents ?? 0);
    public bool HasDiscount => Account?.Due.DiscountCents > 0;
    public string DiscountTotalText => "− " + Money.Brl(Account?.Due.DiscountCents ?? 0);
    public bool HasDeposits => Account?.Due.DepositsCents > 0;
    public string DepositsText => "− " + Money.Brl(Account?.Due.DepositsCents ?? 0);
    public bool HasPaid => Account?.PaidCents > 0;
    public string PaidText => Money.Brl(Account?.PaidCents ?? 0);
    public string DueText => Money.Brl(Account?.Due.DueCents ?? 0);
    public bool HasItems => Rows.Count > 0;

    // --- o que a pessoa pode fazer -----------------------------------------------------------

    private bool IsOpen => Account is { } a && TableRequests.AcceptsItems(a.Status);
    public bool CanLaunch => _owner.CanOperate && IsOpen;
    public bool CanPrebill => _owner.CanOperate && IsOpen && Account!.Groups.Count > 0;
    public bool CanReopen => _owner.CanOperate && Account is { } a && Tables.IsActive(a.Status) && !IsOpen;
    public bool CanReceive => _owner.CanOperate && Account is { } a && Tables.IsActive(a.Status) && a.Due.DueCents > 0;
    public bool CanPrint => _s.Printer.Configured && Account is { } a && Tables.IsActive(a.Status);
    public bool CanEdit => _owner.CanOperate && IsOpen;
    public bool CanLink => _owner.CanLink && CanEdit;
    /// <summary>Cancelar itens: gerente do módulo ou a política de cancelar itens.</summary>
    public bool CanCancel => _owner.Level >= 3 || _s.Me?.Allows(_owner.Module + "_cancel_items") == true;
    public bool ShowUnmerge => _owner.CanOperate && TableRequests.ShowUnmerge(Account);
    public IReadOnlyList<TableMergedFrom> MergedFrom => Account?.MergedFrom ?? [];
    public bool ShowFee => CanEdit && Tables.FeeEnabled(Account);

    /// <summary>Uma conta sem nenhum item pode ser encerrada (cancelada) direto.</summary>
    public bool CanCancelAccount => CanEdit && Account is { Groups.Count: 0, PaidCents: 0 };

    // --- leitura ------------------------------------------------------------------------------

    private async Task LoadAsync()
    {
        try { Apply(await _owner.Service.GetAsync(_id).ConfigureAwait(true)); }
        catch (ApiException e) { Error = Words.Error(e); }
    }

    private void OnVersionChanged(object? sender, EventArgs e)
    {
        // Enquanto uma ação está no ar, a resposta dela é que redesenha a conta; fora da tela, nada.
        if (!Busy && ReferenceEquals(_s.Dialog, this)) _ = LoadAsync();
    }

    private void Apply(TableAccount account)
    {
        if (!Tables.IsActive(account.Status))
        {
            // Paga, encerrada ou juntada em outra: a conta sai da tela com o aviso do porquê.
            if (!ReferenceEquals(_s.Dialog, this)) return;
            _s.CloseDialog();
            if (TableRequests.ClosedNotice(account, _owner.IsTabs) is { } notice) _s.ShowNotice(notice);
            return;
        }
        var editing = CustomerNameEditing;
        Account = account;
        var marked = Rows.Where(r => r.Selected).Select(r => r.Key).ToHashSet(StringComparer.Ordinal);
        Rows.Clear();
        foreach (var g in account.Groups)
        {
            var row = new TableGroupRow(g, account.Launches, SelectionChanged, CanLaunch, CanEdit && CanCancel, _owner.IsTabs);
            // A marcação continua pelo grupo; um grupo que não dá mais para marcar a perde.
            if (marked.Contains(g.Key) && row.Cancellable) row.Selected = true;
            Rows.Add(row);
        }
        MoveRows.Clear();
        foreach (var g in account.Groups.Where(TableCancel.Cancellable))
            MoveRows.Add(new MoveGroupRow(g, MoveCommand.NotifyCanExecuteChanged));
        if (!editing) CustomerName = account.CustomerName ?? "";
        // Tudo o que se lê da conta muda junto.
        OnPropertyChanged(string.Empty);
        SelectionChanged();
        // Transferir e encerrar dependem da conta e das linhas novas.
        MoveCommand.NotifyCanExecuteChanged();
        CancelAccountCommand.NotifyCanExecuteChanged();
    }

    // --- seleção ----------------------------------------------------------------------------

    private IReadOnlyList<TableGroup> Selected => Rows.Where(r => r.Selected).Select(r => r.G).ToList();
    public bool HasSelection => Rows.Any(r => r.Selected);

    /// <summary>"Selecionar todas": true, false ou nulo (algumas).</summary>
    public bool? AllSelected => TableRequests.AllState(Rows.Where(r => r.Cancellable).Select(r => r.Selected));

    [RelayCommand]
    private void SelectAll()
    {
        var next = TableRequests.NextAll(AllSelected);
        foreach (var r in Rows.Where(r => r.Cancellable)) r.Selected = next;
    }

    private void SelectionChanged()
    {
        CancelAsking = false;
        OnPropertyChanged(nameof(HasSelection));
        OnPropertyChanged(nameof(AllSelected));
        OnPropertyChanged(nameof(FeeText));
        OnPropertyChanged(nameof(DiscountHint));
        CancelItemsCommand.NotifyCanExecuteChanged();
        ApplyDiscountCommand.NotifyCanExecuteChanged();
    }

    // --- uma ação na conta -------------------------------------------------------------------

    /// <summary>Roda uma chamada que devolve a conta atualizada; o mapa também se atualiza.</summary>
    private async Task<bool> RunAsync(Func<Task<TableAccount>> call, string? done = null)
    {
        if (Busy || Account is null) return false;
        Busy = true;
        Error = null;
        Info = null;
        try
        {
            var account = await call().ConfigureAwait(true);
            _requestId = Guid.NewGuid().ToString();
            Info = done;
            Busy = false;
            Apply(account);
            _ = _owner.RefreshAsync(true);
            return true;
        }
        catch (ApiException e)
        {
            Error = Words.Error(e, Account.TableNumber);
            // A conta mudou em outro aparelho: a tela volta a mostrar o que vale.
            if (e.Code is "version_conflict" or "quantity_unavailable" or "not_found") _ = LoadAsync();
            return false;
        }
        finally { Busy = false; }
    }

    /// <summary>Lançar itens: o lançador da conta (ou o garçom, quando exigido).</summary>
    [RelayCommand]
    private void Launch()
    {
        if (CanLaunch) _owner.LaunchOn(Account!);
    }

    /// <summary>Mais uma unidade do grupo; um grupo composto ou fracionado vai para o lançador.</summary>
    [RelayCommand]
    private async Task PlusAsync(TableGroupRow? row)
    {
        if (row is null || !row.CanPlus || Account is not { } a) return;
        if (TableQuantity.Plus(a.Launches, row.G) is not { } item)
        {
            _owner.LaunchOn(a);
            return;
        }
        await RunAsync(() => _owner.Service.LaunchAsync(a.Id, new TableLaunchInput(_requestId, [item]))).ConfigureAwait(true);
    }

    /// <summary>Uma unidade a menos: o cancelamento de uma unidade do grupo.</summary>
    [RelayCommand]
    private async Task MinusAsync(TableGroupRow? row)
    {
        if (row is null || !row.CanMinus || Account is not { } a) return;
        var items = TableQuantity.Minus(a.Launches, row.Key);
        await RunAsync(() => CancelEachAsync(a.Id, items, TableQuantity.AdjustReason)).ConfigureAwait(true);
    }

    /// <summary>Cancela item a item, na ordem do plano; a última resposta é a conta final.</summary>
    private async Task<TableAccount> CancelEachAsync(string id, IReadOnlyList<TableMoveItem> items, string reason)
    {
        var account = Account!;
        foreach (var item in items)
            account = await _owner.Service.CancelItemAsync(id, item.ItemId, item.Quantity, reason).ConfigureAwait(true);
        return account;
    }

    // --- cancelar os itens marcados ----------------------------------------------------------

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(CancelItemsCommand), nameof(CancelAccountCommand))]
    public partial string CancelReason { get; set; } = "";

    /// <summary>A pergunta de confirmação está à vista; o segundo toque cancela.</summary>
    [ObservableProperty] public partial bool CancelAsking { get; private set; }

    public string CancelQuestion => TableCancel.Question(Selected.Sum(g => TableCancel.Count(g.OpenQty)));

    private bool CanCancelItems() => !Busy && CanEdit && CanCancel && HasSelection && CancelReason.Trim().Length >= 3;

    [RelayCommand(CanExecute = nameof(CanCancelItems))]
    private async Task CancelItemsAsync()
    {
        if (Account is not { } a) return;
        if (!CancelAsking)
        {
            CancelAsking = true;
            OnPropertyChanged(nameof(CancelQuestion));
            return;
        }
        CancelAsking = false;
        var plan = TableCancel.Plan(a.Launches, Selected.ToDictionary(g => g.Key, _ => (double?)null, StringComparer.Ordinal));
        var reason = CancelReason.Trim();
        if (await RunAsync(() => CancelEachAsync(a.Id, plan, reason), "Itens cancelados.").ConfigureAwait(true))
            CancelReason = "";
    }

    [RelayCommand]
    private void KeepItems() => CancelAsking = false;

    private bool CanCancelWholeAccount() => !Busy && CanCancelAccount && CancelReason.Trim().Length >= 3;

    /// <summary>Encerra a conta aberta por engano (sem itens).</summary>
    [RelayCommand(CanExecute = nameof(CanCancelWholeAccount))]
    private async Task CancelAccountAsync()
    {
        if (Account is not { } a) return;
        await RunAsync(() => _owner.Service.CancelAsync(a.Id, CancelReason.Trim())).ConfigureAwait(true);
    }

    // --- desconto nos itens ------------------------------------------------------------------

    [ObservableProperty, NotifyPropertyChangedFor(nameof(DiscountHint)), NotifyCanExecuteChangedFor(nameof(ApplyDiscountCommand))]
    public partial string DiscountValue { get; set; } = "";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(DiscountHint)), NotifyCanExecuteChangedFor(nameof(ApplyDiscountCommand))]
    public partial bool DiscountPercent { get; set; } = true;

    partial void OnDiscountValueChanged(string value)
    {
        if (DiscountPercent) return;
        var masked = Money.MaskMoney(value);
        if (masked != value) DiscountValue = masked;
    }

    partial void OnDiscountPercentChanged(bool value) => DiscountValue = "";

    /// <summary>Os itens que o desconto toca: os marcados, ou a conta toda sem marcação.</summary>
    private IReadOnlyList<TableLaunch> DiscountLaunches(out bool paidSkipped) =>
        TableDiscount.Launches(Account?.Launches ?? [], Selected, out paidSkipped);

    public string DiscountHint
    {
        get
        {
            var chosen = DiscountLaunches(out var paidSkipped);
            return TableDiscount.Hint(chosen, DiscountPercent, TableDiscount.Value(DiscountValue, DiscountPercent), paidSkipped);
        }
    }

    public bool CanDiscount => CanEdit && (_s.Me?.Policies.GetValueOrDefault("max_discount_pct") ?? 0) > 0;

    private bool CanApplyDiscount() => !Busy && CanDiscount
        && TableDiscount.Value(DiscountValue, DiscountPercent) is not null && DiscountLaunches(out _).Count > 0;

    [RelayCommand(CanExecute = nameof(CanApplyDiscount))]
    private async Task ApplyDiscountAsync()
    {
        if (Account is not { } a || TableDiscount.Value(DiscountValue, DiscountPercent) is not { } value) return;
        var ids = DiscountLaunches(out _).Select(l => l.Id).ToList();
        var mode = DiscountPercent ? TableDiscount.Percent : TableDiscount.Amount;
        if (await RunAsync(() => _owner.Service.DiscountItemsAsync(a.Id, new TableItemDiscountInput(ids, mode, value, _requestId)),
                "Desconto aplicado.").ConfigureAwait(true))
            DiscountValue = "";
    }

    /// <summary>Tira o desconto dos itens que já têm.</summary>
    [RelayCommand]
    private async Task ClearDiscountAsync()
    {
        if (Account is not { } a) return;
        var ids = TableDiscount.WithDiscount(a.Launches).Select(l => l.Id).ToList();
        if (ids.Count == 0) return;
        await RunAsync(() => _owner.Service.DiscountItemsAsync(a.Id, new TableItemDiscountInput(ids, TableDiscount.Amount, 0, _requestId)),
            "Desconto retirado.").ConfigureAwait(true);
    }

    // --- taxa de serviço ---------------------------------------------------------------------

    public string FeeText => TableRequests.FeeActionText(HasSelection, TableRequests.FeeIncludeSelected(Selected),
        Account?.ServiceEnabled == true);

    /// <summary>Com itens marcados, inclui ou retira a taxa deles; sem marcação, da conta inteira.</summary>
    [RelayCommand]
    private async Task ToggleFeeAsync()
    {
        if (Account is not { } a || !ShowFee) return;
        var selected = Selected;
        if (selected.Count == 0)
        {
            await RunAsync(() => _owner.Service.PatchAsync(a.Id, new TablePatchInput(ServiceEnabled: !a.ServiceEnabled))).ConfigureAwait(true);
            return;
        }
        var ids = TableRequests.FeeItemIds(a.Launches, selected);
        if (ids.Count == 0) { Error = "Os itens marcados já foram pagos: a taxa deles não muda mais."; return; }
        await RunAsync(() => _owner.Service.ItemsServiceAsync(a.Id, ids, TableRequests.FeeIncludeSelected(selected))).ConfigureAwait(true);
    }

    // --- nome do cliente ----------------------------------------------------------------------

    [ObservableProperty] public partial string CustomerName { get; set; } = "";

    /// <summary>Enquanto o campo é editado, uma atualização da conta não apaga o que se digita.</summary>
    public bool CustomerNameEditing => Account is { } a && Tables.CustomerNameChanged(a.CustomerName ?? "", CustomerName);

    [RelayCommand]
    private async Task SaveCustomerNameAsync()
    {
        if (Account is not { } a || !CanEdit || !CustomerNameEditing) return;
        var name = Tables.CustomerNameBody(CustomerName);
        await RunAsync(() => _owner.Service.SetCustomerNameAsync(a.Id, name.Length == 0 ? null : name)).ConfigureAwait(true);
    }

    // --- transferir itens ---------------------------------------------------------------------

    /// <summary>O número da conta de destino.</summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(MoveCommand))]
    public partial string MoveTarget { get; set; } = "";

    private bool CanMove() => !Busy && CanEdit && MoveTarget.Trim().Length > 0 && MoveRows.Any(r => r.Quantity > 0);

    [RelayCommand(CanExecute = nameof(CanMove))]
    private async Task MoveAsync()
    {
        if (Account is not { } a) return;
        var target = TableRequests.TransferTo(MoveTarget, _owner.Accounts, a.Id, _owner.Sequential);
        if (TableRequests.TransferProblem(Words, target) is { } problem) { Error = problem; return; }
        var items = TableCancel.Plan(a.Launches,
            MoveRows.Where(r => r.Quantity > 0).ToDictionary(r => r.G.Key, r => (double?)r.Quantity, StringComparer.Ordinal));
        var done = Words.W("Itens transferidos para a mesa ") + target.Number.ToString(CultureInfo.InvariantCulture) + ".";
        var moved = target.Kind == TransferTargetKind.Existing
            ? await RunAsync(() => _owner.Service.MoveItemsAsync(a.Id, target.AccountId!, items), done).ConfigureAwait(true)
            : await RunAsync(() => _owner.Service.MoveItemsToNewAsync(a.Id, new TableNewAccountInput(TableNumber: target.Number), items), done)
                .ConfigureAwait(true);
        if (moved) MoveTarget = "";
    }

    // --- juntar, desagrupar e vincular --------------------------------------------------------

    /// <summary>Os números das contas a juntar nesta (ex.: "12 15").</summary>
    [ObservableProperty] public partial string MergeNumbers { get; set; } = "";

    [RelayCommand]
    private async Task MergeAsync()
    {
        if (Account is not { } a || !CanEdit) return;
        var (existing, free) = Tables.ResolveNumbers(MergeNumbers, _owner.Accounts, a.Id);
        if (free.Count > 0) { Error = Words.W("Não está aberta: mesa ") + string.Join(", ", free) + "."; return; }
        if (existing.Count == 0) { Error = Words.W("Digite o número das mesas a juntar nesta."); return; }
        if (await RunAsync(() => _owner.Service.MergeManyAsync(a.Id, existing.Select(x => x.Id).ToList()),
                Words.W("Mesas juntadas.")).ConfigureAwait(true))
            MergeNumbers = "";
    }

    [RelayCommand]
    private async Task UnmergeAsync(TableMergedFrom? from)
    {
        if (Account is not { } a || from is null) return;
        if (TableRequests.UnmergeBlocked(a, _owner.IsTabs) is { } blocked) { Error = blocked; return; }
        await RunAsync(() => _owner.Service.UnmergeAsync(a.Id, from.AccountId), TableRequests.UnmergeText(from, _owner.IsTabs) + ": feito.")
            .ConfigureAwait(true);
    }

    /// <summary>O número da mesa a que a comanda fica vinculada.</summary>
    [ObservableProperty] public partial string LinkTable { get; set; } = "";

    [RelayCommand]
    private async Task LinkAsync()
    {
        if (Account is not { } a || !CanLink) return;
        if (TableRequests.LinkNumber(LinkTable) is not { } n) { Error = "Digite o número da mesa (1 a 9999)."; return; }
        if (await RunAsync(() => _owner.Service.LinkNumberAsync(a.Id, n)).ConfigureAwait(true)) LinkTable = "";
    }

    // --- pré-conta, reabrir, receber ----------------------------------------------------------

    /// <summary>Fecha para pagamento (bloqueia lançamentos) e imprime a pré-conta.</summary>
    [RelayCommand]
    private async Task PrebillAsync()
    {
        if (!CanPrebill) return;
        if (await RunAsync(() => _owner.Service.StatusAsync(_id, "prebill")).ConfigureAwait(true) && CanPrint)
            await PrintAsync().ConfigureAwait(true);
    }

    [RelayCommand]
    private async Task ReopenAsync()
    {
        if (CanReopen) await RunAsync(() => _owner.Service.StatusAsync(_id, "unlock")).ConfigureAwait(true);
    }

    /// <summary>Imprime a pré-conta (a conferência do cliente).</summary>
    [RelayCommand]
    private async Task PrintAsync()
    {
        if (Account is not { } a || !CanPrint) return;
        Info = "Imprimindo…";
        Info = await _s.Printer.PrintPrebillAsync(a, _s.Me?.Company, _owner.IsTabs).ConfigureAwait(true) ?? "Pré-conta impressa.";
    }

    [RelayCommand]
    private void Receive()
    {
        if (CanReceive && !Busy) _s.ShowDialog(new TableReceiveViewModel(_s, _owner, Account!));
    }

    [RelayCommand]
    private void Close()
    {
        if (!Busy) _s.CloseDialog();
    }

    public void Dispose() => _owner.VersionChanged -= OnVersionChanged;
}
