using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// Detalhe de um caixa. Abre <c>GET /cash/sessions/{id}</c>, o resumo do caixa com a contagem
/// por modalidade, o movimento e quem fechou. Até a resposta chegar, os totais são os que a
/// linha da lista já trazia. Sem conexão, aparece o aviso “Sem internet”. Imprimir manda o
/// resumo do caixa fechado para a impressora.
/// </summary>
public sealed partial class CashDetailViewModel : ObservableObject
{
    private readonly AppServices _s;

    /// <summary>
    /// Changing Session refreshes every value derived from the detail. Title and Subtitle come only
    /// from Row, which never changes, so they are not listed.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Counts), nameof(HasCounts),
        nameof(Expected), nameof(CountedCash), nameof(Difference),
        nameof(ClosedBy), nameof(ByMethod), nameof(HasByMethod), nameof(TotalReceived))]
    public partial CashSession? Session { get; private set; }

    [ObservableProperty] public partial string? Error { get; private set; }

    /// <summary>
    /// Uma linha por modalidade contada — o que o operador contou, o que o sistema esperava e
    /// a diferença —, mais a linha de Total. Vazio antes de a resposta chegar.
    /// </summary>
    public IReadOnlyList<CashCountResultRow> Counts =>
        CashCountResultRow.Of(Session?.Counts);

    /// <summary>O movimento por modalidade do caixa que já fechou ("Movimento ⇒ Total").</summary>
    public IReadOnlyList<CashMethodTotal> ByMethod =>
        Session?.ByMethod ?? Array.Empty<CashMethodTotal>();
    public bool HasByMethod => ByMethod.Count > 0;
    public string TotalReceived => Money.Brl(CashScreen.TotalReceived(ByMethod));
    public bool HasCounts => Counts.Count > 0;
    public string Title => Money.CashNumber(Row.Number);
    public string Subtitle =>
        $"{Row.OpenedByName} · {SaleListRow.At(Row.OpenedAt, "dd/MM HH:mm")}" +
        (Row.ClosedAt == null ? "" : $" → {SaleListRow.At(Row.ClosedAt, "dd/MM HH:mm")}");

    // Valores que vieram na resposta do detalhe; antes disso, o que a lista já tinha.
    public string Expected => BrlOrDash(Session?.ExpectedCents ?? Row.ExpectedCents);
    public string CountedCash => BrlOrDash(Session?.CountedCents ?? Row.CountedCents);
    /// <summary>
    /// A difference of zero is still formatted. Only a missing value from both the detail and the
    /// row shows '—'.
    /// </summary>
    public string Difference =>
        (Session?.DifferenceCents ?? Row.DifferenceCents) is { } d ? CashClose.DifferenceText(d) : "—";
    /// <summary>Quem fez o fechamento e a observação, quando havia uma.</summary>
    public string? ClosedBy => Session?.ClosedByName is { } by
        ? "Fechado por " + by + (Session!.ClosingNote is { Length: > 0 } note ? " · " + note : "")
        : null;

    /// <summary>Só faz sentido imprimir um caixa que fechou.</summary>
    public bool CanPrint => _s.Printer.Configured && !Row.Open;

    [ObservableProperty] public partial string? PrintMessage { get; private set; }

    public CashDetailViewModel(AppServices s, CashSessionRow row)
    {
        _s = s;
        Row = row;
        // The load starts from the constructor and is not awaited. Until it finishes, Expected,
        // CountedCash and Difference fall back to the list row's values, and Counts stays empty.
        _ = LoadAsync();
    }

    public CashSessionRow Row { get; }

    /// <summary>Valor em reais, ou '—' se não veio.</summary>
    private static string BrlOrDash(long? cents) => cents is { } c ? Money.Brl(c) : "—";

    private async Task LoadAsync()
    {
        try
        {
            Session = await _s.Api.GetAsync(
                $"/cash/sessions/{Row.Id}", BelbezaJson.Default.CashSession);
        }
        catch (ApiException e)
        {
            // When offline, a fixed message replaces the exception text, since the details can
            // only arrive once the connection returns.
            Error = e.Offline ? "Sem internet: os detalhes aparecem quando a conexão voltar." : e.Message;
        }
    }

    [RelayCommand]
    private async Task PrintAsync()
    {
        // Session is read once, so the summary that gets printed is the one present when the
        // command started. Before the detail arrives there is nothing to print, even when CanPrint
        // is true.
        var session = Session;
        if (session is null) return;
        PrintMessage = "Imprimindo…";
        // A null result from the printer means success. Any other string is shown as it is.
        PrintMessage = await _s.Printer.PrintCashCloseAsync(session, _s.Me?.Company)
            ?? "Resumo impresso.";
    }

    [RelayCommand]
    private void Close() => _s.CloseDialog();
}
