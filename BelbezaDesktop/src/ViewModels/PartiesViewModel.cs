/*
 * Lists customers or suppliers through one view model, with PartyKind supplying the route, the
 * labels and the permission module. Changes to the query or the status start LoadAsync. Each load
 * cancels the previous one through the shared _cts, replaces Rows with the first page and keeps
 * the server's cursor in _next. LoadMoreAsync then appends the following pages using that cursor.
 * The editor dialogs receive this view model along with the services.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>Clientes e fornecedores repartem a mesma tela — cadastro é o mesmo, muda o grupo e as rotas.</summary>
public sealed record PartyKind(string Module, string Base, string One, string Title, string DeleteHint)
{
    public static readonly PartyKind Customers = new("customers", "/customers", "cliente", "Clientes", "Ele sai da lista; o histórico de vendas é mantido.");
    public static readonly PartyKind Suppliers = new("suppliers", "/suppliers", "fornecedor", "Fornecedores", "Ele sai da lista; o histórico de compras é mantido.");
    public bool IsCustomers => Module == "customers";
}

/// <summary>Uma linha da tabela, já no formato em que aparece: documento e telefone com máscara, só o que cabe.</summary>
public sealed record PartyListRow(PartyRow R)
{
    /// <summary>Fantasia e razão, na mesma célula — na rua o dono fala pela fantasia.</summary>
    public string Name => string.IsNullOrEmpty(R.TradeName) ? R.Name : R.Name + " · " + R.TradeName;
    public string Document => Docs.MaskDocument(R.Document);
    /// <summary>
    /// The WhatsApp number is preferred over the plain phone, and an empty masked result is shown
    /// as a dash.
    /// </summary>
    public string Phone => Docs.MaskPhone(R.Whatsapp ?? R.Phone) is { Length: > 0 } p ? p : "—";
    public string City => R.City is null ? "—" : R.City + (R.State is null ? "" : "/" + R.State);
    public bool Active => R.Active;
}

/// <summary>/customers e /suppliers.</summary>
public sealed partial class PartiesViewModel : ObservableObject, IActivatable
{
    public PartyKind Kind { get; }
    public AppServices Services { get; }

    public ObservableCollection<PartyListRow> Rows { get; } = [];

    public PartiesViewModel(AppServices s, PartyKind kind) { Kind = kind; Services = s; }

    [ObservableProperty]
    private string query = "";
    /// <summary>
    /// Typing waits 300 ms before fetching, and each keystroke cancels the pending load, so only
    /// the last pause reaches the server.
    /// </summary>
    partial void OnQueryChanged(string value) => _ = LoadAsync(300);

    [ObservableProperty]
    private string status = "active";
    partial void OnStatusChanged(string value) => _ = LoadAsync();

    [ObservableProperty] private string countText = "";
    [ObservableProperty] private bool hasMore;
    [ObservableProperty] private string? error;

    /// <summary>
    /// This is the cursor the server returned for the next page, and null means the list is
    /// complete.
    /// </summary>
    private string? _next;
    private CancellationTokenSource? _cts;

    /// <summary>
    /// With no signed-in user the level is 0, so New stays disabled because editing requires level
    /// 2 or higher.
    /// </summary>
    public int Level => Services.Me?.Level(Kind.Module) ?? 0;
    public bool CanEdit => Level >= 2;
    public string NewLabel => "Novo " + Kind.One;

    public void Activated() => _ = LoadAsync();

    public async Task LoadAsync(int delayMs = 0)
    {
        _cts?.Cancel();
        // The token is kept in a local variable so this call still checks its own cancellation
        // after a newer load replaces _cts.
        var cts = _cts = new CancellationTokenSource();
        try
        {
            if (delayMs > 0) await Task.Delay(delayMs, cts.Token).ConfigureAwait(true);
            var page = await Services.Api.GetAsync(
                    Kind.Base + BelbezaApi.Query(("q", Query.Trim() is { Length: > 0 } q ? q : null), ("status", Status)), BelbezaJson.Default.PartyPage, cts.Token)
                .ConfigureAwait(true);
            // A response that arrives after a newer load has started is dropped, so stale results
            // never overwrite the rows.
            if (cts.IsCancellationRequested) return;
            Rows.Clear();
            foreach (var r in page.Rows) Rows.Add(new(r));
            _next = page.Next;
            HasMore = _next is not null;
            // A total of 1 gives "1 cliente" and a total of 12 gives "12 clientes", while a
            // negative total leaves the text empty.
            CountText = page.Total >= 0 ? page.Total == 1 ? "1 " + Kind.One : $"{page.Total} {Kind.Title.ToLowerInvariant()}" : "";
            Error = null;
        }
        catch (OperationCanceledException) { }
        catch (ApiException e) { Error = Denied.Of(Services, e, Kind == PartyKind.Suppliers ? Route.Suppliers : Route.Customers) ?? (e.Offline ? "Sem internet: os cadastros aparecem quando a conexão voltar." : e.Message); }
    }

    [RelayCommand]
    private async Task LoadMoreAsync()
    {
        if (_next is null) return;
        try
        {
            // The same query and status are sent with the stored cursor, and the new rows are
            // appended instead of replacing the list.
            var page = await Services.Api.GetAsync(
                    Kind.Base + BelbezaApi.Query(("q", Query.Trim() is { Length: > 0 } q ? q : null), ("status", Status), ("cursor", _next)), BelbezaJson.Default.PartyPage)
                .ConfigureAwait(true);
            foreach (var r in page.Rows) Rows.Add(new(r));
            _next = page.Next;
            HasMore = _next is not null;
        }
        catch (ApiException e) { Error = e.Message; }
    }

    [RelayCommand]
    private void New()
    {
        // A null id opens the editor for a new record.
        if (CanEdit) Services.ShowDialog(new PartyEditorViewModel(Services, this, null));
    }

    [RelayCommand]
    private void Open(PartyListRow? row)
    {
        if (row is not null) Services.ShowDialog(new PartyEditorViewModel(Services, this, row.R.Id));
    }
}
