namespace Belbeza.Desktop.ViewModels;

using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

/// <summary>
/// Conta de uma mesa: conferir o total, aplicar desconto, cobrar o couvert e fechar o pagamento — tudo junto, como na finalização do balcão.
/// </summary>
public sealed partial class TableReceiveViewModel : ObservableObject, IDisposable, IDialogAnchor
{
    private readonly AppServices _s;
    private readonly TablesViewModel _owner;
    internal const string ChangedText = "A conta foi atualizada e o valor mudou. Confira e confirme de novo.";
    string _requestId = Guid.NewGuid().ToString();
    long _nextKey = 1;

    public TableReceiveViewModel(AppServices s, TablesViewModel owner, TableAccount account)
    {
        _s = s;
        _owner = owner;
        Account = account;
        Nfce = new NfceStatusViewModel(s);
        MethodIds = [.. PaymentMethods.All.Where(m => m != "credit"),
            .. _s.CompanyPayMethods.Where(m => m.Active && m.Base != "credit").Select(m => PosViewModel.CompanyChip(m.Id))];
        Tabs =
        [
            new ChipOption("all", "Tudo", () => Tab, v => Tab = v),
            new ChipOption("items", "Por itens", () => Tab, v => Tab = v),
            new ChipOption("amount", "Por valor", () => Tab, v => Tab = v),
            new ChipOption("split", "Dividir igual", () => Tab, v => Tab = v),
        ];
        foreach (var g in account.Groups.Where(g => g.OpenQty > 1e-9))
            ItemRows.Add(new ReceiveGroupRow(g, Recompute));
        Payment = Payments.Initial(Payments.TodaySp());
        PayMethods = [.. MethodIds.Select(m => new ChipOption(m, MethodLabel(m), () => PayChip, SetPayMethod, () => !Payments.UsedOnce(Payment, BaseOf(m))))];
        AmountMethods = [.. MethodIds.Select(m => new ChipOption(m, MethodLabel(m), () => AmountMethod, v => AmountMethod = v))];
        // Splitting needs at least 2 people; SplitLess keeps that lower bound and SplitMore caps
        // the count at 20.
        SplitPeople = Math.Max(2, account.People);
        _owner.VersionChanged += OnVersionChanged;
        Recompute();
    }

    public TableAccount Account { get; private set; }
    public NfceStatusViewModel Nfce { get; }
    public TableWords Words => _owner.Words;
    public string Title => Words.W($"Receber · Mesa {Account.TableNumber}");

    /// <summary>Formas oferecidas: as do sistema (sem crédito) e as ativas cadastradas pela empresa, como chips.</summary>
    public IReadOnlyList<string> MethodIds { get; }

    public string MethodLabel(string chip) =>
        chip.StartsWith("pm:", StringComparison.Ordinal)
            ? _s.CompanyPayMethods.FirstOrDefault(m => PosViewModel.CompanyChip(m.Id) == chip)?.Name ?? chip
            : PaymentMethods.Label(chip);

    /// <summary>Família técnica do que foi escolhido (id livre → a família do cadastro).</summary>
    private string BaseOf(string chip) => chip.StartsWith("pm:", StringComparison.Ordinal)
        ? _s.CompanyPayMethods.FirstOrDefault(m => PosViewModel.CompanyChip(m.Id) == chip)?.Base ?? "pix"
        : chip;

    /// <summary>Id da forma quando pessoalizada (vai ao servidor para virar <c>method_id</c>); da família genérica, null.</summary>
    private string? IdOf(string chip) => chip.StartsWith("pm:", StringComparison.Ordinal)
        ? chip[3..] : null;
    public IReadOnlyList<ChipOption> Tabs { get; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsAll), nameof(IsItems), nameof(IsAmount), nameof(IsSplit), nameof(UsesSteps), nameof(UsesDiscount))]
    public partial string Tab { get; set; } = "all";
    public bool IsAll => Tab == "all";
    public bool IsItems => Tab == "items";
    public bool IsAmount => Tab == "amount";
    public bool IsSplit => Tab == "split";

    partial void OnTabChanged(string value)
    {
        foreach (var c in Tabs) c.Refresh();
        // Switching tabs throws away the steps already confirmed, since each mode pays against a
        // different total.
        Payment = Payments.Initial(Payments.TodaySp());
        Error = null;
        Recompute();
    }

    /// <summary>Em "Por valor" e "Dividir igual", as formas de pagamento passo a passo ficam fora: a forma é escolhida no próprio painel.</summary>
    public bool UsesSteps => Tab is "all" or "items";
    public bool UsesDiscount => Tab is "all" or "items" or "split";
    [ObservableProperty]
    public partial string Discount { get; set; } = "";
    public bool CanDiscount => (_s.Me?.Policies.GetValueOrDefault("max_discount_pct") ?? 0) > 0;

    partial void OnDiscountChanged(string value)
    {
        // Writing the masked text back triggers this handler again. The early return avoids
        // recomputing twice, because the second pass recomputes with the masked value.
        var masked = Money.MaskMoney(value);
        if (masked != value)
        {
            Discount = masked;
            return;
        }
        Recompute();
    }

    /// <summary>Quantas pessoas do couvert desta pagamento, limitado a quantas o cliente ainda pode cobrar (os outros ficam para "pagar mais" depois).</summary>
    [ObservableProperty]
    public partial int CoverPeople { get; set; }
    public bool HasCover => Account.CoverCents > 0 && Account.Due.CoverLeft > 0;
    public string CoverInfo => $"Couvert: {CoverPeople} de {Account.Due.CoverLeft} ({Money.Brl(Account.CoverCents)} cada)";

    partial void OnCoverPeopleChanged(int value) => Recompute();

    [RelayCommand]
    void CoverMore() => CoverPeople = Math.Min(Account.Due.CoverLeft, CoverPeople + 1);

    [RelayCommand]
    void CoverLess() => CoverPeople = Math.Max(0, CoverPeople - 1);

    /// <summary>Os valores do conferir (conta + couvert − descontos), no mesmo cálculo do que será enviado.</summary>
    [ObservableProperty]
    public partial TablePayPreview Preview { get; private set; } = new(0, 0, 0, 0, 0, 0, 0, 0);

    public string ItemsText => Money.Brl(Preview.ItemsCents);
    public bool ShowDiscountLine => Preview.AllDiscountCents > 0;
    public string DiscountText => "− " + Money.Brl(Preview.AllDiscountCents);
    public bool ShowServiceLine => Preview.ServiceCents > 0;
    public string ServiceText => Money.Brl(Preview.ServiceCents);
    public bool ShowCoverLine => Preview.CoverCents > 0;
    public string CoverText => Money.Brl(Preview.CoverCents);

    /// <summary>Depósitos já antecipados, abatidos do total, em linha à parte.</summary>
    public bool ShowDepositsLine => Preview.DepositsUsedCents > 0;
    public string DepositsText => "− " + Money.Brl(Preview.DepositsUsedCents);

    /// <summary>A conta inteira (total + couvert, menos descontos); em "Por valor", o que falta pagar na mesa.</summary>
    public string DueText => Money.Brl(IsAmount ? Account.Due.DueCents : Preview.DueCents);

    /// <summary>O total que as formas de pagamento precisam cobrir.</summary>
    private long DueNow => Preview.DueCents;

    /// <summary>Rótulo do total: em "Por valor" mostra o que ainda falta na mesa; nos outros modos, o que será recebido agora.</summary>
    public string DueLabel => IsAmount ? Words.W("Falta pagar na mesa") : "A receber agora";

    /// <summary>Aos itens marcados: aparece só quando nada foi marcado ainda.</summary>
    public bool NothingChosen => IsItems && ItemRows.All(r => r.Milli == 0);

    /// <summary>O valor conferido antes de enviar: em "Por valor", o que falta na mesa; nos outros modos, o total da conferência.</summary>
    private long ChargeNow => IsAmount ? Account.Due.DueCents : Preview.DueCents;

    public ObservableCollection<ReceiveGroupRow> ItemRows { get; } = [];

    /// <summary>As formas já encaixadas, na ordem em que foram confirmadas.</summary>
    public ObservableCollection<TablePayRow> Confirmed { get; } = [];

    internal void Recompute()
    {
        var discountCents = UsesDiscount && CanDiscount ? (Money.MaskToCents(Discount) ?? 0) : 0;
        // Only "Por itens" sends the marked quantities and the cover people. "Por valor" ignores
        // the discount here because the amount panel charges against the table's remaining due.
        Preview = IsItems
            ? Tables.Preview(Account,
                ItemRows.Where(r => r.Milli > 0).ToDictionary(r => r.G.Key, r => r.Milli),
                CoverPeople, discountCents)
            : Tables.Preview(Account, null, 0, IsAmount ? 0 : discountCents);
        if (IsSplit) BuildSplit();
        // Tables.MaxPayments is the step limit on payment methods, the same limit named in the
        // hint text.
        Check = Payments.Check(Payment, DueNow, false, null, Payments.TodaySp(), Tables.MaxPayments);
        // Rebuilds the confirmed list from Payment.Lines on every recompute, numbering from 1, so
        // the list always mirrors the payment state and its order.
        Confirmed.Clear();
        var n = 0;
        foreach (var line in Payment.Lines) Confirmed.Add(new TablePayRow(this, ++n, line));
        // An empty name raises change notification for every property, because almost every
        // display property derives from Preview, Check or Payment.
        OnPropertyChanged(string.Empty);
        foreach (var c in PayMethods) c.Refresh();
        foreach (var c in AmountMethods) c.Refresh();
        FinishCommand.NotifyCanExecuteChanged();
        OkCommand.NotifyCanExecuteChanged();
    }

    [ObservableProperty] public partial PaymentState Payment { get; private set; }
    [ObservableProperty] public partial PaymentCheck Check { get; private set; }
    public IReadOnlyList<ChipOption> PayMethods { get; }
    public string PayChip => Payment.MethodId is null ? Payment.Method : PosViewModel.CompanyChip(Payment.MethodId);
    public string PayAmount { get => Payment.Amount; set { Payment = Payment with { Amount = Money.MaskMoney(value) }; Recompute(); } }
    public bool HasConfirmed => Payment.Lines.Count > 0;
    public bool ShowEditor => UsesSteps && Check.Due > 0;
    public string? EditorTitle => HasConfirmed ? $"{Payment.Lines.Count + 1}ª forma de pagamento" : null;
    public string PayAmountLabel => Payment.Method == "cash" ? "Recebido R$" : "Valor R$";
    public string PayPlaceholder => Money.CentsToMask(Math.Max(0, Check.Due));
    public bool ShowOk => Check.Partial;
    public string PaidText => "Total " + Money.Brl(DueNow) + " · pago " + Money.Brl(Check.Paid);
    public string DueHeadline => Check.Due > 0 ? "Falta " + Money.Brl(Check.Due)
        : Check.Due == 0 ? "Conta quitada" : "Passou " + Money.Brl(-Check.Due) + " — remova uma forma";
    public string DueTone => Check.Due > 0 ? "due" : Check.Due == 0 ? "ok" : "over";
    public bool ShowChange => UsesSteps && Check.Change is > 0 and var _ && Check.Remaining == 0;
    public string ChangeText => Money.Brl(Check.Change ?? 0);
    public string Hint => Check is { } c
        ? c.OverDue ? $"Em {MethodLabel(PayChip)} o valor não pode passar do que falta ({Money.Brl(Check.Due)})."
        : c.Partial
            ? c.CanConfirm ? $"Paga {Money.Brl(Check.DraftValue)} e faltam {Money.Brl(Check.Remaining)}: dê OK (ou Enter) e escolha a próxima forma."
            : "Limite de 20 formas: esta precisa fechar a conta."
        : "Em branco, paga o valor que falta."
        : "Em branco, paga o valor que falta.";

    private void SetPayMethod(string chip)
    {
        // A family that has been used once cannot be chosen again, and re-picking the current chip
        // would needlessly clear the typed amount.
        if (chip == PayChip || Payments.UsedOnce(Payment, BaseOf(chip))) return;
        // Trocar de forma descarta o valor digitado e tudo se recalcula. Chip pessoalizado guarda o id (vai ao servidor) e o nome (vai à ficha).
        Payment = Payment with
        {
            Method = BaseOf(chip),
            MethodId = IdOf(chip),
            MethodName = IdOf(chip) is null ? null : MethodLabel(chip),
            Amount = "",
        };
        Recompute();
    }

    private bool CanOk() => Check.Partial && Check.CanConfirm && !Busy;

    [RelayCommand(CanExecute = nameof(CanOk))]
    private void Ok()
    {
        // The key is taken before the increment and only goes up, so each confirmed line has a
        // distinct key for RemovePayment.
        Payment = Payments.Confirm(Payment, DueNow, PaymentMethods.All.Where(m => m != "credit").ToList(), _nextKey++);
        Recompute();
    }

    internal void RemovePayment(long key)
    {
        Payment = Payments.Remove(Payment, key);
        Recompute();
    }

    public IReadOnlyList<ChipOption> AmountMethods { get; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(AmountIsCash))]
    public partial string AmountMethod { get; set; } = "cash";

    [ObservableProperty]
    public partial string AmountValue { get; set; } = "";

    [ObservableProperty]
    public partial string AmountReceived { get; set; } = "";

    partial void OnAmountMethodChanged(string value) => Recompute();

    partial void OnAmountValueChanged(string value)
    {
        var masked = Money.MaskMoney(value);
        if (masked != value)
        {
            AmountValue = masked;
            return;
        }
        Recompute();
    }

    partial void OnAmountReceivedChanged(string value)
    {
        var masked = Money.MaskMoney(value);
        if (masked != value)
        {
            AmountReceived = masked;
            return;
        }
        Recompute();
    }

    public bool AmountIsCash => BaseOf(AmountMethod) == "cash";
    private long AmountCents => Money.MaskToCents(AmountValue) ?? 0;
    /// <summary>
    /// A blank received field counts as exactly the amount, which means no change.
    /// </summary>
    private long AmountReceivedCents => Money.MaskToCents(AmountReceived) ?? AmountCents;
    public string AmountChange => AmountIsCash && AmountReceivedCents > AmountCents
        ? "Troco " + Money.Brl(AmountReceivedCents - AmountCents) : "";

    /// <summary>Por quê o botão da cobrança parcial não fecha; nulo libera. O valor tem que caber no que falta (falta escolher o valor também trava), e dinheiro tem que cobrir o valor.</summary>
    public string? AmountProblem => AmountCents switch
    {
        <= 0 => "Informe o valor.",
        var c when c > Account.Due.DueCents => "O valor passa do que falta pagar (" + Money.Brl(Account.Due.DueCents) + ").",
        _ when AmountIsCash && AmountReceivedCents < AmountCents => "O recebido em dinheiro não cobre o valor.",
        _ => null,
    };

    public ObservableCollection<SplitPersonRow> SplitRows { get; } = [];

    [ObservableProperty]
    public partial int SplitPeople { get; set; }
    [ObservableProperty]
    public partial string SplitReceived { get; set; } = "";

    partial void OnSplitPeopleChanged(int value) => Recompute();

    partial void OnSplitReceivedChanged(string value)
    {
        var masked = Money.MaskMoney(value);
        if (masked != value)
        {
            SplitReceived = masked;
            return;
        }
        SplitChanged();
    }

    [RelayCommand]
    void SplitMore() => SplitPeople = Math.Min(20, SplitPeople + 1);
    [RelayCommand]
    void SplitLess() => SplitPeople = Math.Max(2, SplitPeople - 1);

    /// <summary>Quanto fica cada parte (os centavos que sobram ficam com as primeiras).</summary>
    public string SplitEach => SplitRows.Count > 0
        ? $"{SplitRows.Count} × {Money.Brl(SplitRows[^1].Cents)}"
            + (SplitRows[0].Cents != SplitRows[^1].Cents ? $" (as primeiras pagam {Money.Brl(SplitRows[0].Cents)})" : "")
        : "";

    /// <summary>Quanto ficou em dinheiro entre as partes, para calcular o troco.</summary>
    private long SplitCashCents => SplitRows.Where(r => BaseOf(r.Method) == "cash").Sum(r => r.Cents);
    public bool SplitHasCash => SplitCashCents > 0;
    public string SplitCashText => "Dinheiro somado: " + Money.Brl(SplitCashCents);
    /// <summary>
    /// As in "Por valor", a blank received field counts as exactly the cash sum.
    /// </summary>
    private long SplitReceivedCents => Money.MaskToCents(SplitReceived) ?? SplitCashCents;
    public string SplitChange => SplitHasCash && SplitReceivedCents > SplitCashCents
        ? "Troco " + Money.Brl(SplitReceivedCents - SplitCashCents) : "";

    private void BuildSplit()
    {
        // Previous per-person methods are reused by position, so changing the number of people
        // keeps the earlier choices. New parts default to pix.
        var current = Tables.SplitEqually(Preview.DueCents, SplitPeople);
        var methods = SplitRows.Select(r => r.Method).ToList();
        SplitRows.Clear();
        for (var i = 0; i < current.Count; i++)
            SplitRows.Add(new SplitPersonRow(this, i + 1, current[i], i < methods.Count ? methods[i] : "pix"));
    }

    internal void SplitChanged()
    {
        OnPropertyChanged(nameof(SplitHasCash));
        OnPropertyChanged(nameof(SplitCashText));
        OnPropertyChanged(nameof(SplitChange));
        FinishCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Parts with zero cents are dropped, and parts are grouped by chip, so each chip becomes one
    /// payment. For example, 3 parts of 1.000 cents in cash give one cash payment of 3.000 cents.
    /// </summary>
    private List<SalePaymentInput> SplitPayments() => SplitRows.Where(r => r.Cents > 0)
        .GroupBy(r => r.Method)
        .Select(g =>
        {
            var total = g.Sum(r => r.Cents);
            // Cada chip pessoalizado é uma forma distinta no cupom/relatório: cada parte carrega o seu id.
            var baseMethod = BaseOf(g.Key);
            return baseMethod == "cash"
                ? new SalePaymentInput(baseMethod, total,
                    g.Key == SplitRows.First(r => r.Cents > 0 && BaseOf(r.Method) == "cash").Method
                        ? total + Math.Max(0, SplitReceivedCents - SplitCashCents) : total,
                    null, IdOf(g.Key))
                : new SalePaymentInput(baseMethod, total, PaymentMethodId: IdOf(g.Key));
        })
        .ToList();

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(FinishCommand))]
    public partial bool Busy { get; private set; }
    [ObservableProperty]
    public partial string? Error { get; private set; }

    /// <summary>O caixa da loja está fechado e quem fecha é o gerente: o aviso abre o dele antes de tentar de novo.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(CanOpenStoreCash))]
    public partial bool StoreCashClosed { get; private set; }

    public bool CanOpenStoreCash => StoreCashClosed && (_s.Me?.Level("cash") ?? 0) >= 2;

    [RelayCommand]
    void OpenStoreCash()
    {
        if (!CanOpenStoreCash) return;
        // A abertura do caixa aparece por cima deste recibo; depois de aberto, o recebimento pode ser confirmado de novo.
        _s.ShowDialogOver(this, new CashActionViewModel(_s, null, CashAction.Open, null, true, _ =>
        {
            StoreCashClosed = false;
            Error = null;
            _s.ShowNotice("Caixa da loja aberto. Confirme o recebimento.");
        }));
    }

    /// <summary>A venda por cima terminou como cancelada: este recibo volta a valer.</summary>
    public void Returned() => _s.ReleaseAnchor(this);

    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsDone))]
    public partial TablePayResult? Done { get; private set; }
    public bool IsDone => Done is not null;

    public string DoneTitle => Done switch
    {
        { Sale: { Provisional: true } } => "Venda registrada sem internet",
        { Sale: { } s } => "Venda " + Money.SaleNumber(s.Number) + " registrada",
        { Deposit: { } d } => "Adiantamento de " + Money.Brl(d.AmountCents) + " registrado",
        _ => "",
    };

    /// <summary>
    /// The total shown adds service and cover back to the sale total, because the sale stores them
    /// separately.
    /// </summary>
    public string DoneTotal => Done?.Sale is { } s ? Money.Brl(s.TotalCents + (s.ServiceCents ?? 0) + (s.CoverCents ?? 0)) : "";

    /// <summary>Troco da venda somado (0 some: pagamentos exatos não mostram "Troco R$ 0,00").</summary>
    public string? DoneChange => Done?.Sale?.Payments?.Sum(p => p.ChangeCents) is > 0 and var c ? Money.Brl(c) : null;
    public bool TablePaid => Done is { } r && !Tables.IsActive(r.Account.Status);

    /// <summary>Mesa parcial: além do comprovante, diz se ainda falta e quanto.</summary>
    public string DoneInfo => (TablePaid
        ? Words.W("Mesa paga: saiu da grade.")
        : Words.W("Ainda falta " + Money.Brl(Done?.Account.Due.DueCents ?? 0) + " nesta mesa."))
        + (Done is { Offline: true } ? " Sem internet: o computador da loja envia a venda quando a conexão voltar." : "");

    public bool CanPrint => Done?.Sale is not null;
    public string PrintText => _s.Printer.Configured ? "Imprimir cupom" : "Ver cupom";
    [ObservableProperty] public partial string? PrintMessage { get; private set; }

    bool CanFinish() => !Busy && Done is null && CanPayNow();

    /// <summary>Forma válida para cobrar AGORA: em "Por valor" basta um valor válido; aos itens, pelo menos um item marcado.</summary>
    private bool CanPayNow() => Tab switch
    {
        "amount" => AmountProblem is null,
        "split" => Preview.DueCents >= 0 && SplitRows.Count > 0,
        "items" => !NothingChosen && (Check?.Ok ?? false),
        _ => Check?.Ok ?? false,
    };

    [RelayCommand(CanExecute = nameof(CanFinish))]
    private async Task FinishAsync()
    {
        Busy = true;
        Error = null;
        StoreCashClosed = false;
        try
        {
            try
            {
                // Recarrega a mesa antes de enviar: se outro aparelho mudou a conta ou os itens marcados, a tela volta para conferência.
                var before = ChargeNow;
                var items = ItemRows.Sum(r => r.Milli);
                // The reload can close this dialog (the table is no longer active) and then
                // returns false; stopping here keeps a payment from being sent for a table that
                // has already been settled or closed elsewhere.
                if (!await ReloadAsync().ConfigureAwait(true)) return;
                // Compares what was checked before the reload with what the fresh account gives.
                // If the amount, the marked quantities or the ability to pay changed, the cashier
                // has to confirm again, so the sale never goes out for a value they did not see.
                if (ChargeNow != before || ItemRows.Sum(r => r.Milli) != items || !CanPayNow())
                {
                    Error = ChangedText;
                    return;
                }
                // Only a positive discount is sent; blank, zero or disallowed discounts become
                // null.
                var discount = UsesDiscount && CanDiscount ? Money.MaskToCents(Discount) is > 0 and var v ? (long?)v : null : null;
                var input = Tab switch
                {
                    "amount" => new TablePayInput(
                        _requestId,
                        "amount",
                        [AmountIsCash
                            ? new SalePaymentInput("cash", AmountCents, AmountReceivedCents, null, IdOf(AmountMethod))
                            : new SalePaymentInput(BaseOf(AmountMethod), AmountCents, PaymentMethodId: IdOf(AmountMethod))]),
                    "items" => new TablePayInput(
                        _requestId,
                        "items",
                        Check!.Payload,
                        // Só os itens marcados vão.
                        ItemRows.Where(r => r.Milli > 0).Select(r => new TablePayItem(r.G.Key, r.Milli / 1000.0)).ToList(),
                        HasCover ? CoverPeople : null,
                        discount),
                    // Dividir igual quita a conta inteira: as partes viram as formas de pagamento, agrupadas por forma.
                    "split" => new TablePayInput(
                        _requestId,
                        "all",
                        Preview.DueCents > 0 ? SplitPayments() : [],
                        null,
                        null,
                        discount),
                    _ => new TablePayInput(_requestId, "all", Check!.Payload, null, null, discount),
                };
                var result = await _owner.Service.PayAsync(Account.Id, input).ConfigureAwait(true);
                // A new request id is created only after a successful call. A failed or retried
                // attempt keeps the same id, so the server can tell a repeat of the same payment
                // from a new one.
                _requestId = Guid.NewGuid().ToString();
                Done = result;
                Account = result.Account;
                OnPropertyChanged(string.Empty);
                // The call is not awaited, so the table list refreshes in the background while
                // this screen shows the result.
                _owner.RefreshAsync(true);
                if (result.Sale is { } sale)
                {
                    // A NFC-e é pedida depois do pagamento, só para venda confirmada.
                    if (!sale.Provisional) Nfce.StartAsync(sale.Id);
                    if (_s.Printer.Configured
                        && _s.Printer.OpenDrawerOnCash
                        && sale.Payments?.Any(p => p.Method == "cash") == true
                        && await _s.Printer.OpenDrawerAsync().ConfigureAwait(true) is { } gaveta)
                        PrintMessage = gaveta;
                    if (_s.Printer.Configured && _s.Printer.AutoPrint)
                        await PrintAsync().ConfigureAwait(true);
                    // Sem impressora configurada, o cupom aparece na tela.
                    else if (!_s.Printer.Configured) ShowSaleOnScreen(sale);
                }
            }
            catch (ApiException e)
            {
                Error = Words.Error(e);
                StoreCashClosed = e.StoreCashClosed;
                // A tela saiu de sincronia (outro aparelho editou a mesa, a quantidade mudou, o valor passou do que falta ou o depósito foi usado): recarrega e refigura.
                if (e.Code is "quantity_unavailable" or "payment_mismatch" or "deposit_invalid" or "amount_above_due")
                {
                    try
                    {
                        Account = await _owner.Service.GetAsync(Account.Id).ConfigureAwait(true);
                        Recompute();
                    }
                    catch (ApiException) { }
                }
            }
        }
        finally
        {
            Busy = false;
        }
    }

    [RelayCommand]
    private async Task PrintAsync()
    {
        if (Done?.Sale is not { } sale) return;
        // Sem impressora no computador do caixa: o cupom aparece na tela.
        if (!_s.Printer.Configured)
        {
            ShowSaleOnScreen(sale);
            return;
        }
        PrintMessage = "Imprimindo…";
        var error = await _s.Printer.PrintSaleAsync(sale, _s.Me?.Company).ConfigureAwait(true);
        PrintMessage = error ?? "Cupom impresso.";
        // Falha de impressão: o cupom vai para a tela com um aviso do que aconteceu.
        if (error is not null) ShowSaleOnScreen(sale, error);
    }

    private void ShowSaleOnScreen(Sale sale, string? printError = null)
    {
        try
        {
            _s.ShowOverlay(new ReceiptPreviewViewModel(_s, Words.W("Cupom da mesa"), _s.Printer.PreviewSale(sale, _s.Me?.Company), null,
                printError is null ? "Sem impressora: confira o cupom na tela." : "A impressora não imprimiu (" + printError + "). Confira o cupom na tela."));
        }
        catch (Exception e) when (e is ArgumentException or FormatException or InvalidOperationException) { App.Log(e); }
    }

    /// <summary>Abre outro recebimento da mesma mesa, no mesmo modo (ou "Tudo", se foi por valor).</summary>
    [RelayCommand]
    private void ReceiveAgain() => _s.ShowDialog(new TableReceiveViewModel(_s, _owner, Account) { Tab = Tab == "amount" ? "all" : Tab });

    [RelayCommand]
    private void BackToTable()
    {
        if (Busy) return;
        if (Tables.IsActive(Account.Status)) _owner.ShowAccount(Account.Id);
        else _s.CloseDialog();
    }

    [RelayCommand]
    private void Close()
    {
        if (!Busy) _s.CloseDialog();
    }

    /// <summary>Um caixa/garçom mexeu em qualquer mesa: atualiza os totais e formas na tela, sem refazer a conferência enquanto a pessoa está finalizando.</summary>
    private void OnVersionChanged(object? sender, EventArgs e)
    {
        // Skips reloading while a payment is in flight or already done, so a background refresh
        // cannot replace the account or the rows mid-finish.
        if (Done is null && !Busy) _ = ReloadQuietlyAsync();
    }

    private async Task ReloadQuietlyAsync()
    {
        try { await ReloadAsync().ConfigureAwait(true); } catch (ApiException) { /* ao finalizar, o recarregar mostra o erro */ }
    }

    private async Task<bool> ReloadAsync()
    {
        var account = await _owner.Service.GetAsync(Account.Id).ConfigureAwait(true);
        // A payment may have finished while the fetch was awaited. The result already holds the
        // newer account, so it must not be overwritten with this older read.
        if (Done is not null) return true;
        Account = account;
        if (!Tables.IsActive(account.Status))
        {
            _s.CloseDialog();
            if (TableRequests.ClosedNotice(account, _owner.IsTabs) is { } notice) _s.ShowNotice(notice);
            return false;
        }
        // Os itens abertos mudaram: refaz as linhas, mantendo o que estava marcado.
        var fresh = account.Groups.Where(g => g.OpenQty > 1e-9).ToList();
        // Rows are rebuilt only when the set of open groups or their open quantity (compared in
        // thousandths) changed. Otherwise the existing rows, and whatever the cashier marked on
        // them, are left as they are.
        if (fresh.Count != ItemRows.Count
            || fresh.Zip(ItemRows).Any(p => p.First.Key != p.Second.G.Key
                || (long)Math.Round(p.First.OpenQty * 1000) != p.Second.OpenMilli))
        {
            var oldMilli = ItemRows.ToDictionary(r => r.G.Key, r => r.Milli);
            ItemRows.Clear();
            foreach (var g in fresh)
            {
                var row = new ReceiveGroupRow(g, Recompute);
                ItemRows.Add(row);
                // Keeps the old marking by group key; groups that are new or were unmarked start
                // at zero.
                if (oldMilli.TryGetValue(g.Key, out var kept) && kept > 0) row.Keep(kept);
            }
        }
        // Clamps the cover count to what the refreshed account still allows. For example, 3 people
        // marked with only 1 cover left becomes 1.
        CoverPeople = Math.Min(CoverPeople, account.Due.CoverLeft);
        Recompute();
        return true;
    }

    public void Dispose()
    {
        // Unsubscribes from the owner's event so a closed dialog stops reloading and is not kept
        // alive by the owner.
        _owner.VersionChanged -= OnVersionChanged;
    }
}
