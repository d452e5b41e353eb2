using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Kitchen;
using Belbeza.Core.Sales;
using Belbeza.Core.Services;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// Tela de recebimento da venda (overlay do PDV). Pagamento dividido: cada recebimento
/// é uma “forma de pagamento” (PayLine) e a venda só conclui quando a soma bate com o
/// total. O campo central mostra o valor FALTANTE e serve para a forma selecionada; dar
/// OK confirma a forma e abre outra com o novo restante. O botão de concluir só acende
/// quando o cálculo fecha (Check.Ok).
public sealed partial class PaymentViewModel : ObservableObject, IDisposable
{
  private readonly AppServices _s;
  private readonly PropertyChangedEventHandler _onPos;
  // Preview do cupom aberto na tela: segura o auto-close até ser fechado.
  private bool _previewOpen;
  // -- Auto-close da fase de Done -----------------------------------------------
  // Depois de confirmar, a tela mostra a venda concluída (ou guardada) e fecha sozinha em alguns
  // segundos: troco ou fiado → 6s, qualquer outro caso → 3s.
  private DispatcherTimer? _autoTimer;
  private TimeSpan _autoDuration;
  private DateTime _autoDeadline;
  // -- Impressão ----------------------------------------------------------
  private bool _printing;
  private bool _printFailed;

  // -- Contagem para fechar -----------------------------------------------------
  // A barra encolhe e o texto conta os segundos até a nova venda, para não fechar a
  // tela de surpresa.
  [ObservableProperty] public partial bool AutoClosing { get; private set; }
  [ObservableProperty] public partial double AutoCloseProgress { get; private set; }
  [ObservableProperty] public partial string? AutoCloseText { get; private set; }

  /// Formas já confirmadas, em ordem.
  public ObservableCollection<ConfirmedPayRow> Confirmed { get; } = new();

  public PaymentViewModel(AppServices s, PosViewModel pos)
  {
    _s = s;
    Pos = pos;
    // Sem isto a tela abria com o erro da venda anterior em vermelho no topo.
    Pos.Error = null;
    // The handler is kept in a field so Dispose can remove the same delegate.
    _onPos = (_, e) =>
    {
      // Chips, cálculo e diálogos dependem destas propriedades.
      if (e.PropertyName is "Payment" or "Credit" or "Totals" or "Customer"
        or "ChargeCents" or nameof(PosViewModel.SaleDiscount)
        or nameof(PosViewModel.SaleDiscountPercent)) Recompute();
      // Forwards these so bindings on Busy, Error and Done here refresh too.
      if (e.PropertyName is "Busy" or "Error" or "Done")
        OnPropertyChanged(e.PropertyName);
    };
    Pos.PropertyChanged += _onPos;
    Recompute();
  }

  public PosViewModel Pos { get; }
  public string Total => Pos.TotalText;
  public string Customer => Pos.CustomerName;
  public bool Busy => Pos.Busy;
  public string? Error => Pos.Error;
  public Finished? Done => Pos.Done;

  /// Chips: o que a casa cobra + contas dela.
  /// Cacheada e reconstruída só quando a lista de contas muda — recalcular a cada
  /// troca de forma recriaria os chips.
  private List<ChipOption>? _methods;
  public IReadOnlyList<ChipOption> Methods => _methods ??= Pos.PayMethods
    .Select(m => new ChipOption(m, PaymentMethods.Label(m), () => Method, v => Method = v,
      () => !Payments.UsedOnce(Pos.Payment, m)))
    .Concat(Pos.CompanyPayMethods.Select(c => new ChipOption(PosViewModel.CompanyChip(c.Id),
      c.Name, () => Method, v => Method = v,
      () => !Payments.UsedOnce(Pos.Payment, c.Base))))
    .ToList();

  // -- Estado do cálculo -----------------------------------------------------
  [ObservableProperty] public partial PaymentCheck? Check { get; private set; }

  public string Method { get => Pos.CurrentPayChip; set => Pos.SetPayMethod(value); }
  // Valor da forma em curso.
  public string Amount { get => Pos.Payment.Amount; set => Pos.SetPayAmount(Money.MaskMoney(value)); }

  // Desconto sobre os itens (subtotal da venda).
  public bool CanDiscount => Pos.CanDiscount;
  public string SaleDiscount { get => Pos.SaleDiscount; set => Pos.SaleDiscount = value; }
  public string DiscountUnit => Pos.SaleDiscountPercent ? "%" : "R$";
  /// <summary>
  /// Setting false is ignored: the two radio properties each only assert their own state, so
  /// unchecking one does not flip the unit back.
  /// </summary>
  public bool DiscountIsPercent { get => Pos.SaleDiscountPercent; set { if (value) Pos.SaleDiscountPercent = true; } }
  public bool DiscountIsAmount { get => !Pos.SaleDiscountPercent; set { if (value) Pos.SaleDiscountPercent = false; } }
  public string DiscountPlaceholder => Pos.SaleDiscountPercent ? "0" : "0,00";
  public string? DiscountInfo => Pos.SaleDiscountCents > 0
    ? $"Itens {Money.Brl(Pos.Totals.TotalCents)} − desconto {Money.Brl(Pos.SaleDiscountCents)} "
      + $"({(Pos.SaleDiscountCents * 100.0 / Math.Max(1, Pos.Totals.TotalCents)).ToString("0.#", Money.PtBr)}%)"
    : null;
  public string? DiscountError => Pos.SaleDiscountError;
  public string DiscountLimitText => $"Limite do seu perfil: {Pos.MaxDiscountPct}% do subtotal (somando os descontos nos itens).";

  /// Pede à tela que foque o campo de desconto (só com desconto permitido e venda
  /// ainda em aberto).
  public event EventHandler? DiscountFocusRequested;
  public void FocusDiscount()
  {
    if (CanDiscount && Done is null) DiscountFocusRequested?.Invoke(this, EventArgs.Empty);
  }

  public bool HasConfirmed => Pos.Payment.Lines.Count > 0;
  public string PaidText => "Total " + Pos.TotalText + " · pago " + Money.Brl(Check!.Paid);

  /// Faixa de estado: "Falta R$ …", "Conta quitada" ou "Passou R$ …" quando a soma
  /// das formas excede o total.
  public string? DueHeadline => Check!.Due > 0 ? "Falta " + Money.Brl(Check.Due)
    : Check.Due == 0 ? "Conta quitada" : "Passou " + Money.Brl(-Check.Due) + " — remova uma forma";
  public string DueTone => Check!.Due > 0 ? "due" : Check.Due == 0 ? "ok" : "over";
  /// <summary>
  /// A settled or overpaid sale hides the editor for a new payment line.
  /// </summary>
  public bool ShowEditor => Check!.Due > 0; // quitado esconde o campo da próxima forma
  public string? EditorTitle => HasConfirmed ? $"{Pos.Payment.Lines.Count + 1}ª forma de pagamento" : null;
  public bool IsCash => Pos.Payment.Method == "cash";
  // Nome da forma em curso.
  private string MethodLabel => Pos.Payment.MethodName ?? PaymentMethods.Label(Pos.Payment.Method);
  // Dinheiro: recebido. Demais: valor da forma.
  public string AmountLabel => IsCash ? "Recebido R$" : "Valor R$";
  /// <summary>
  /// Negative due (overpaid) is shown as 0,00 rather than a negative mask.
  /// </summary>
  public string AmountPlaceholder => Money.CentsToMask(Math.Max(0, Check!.Due));
  /// OK só aparece com pagamento dividido em curso (parcial confirmável).
  public bool ShowOk => Check!.Partial;
  /// <summary>
  /// OK needs a partial payment that can still be confirmed and no request in flight.
  /// </summary>
  private bool CanOk() => Check!.Partial && Check.CanConfirm && !Pos.Busy;
  [RelayCommand(CanExecute = nameof(CanOk))]
  private void Ok() => Pos.ConfirmPayment();

  /// Atalhos de valor para o pagamento em curso (o primeiro é o valor exato). Só
  /// dinheiro.
  public IReadOnlyList<QuickValue> QuickValues => IsCash
    ? Payments.QuickCash(Check!.Due)
      .Select((v, i) => new QuickValue(i == 0 ? "Valor exato" : Money.Brl(v), Money.CentsToMask(v)))
      .ToList()
    : new List<QuickValue>();

  /// Faixa de ajuda abaixo do campo: orienta o passo.
  public string Hint => Check is { OverDue: true }
    ? $"Em {MethodLabel} o valor não pode passar do que falta ({Money.Brl(Check.Due)})."
    : Check is { Partial: true, CanConfirm: false }
      ? Payments.UsedOnce(Pos.Payment, Pos.Payment.Method)
        ? MethodLabel + " já entrou nesta venda. Escolha outra forma."
        : "Limite de 5 formas: esta precisa fechar a conta."
      : Check is { Partial: true }
        ? $"Paga {Money.Brl(Check.DraftValue)} em {MethodLabel} e faltam {Money.Brl(Check.Remaining)}: dê OK (ou Enter) e escolha a próxima forma."
        : Pos.Payment.Method switch
        {
          "pix" => "Confirme o PIX recebido no app do banco.",
          "debit" or "credit_card" => "Passe o cartão na maquininha.",
          "credit" => "O valor fica na conta do cliente (fiado).",
          "other" => "Recebido depois pela operadora: vira conta a receber no Financeiro (não entra na gaveta).",
          _ => "Em branco, paga o valor que falta.",
        };

  public bool HintIsError => Check!.OverDue;

  /// Troco de dinheiro: aparece quando a soma fecha e sobra troco.
  public bool ShowChange => Check!.Change is > 0 && Check.Remaining == 0;
  public string ChangeText => Money.Brl(Check!.Change ?? 0);

  // Vencimento da forma em curso.
  public string DueDate => PosViewModel.DueDateText(Pos.Payment.DueDate);
  [RelayCommand]
  private void SetMethod(string method) => Method = method;

  [RelayCommand]
  private void Quick(string value) => Amount = value;

  [RelayCommand]
  private void AddDays(string days) => Pos.SetDueDate(Payments.TodaySp().AddDays(int.Parse(days, System.Globalization.CultureInfo.InvariantCulture)));

  // Limite de fiado do cliente da venda (só quando há cliente e a consulta voltou).
  public string? CreditText => Pos.Customer is null ? "Escolha o cliente para vender fiado."
    : Pos.Credit is null ? "Consultando o limite de fiado…"
    : Pos.Credit.LimitCents is null ? "Este cliente não compra fiado."
    : $"Disponível: {Money.Brl(Pos.Credit.AvailableCents)} (em aberto {Money.Brl(Pos.Credit.OpenCents)})";

  /// <summary>
  /// A discount error blocks finishing even when the payments add up.
  /// </summary>
  public bool CanFinish => Check!.Ok && !Pos.Busy && Pos.SaleDiscountError is null;

  private void Recompute()
  {
    // The chip list is rebuilt only when the number of accounts or methods changes; a same-size
    // swap keeps the old chips, which still read through the getter and setter delegates.
    if (_methods != null && _methods.Count != Pos.PayMethods.Count + Pos.CompanyPayMethods.Count) _methods = null;
    Check = Pos.CurrentCheck();
    // Cabeçalho da venda: as formas confirmadas, em ordem.
    Confirmed.Clear();
    var i = 0;
    foreach (var line in Pos.Payment.Lines) Confirmed.Add(new ConfirmedPayRow(this, ++i, line));
    // An empty property name makes WPF re-read every binding, so each derived property (Hint,
    // DueHeadline, ShowOk…) refreshes at once instead of needing its own notification; Check must
    // be assigned before this line.
    OnPropertyChanged(string.Empty); // atualiza todas as propriedades calculadas (ShowOk, Hint…)
    foreach (var m in Methods) m.Refresh(); // reavalia o chip de uso único
    FinishCommand.NotifyCanExecuteChanged();
    OkCommand.NotifyCanExecuteChanged();
  }

  public void Dispose()
  {
    // Unhooks from the longer-lived PosViewModel so this view model is not kept alive or
    // recomputed after closing.
    Pos.PropertyChanged -= _onPos;
    _autoTimer?.Stop();
  }

  /// Conclui a venda; depois abre a gaveta (venda com dinheiro), imprime cupom e
  /// comanda conforme a configuração e, sem impressora alcançável, mostra o cupom na tela.
  [RelayCommand(CanExecute = nameof(CanFinish))]
  private async Task FinishAsync()
  {
    // When the sale does not conclude, the drawer, printing and countdown are all skipped.
    if (!await Pos.FinishAsync().ConfigureAwait(true)) return;
    OnPropertyChanged(string.Empty);

    // The drawer opens only if some confirmed payment line is cash; a failure is shown in
    // PrintMessage and holds the auto-close like a print failure.
    if (_s.Printer.Configured && _s.Printer.OpenDrawerOnCash
      && Pos.Done?.Check.Payload.Any(p => p.Method == "cash") == true)
    {
      var drawerError = await _s.Printer.OpenDrawerAsync().ConfigureAwait(true);
      if (drawerError is not null)
      {
        PrintMessage = drawerError;
        _printFailed = true;
      }
    }

    if (_s.Printer.Configured && _s.Printer.AutoPrint) await PrintAsync().ConfigureAwait(true);

    if (Pos.PizzaKitchen && _s.Printer.Configured
      && PizzaKitchenTicket.PrintHere(_s.Me?.HasModule("kitchen") ?? false, _s.KitchenPrint.PrintingLive,
        Pos.Done?.Outcome is SaleOutcome.Done))
      await PrintKitchenAsync().ConfigureAwait(true);

    // The preview appears when there is no printer or it is unreachable, and its open state holds
    // the countdown until it is closed.
    if (!_s.Printer.Configured || !await _s.Printer.ReachableAsync(false).ConfigureAwait(true)) ShowPreview();
    // The countdown starts last so the print flags set above are already in place for the first
    // MustHold check.
    StartAutoClose();
  }

  /// Mostra o cupom da venda concluída na tela; enquanto aberto, segura o auto-close.
  private void ShowPreview()
  {
    var d = Pos.Done;
    if (d is null) return;
    // Offline sales have no server Sale, so one is built locally with the same shape the printer
    // expects.
    var sale = d.Outcome is SaleOutcome.Done done ? done.Sale : ToSale(d);
    _previewOpen = true;
    _s.ShowOverlay(new ReceiptPreviewViewModel(_s, "Cupom da venda", _s.Printer.PreviewSale(sale, _s.Me?.Company),
      () => _previewOpen = false, null));
  }

  /// True enquanto algo pede o olho do caixa (NFC-e em andamento ou com aviso,
  /// impressão em curso ou com falha, preview aberto): o auto-close não conta.
  private bool MustHold
  {
    get
    {
      var n = Pos.Nfce;
      var needsReview = n.Visible && (n.Busy || n.Tone is "danger" or "warning"
        || n.PrintMessage is { } m && m != "NFC-e impressa."); // "impressa" não carece de intervenção
      // _printFailed is never reset after a failure, so the screen then stays open until closed by
      // hand.
      return needsReview || _printing || _printFailed || _previewOpen;
    }
  }

  /// Inicia a contagem para fechar a tela final; a duração depende da venda que
  /// acabou de concluir.
  private void StartAutoClose()
  {
    var d = Done;
    if (d is null) return;
    // Troco/fiado pedem atenção real do operador, dão mais tempo.
    var hasChange = d.Check.Change is > 0;
    var hasCredit = d.Check.Payload.Any(p => p.Method == "credit");
    // Change or credit (fiado) gets 6 s, any other sale 3 s.
    _autoDuration = TimeSpan.FromSeconds(hasChange || hasCredit ? 6 : 3);

    // UTC so that a local clock or timezone shift does not stretch or cut the countdown.
    _autoDeadline = DateTime.UtcNow + _autoDuration;
    // The timer is created once and reused, so calling StartAutoClose again does not add a second
    // Tick handler.
    if (_autoTimer is null)
    {
      _autoTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
      _autoTimer.Tick += (_, _) => AutoTick();
    }
    _autoTimer.Start();
    // Draws the starting state at once instead of waiting the first 100 ms tick.
    AutoTick(); // pinta o ponto de partida sem esperar o primeiro tick.
  }

  private void AutoTick()
  {
    // The timer can outlive the sale: if Restart cleared Done elsewhere, the tick stops itself
    // instead of closing a fresh sale.
    if (Pos.Done is null) { StopAutoClose(); return; } // sessão resetada no meio da contagem.

    // Mantém o prazo vivo enquanto algo pede o olho do caixa — não conta e não fecha.
    if (MustHold) { AutoClosing = false; _autoDeadline = DateTime.UtcNow + _autoDuration; return; }

    var remaining = _autoDeadline - DateTime.UtcNow;
    // Closing here calls StopAutoClose before Restart, so no further tick runs against the cleared
    // state.
    if (remaining <= TimeSpan.Zero) { CloseNow(); return; }
    AutoClosing = true;
    // Fraction from 1 down to 0 for the shrinking bar; e.g. 4.5 s left of 6 s gives 0.75.
    AutoCloseProgress = remaining.TotalMilliseconds / _autoDuration.TotalMilliseconds;
    // Rounded up, so 0.2 s left still reads "1 s" and the text never shows 0 before closing.
    AutoCloseText = $"Nova venda em {(int)Math.Ceiling(remaining.TotalSeconds)} s · toque para continuar";
  }

  private void StopAutoClose() { _autoTimer?.Stop(); AutoClosing = false; }

  /// Fecha agora: para a contagem antes de resetar a venda (senão o próximo tick
  /// dispararia no estado recém-limpo) e volta ao PDV.
  public void CloseNow()
  {
    StopAutoClose();
    // A second close, such as a tick racing a tap, only stops the timer.
    if (Pos.Done is null) return; // já havia fechado: só ignora.
    Pos.Restart();
    _s.CloseDialog();
  }

  // -- Ações da tela final --------------------------------------------------

  /// Impressão só com impressora configurada.
  public bool CanPrint => _s.Printer.Configured;

  /// Texto da última impressão na tela final ("Imprimindo…", "Cupom impresso." ou a
  /// falha).
  [ObservableProperty] public partial string? PrintMessage { get; private set; }

  /// Reimpressão manual do cupom: mesmo caminho do auto-print.
  [RelayCommand]
  private async Task PrintAsync()
  {
    var d = Pos.Done;
    if (d is null) return;
    // A venda real (ids e número estáveis que a impressora usa para deduplicar a fila).
    var sale = d.Outcome is SaleOutcome.Done done ? done.Sale : ToSale(d);
    PrintMessage = "Imprimindo…";
    // Set before the await so ticks during printing hold the countdown; the finally clears it even
    // if the print call throws.
    _printing = true;
    try
    {
      var error = await _s.Printer.PrintSaleAsync(sale, _s.Me?.Company).ConfigureAwait(true);
      // Success clears an earlier failure, so a manual reprint that works lets the countdown run
      // again.
      _printFailed = error is not null; // falha segura o auto-close
      PrintMessage = error ?? "Cupom impresso.";
    }
    finally
    {
      _printing = false;
    }
  }

  /// Imprimir só a comanda de cozinha das pizzas da venda; a falha aparece na tela final.
  [RelayCommand]
  private async Task PrintKitchenAsync()
  {
    var d = Pos.Done;
    if (d is null) return;
    var pizzas = PizzaCart.KitchenPizzas(d.Lines);
    // No pizzas, no kitchen ticket: returns without touching the print flags.
    if (pizzas is null || pizzas.Count == 0) return;
    var ref_ = d.Outcome is SaleOutcome.Done done ? "Venda " + Money.SaleNumber(done.Sale.Number) : "Venda sem internet";
    _printing = true;
    try
    {
      var error = await _s.Printer.PrintPizzaKitchenAsync(pizzas, ref_, d.Customer?.Name,
        Pos.PizzaMenu).ConfigureAwait(true);
      // Success leaves PrintMessage as the receipt result; only a failure overwrites it.
      if (error is not null) { _printFailed = true; PrintMessage = "Comanda da cozinha: " + error; }
    }
    finally
    {
      _printing = false;
    }
  }

  /// Só quando a casa tem cozinha de pizza ligada e a venda concluída tem pizza.
  public bool HasPizza => Pos.PizzaKitchen && Done is { } d && d.Lines.Any(l => l.Pizza is not null);

  /// Adapta o resultado offline ao mesmo `Sale` que a impressão recebe.
  private Sale ToSale(Finished f)
  {
    // Empty id and number 0 mark this as a sale with no server record; the timestamp is the moment
    // of conversion, not of the sale.
    return new Sale(
      "",
      0,
      "completed",
      DateTimeOffset.UtcNow.ToString("O", System.Globalization.CultureInfo.InvariantCulture),
      f.Customer?.Id,
      f.Customer?.Name,
      f.Totals.SubtotalCents,
      f.Totals.DiscountCents,
      f.Totals.TotalCents,
      f.Lines.Count,
      PizzaCart.ReceiptItems(f.Lines),
      [.. f.Check.Payload.Select(x => new SalePayment(
        x.Method,
        x.AmountCents ?? 0,
        x.ReceivedCents,
        x.Method == "cash" && x.ReceivedCents is { } received && x.AmountCents is { } amount
          ? received - amount
          : 0,
        x.DueDate,
        x.PaymentMethodId,
        Pos.CompanyPayMethods.FirstOrDefault(c => c.Id == x.PaymentMethodId)?.Name))],
      _s.Me?.User.Name,
      null,
      null,
      null,
      0,
      f.Totals.PromoCents,
      null);
  }

  /// Nova venda (fecha o overlay): reseta a venda e volta ao PDV.
  [RelayCommand]
  private void NewSale()
  {
    Pos.Restart();
    _s.CloseDialog();
  }

  /// Fechar: ignorado enquanto ocupado; com venda concluída, reseta antes de voltar
  /// ao PDV.
  [RelayCommand]
  private void Close()
  {
    // Closing is ignored while a request is in flight, so the sale is not reset during finishing.
    if (Pos.Busy) return;
    if (Pos.Done is not null) Pos.Restart();
    _s.CloseDialog();
  }
}
