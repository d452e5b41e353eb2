using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>Dialog in which the cashier picks why a sale is being canceled, and optionally
/// takes the sale's cash refund. The reason is the option's text, or the free text once
/// "Outro" is selected.</summary>
public sealed partial class CancelSaleViewModel(AppServices s, Sale sale, SalesViewModel sales) : ObservableObject
{
    /// <summary>The predefined reasons, first one preselected.</summary>
    public static readonly IReadOnlyList<string> Reasons =
    [
        "Erro no registro",
        "Desistência do cliente",
        "Troca de produto"
    ];

    private readonly AppServices _s = s;
    private readonly Sale _sale = sale;
    private readonly SalesViewModel _sales = sales;
    private List<ChipOption>? _options;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsOther))]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    public partial string Choice { get; set; } = Reasons[0];

    [ObservableProperty,
     NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    public partial string Other { get; set; } = "";

    /// <summary>Whether to return the sale's cash from the cashier's open register as a
    /// withdrawal.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(RefundHint))]
    public partial bool RefundCash { get; set; } = true;

    /// <summary>True while the cancellation is being sent.</summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    public partial bool Busy { get; private set; }

    /// <summary>The server's refusal, if any.</summary>
    [ObservableProperty]
    public partial string? Error { get; private set; }

    /// <summary>What happened once the sale was canceled.</summary>
    [ObservableProperty]
    public partial string? Result { get; private set; }

    /// <summary>The reason options as a single-selection chip group.</summary>
    public IReadOnlyList<ChipOption> Options => _options ??=
    [
        .. Reasons.Append("Outro").Select(r => new ChipOption(r, r,
            () => Choice, v => Choice = v))
    ];

    /// <summary>Whether a refund amount should be offered at all.</summary>
    public bool AsksRefund => _sale.CashRefundCents > 0;

    public string Title => Money.SaleNumber(_sale.Number) + " · " + (_sale.CustomerName ?? "Consumidor final");
    public string Total => Money.Brl(_sale.TotalCents);

    /// <summary>The refund checkbox's caption — the amount debited from the cashier's till.</summary>
    public string RefundLabel => "Devolver " + Money.Brl(_sale.CashRefundCents) + " em dinheiro agora";
    /// <summary>What that choice means for the money and the till.</summary>
    public string RefundHint => RefundCash
        ? "A venda é de um caixa já fechado: " + Money.Brl(_sale.CashRefundCents)
          + " saem do seu caixa aberto como estorno."
        : "Nada é lançado no caixa. Use quando o dinheiro não sair da gaveta agora.";

    /// <summary>True once "Outro" is the selected option.</summary>
    public bool IsOther => Choice == "Outro";

    /// <summary>The reason to send: the chosen option, or the typed text, with collapsed
    /// spaces.</summary>
    private string Reason => string.Join(' ',
        (IsOther ? Other : Choice).Split(' ', StringSplitOptions.RemoveEmptyEntries));

    /// <summary>
    /// The reason must be at least three characters after collapsing spaces, so "Outro" with blank
    /// or two-letter text cannot be confirmed. Confirm stays disabled once a result exists, so a
    /// canceled sale is never sent twice.
    /// </summary>
    private bool CanConfirm() => Reason.Length >= 3 && !Busy && Result == null;

    /// <summary>
    /// Each chip reads Choice through its getter, so every chip is refreshed to redraw its selected
    /// state whenever the choice changes.
    /// </summary>
    partial void OnChoiceChanged(string value)
    {
        foreach (var option in Options)
        {
            option.Refresh();
        }
    }

    [RelayCommand]
    private void SetChoice(string value) => Choice = value;

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private async Task ConfirmAsync()
    {
        // Busy disables Confirm and blocks Close while the request is in flight.
        Busy = true;
        // A previous refusal is cleared so it does not linger beside a new attempt.
        Error = null;
        try
        {
            var result = await _s.Sales.CancelAsync(_sale.Id, Reason, RefundCash);
            // Say what actually happened to the money: a sale from a closed register with no
            // open till needs a sangria where the cash came from.
            Result = result.RefundedCents > 0
                ? "Venda cancelada. Estorno de " + Money.Brl(result.RefundedCents) + " no seu caixa."
                : result.RefundPending
                    ? "Venda cancelada. O caixa desta venda já foi fechado e você não tem caixa aberto:"
                      + " se devolveu o dinheiro, registre uma sangria no caixa de onde ele saiu."
                    : "Venda cancelada. Os itens voltaram ao estoque.";
            // The sales list is told only after the server accepted the cancellation; a refusal
            // skips this and leaves the list as it was.
            await _sales.CanceledAsync(result.Sale);
        }
        catch (ApiException ex)
        {
            // The server's refusal is shown in the dialog, which stays open so the cashier can
            // retry or close.
            Error = ex.Message;
        }
        finally
        {
            // Busy is reset even on failure, so a refusal lets the cashier retry and close again.
            Busy = false;
        }
    }

    [RelayCommand]
    private void Close()
    {
        // Closing is ignored while the cancellation is being sent, so the dialog cannot vanish
        // before the outcome is shown.
        if (!Busy)
        {
            _s.CloseDialog();
        }
    }
}
