/*
 * Records a manual receivable or payable entry. Amount and due date are masked as the user types.
 * Saving is enabled only when there is a description, a positive amount and a date that parses.
 * Saving posts the entry under a request id fixed for this dialog, closes the dialog and reloads
 * the owning finance list. An API error instead stays on the dialog as Error.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// Lançamento manual de uma conta a receber ou a pagar: descrição, valor, vencimento e observação.
public sealed partial class NewEntryViewModel : ObservableObject
{
    private readonly AppServices _s;
    private readonly FinanceViewModel _owner;

    // Um id por lançamento: o reenvio depois de uma falha de rede é deduplicado pelo servidor.
    private readonly string _requestId = Guid.NewGuid().ToString();

    public NewEntryViewModel(AppServices s, FinanceViewModel owner, string kind)
    {
        _s = s;
        _owner = owner;
        Kind = kind;
    }

    /// "receivable" ou "payable".
    public string Kind { get; }

    /// <summary>
    /// Any kind other than "payable" gets the receivable title.
    /// </summary>
    public string Title => Kind == "payable" ? "Nova conta a pagar" : "Nova conta a receber";

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))] private string description = "";
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))] private string amount = "";
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))] private string dueDate = Docs.FormatDateBr(Payments.TodaySp());
    [ObservableProperty] private string note = "";

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))] public partial bool Busy { get; private set; }
    [ObservableProperty] public partial string? Error { get; private set; }

    /// <summary>
    /// Writes back only when the mask changed the text. That assignment raises this handler again
    /// with the masked value.
    /// </summary>
    partial void OnAmountChanged(string value)
    {
        var masked = Money.MaskMoney(value);
        if (masked != value) Amount = masked;
    }

    partial void OnDueDateChanged(string value)
    {
        var masked = Docs.MaskDate(value);
        if (masked != value) DueDate = masked;
    }

    /// <summary>
    /// These checks are what make the non-null assertions on amount and date in SaveAsync hold,
    /// since the command runs only when this returns true.
    /// </summary>
    private bool CanSave() => !Busy && Description.Trim().Length > 0
        && Money.MaskToCents(Amount) is > 0 && Docs.ParseDateBr(DueDate) is not null;

    [RelayCommand(CanExecute = nameof(CanSave))]
    private async Task SaveAsync()
    {
        // Busy also disables the command and keeps Close from dismissing the dialog until the
        // request ends.
        Busy = true; Error = null;
        try
        {
            var body = new FinanceEntryInput(_requestId, Kind, Description.Trim(), null, null,
                Money.MaskToCents(Amount)!.Value, Docs.ToIso(Docs.ParseDateBr(DueDate)!.Value),
                Note.Trim() is { Length: > 0 } n ? n : null);
            // Resuming on the captured context keeps the dialog close and the Error and Busy
            // updates on the UI thread.
            await _s.Api.PostAsync<FinanceEntryInput, FinanceEntry>("/finance/entries", body,
                BelbezaJson.Default.FinanceEntryInput, BelbezaJson.Default.FinanceEntry).ConfigureAwait(true);
            _s.CloseDialog();
            // A lista do financeiro mostra o lançamento novo.
            await _owner.LoadAsync(0);
        }
        catch (ApiException ex) { Error = ex.Message; }
        finally { Busy = false; }
    }

    [RelayCommand]
    private void Close()
    {
        // Durante o envio a tela fica, para o resultado ter onde aparecer.
        if (!Busy) _s.CloseDialog();
    }
}
