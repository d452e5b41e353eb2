using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

public sealed partial class CustomerPickerViewModel : ObservableObject
{
    private readonly AppServices _s;
    private readonly PosViewModel _pos;
    private CancellationTokenSource? _cts;

    public ObservableCollection<CustomerOption> Rows { get; } = new();

    public CustomerPickerViewModel(AppServices s, PosViewModel pos)
    {
        _s = s;
        _pos = pos;
        // Starts the first search right away with the empty query, so the list fills before any
        // typing.
        _ = LoadAsync();
    }

    [ObservableProperty] private string _query = "";
    [ObservableProperty] public partial string? Error { get; private set; }
    [ObservableProperty] public partial bool Loading { get; private set; }

    // Cada tecla do cliente agenda uma nova busca; a antiga é cancelada.
    // Sem isso, um pedido lento expirado chega depois do mais novo e
    // mostra uma lista do termo errado.
    partial void OnQueryChanged(string value) => _ = LoadAsync();

    private async Task LoadAsync()
    {
        _cts?.Cancel();
        // Keeps this call's own source in a local, so later checks test this search even after a
        // newer call replaces the field.
        var cts = _cts = new CancellationTokenSource();
        try
        {
            // Debounce: espera a pessoa parar de digitar por um instante.
            await Task.Delay(Query.Length == 0 ? 0 : 250, cts.Token);
            Loading = true;
            var page = await _s.Sales.PickCustomersAsync(Query.Trim(), null, cts.Token);
            // The old rows are cleared only after the new page arrives, so the list keeps its
            // previous rows while a search runs. A cancelled search never touches them.
            Rows.Clear();
            foreach (var c in page.Rows) Rows.Add(c);
            Error = null;
        }
        catch (OperationCanceledException) { }
        catch (ApiException e)
        {
            Error = e.Offline
                ? "Sem internet: não dá para buscar clientes agora. " +
                  "Venda para consumidor final."
                : e.Message;
        }
        finally
        {
            // Só a busca mais recente pode apagar o aviso de espera;
            // uma busca superada terminaria e desligaria o do rival.
            if (!cts.IsCancellationRequested) Loading = false;
        }
    }

    [RelayCommand]
    private void Pick(CustomerOption? c)
    {
        // A null pick clears the sale's customer. The trade name wins over the name when both
        // exist.
        _pos.SetCustomer(c == null ? null : new PickedCustomer(c.Id, c.TradeName ?? c.Name));
        _s.CloseDialog();
    }

    [RelayCommand]
    private void Cancel() => _s.CloseDialog();
}
