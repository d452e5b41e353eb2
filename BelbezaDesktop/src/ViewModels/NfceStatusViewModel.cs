using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// A faixa da NFC-e da venda que acabou de fechar: pede a nota (<c>POST /sales/{id}/nfce</c>),
/// acompanha a SEFAZ enquanto está pendente, mostra autorizada ou rejeitada e imprime o DANFE
/// (<c>GET /nfce/{id}/danfe</c>). Uma nota rejeitada é reenviada depois de corrigida no painel
/// (<c>POST /nfce/{id}/resend</c>). Só aparece para quem tem o módulo fiscal.
/// </summary>
public sealed partial class NfceStatusViewModel : ObservableObject
{
    /// <summary>Enquanto pendente, pergunta de novo a cada 2 s, até 5 vezes.</summary>
    private const int PollTries = 5;
    private static readonly TimeSpan PollDelay = TimeSpan.FromSeconds(2);

    private readonly AppServices _s;

    /// <summary>Cada início ou limpeza troca a vez: uma consulta atrasada da venda anterior é descartada.</summary>
    private int _run;
    private string? _saleId;

    public NfceStatusViewModel(AppServices s) => _s = s;

    [ObservableProperty] public partial bool Visible { get; private set; }

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(PrintCommand), nameof(RetryCommand))]
    public partial bool Busy { get; private set; }

    [ObservableProperty] public partial string Text { get; private set; } = "";

    /// <summary>"info", "success", "warning" ou "danger": a tinta da faixa.</summary>
    [ObservableProperty] public partial string Tone { get; private set; } = "";

    /// <summary>O resultado da última impressão do DANFE; nulo antes de imprimir.</summary>
    [ObservableProperty] public partial string? PrintMessage { get; private set; }

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(PrintCommand), nameof(RetryCommand))]
    public partial NfceSummary? Summary { get; private set; }

    /// <summary>Emitir a nota é do módulo fiscal, com nível de operação (e o módulo ativo neste caixa, quando a lista vem).</summary>
    public static bool Enabled(MeInfo? me) =>
        me is not null && me.Level("fiscal") >= 2 && (me.EffectiveModules is null || me.HasModule("fiscal"));

    /// <summary>Pede a NFC-e da venda e acompanha até a SEFAZ responder; autorizada, imprime se a impressão é automática.</summary>
    public async Task StartAsync(string saleId)
    {
        var run = Clear();
        if (!Enabled(_s.Me)) return;
        _saleId = saleId;
        Visible = true;
        await RunAsync(run, () => _s.Sales.EmitNfceAsync(saleId), saleId).ConfigureAwait(true);
        if (run == _run && Summary is { Authorized: true } && _s.Printer.Configured && _s.Printer.AutoPrint)
            await PrintAsync().ConfigureAwait(true);
    }

    /// <summary>Esconde a faixa (venda nova ou venda que não chegou ao servidor).</summary>
    public void Reset() => Clear();

    private int Clear()
    {
        _saleId = null;
        Visible = false;
        Busy = false;
        Summary = null;
        Text = "";
        Tone = "";
        PrintMessage = null;
        return ++_run;
    }

    private async Task RunAsync(int run, Func<Task<NfceSummary>> call, string saleId)
    {
        Busy = true;
        Tone = "info";
        Text = "Emitindo a NFC-e…";
        try
        {
            NfceSummary n;
            try { n = await call().ConfigureAwait(true); }
            // A nota já existe (um reenvio do pedido): vale a que está lá.
            catch (ApiException e) when (e.Code == "nfce_exists")
            {
                n = await _s.Sales.RefreshNfceAsync(saleId).ConfigureAwait(true);
            }
            for (var i = 0; n.Pending && i < PollTries && run == _run; i++)
            {
                await Task.Delay(PollDelay).ConfigureAwait(true);
                if (run != _run) return;
                n = await _s.Sales.RefreshNfceAsync(saleId).ConfigureAwait(true);
            }
            if (run != _run) return;
            Show(n);
        }
        catch (ApiException e)
        {
            if (run != _run) return;
            Tone = e.Offline || e.Code is "signer_unavailable" or "sefaz_unavailable" ? "warning" : "danger";
            Text = e.Offline ? "Sem internet: a NFC-e não foi emitida. Tente de novo quando a conexão voltar." : e.Message;
        }
        finally
        {
            if (run == _run) Busy = false;
        }
    }

    private void Show(NfceSummary n)
    {
        Summary = n;
        var number = "NFC-e nº " + n.Number;
        var test = n.Homologation ? " (homologação, sem valor fiscal)" : "";
        (Tone, Text) = n switch
        {
            { Authorized: true } => ("success", number + " autorizada" + test + "."),
            { Rejected: true } => ("danger", number + " rejeitada: " + (n.RejectionMessage ?? n.RejectionCode ?? "sem motivo informado")
                                             + ". Corrija no painel e reenvie."),
            { Pending: true } => ("warning", number + " pendente: a SEFAZ ainda não respondeu."),
            _ => ("warning", number + ": " + SaleList.NfceLabel(n.Status).ToLower(Money.PtBr) + test + "."),
        };
    }

    private bool CanPrint() => !Busy && Summary is { Authorized: true };

    /// <summary>Imprime o DANFE da nota autorizada.</summary>
    [RelayCommand(CanExecute = nameof(CanPrint))]
    private async Task PrintAsync()
    {
        if (Summary is not { Authorized: true } n) return;
        var run = _run;
        Busy = true;
        try
        {
            var danfe = await _s.Sales.GetDanfeAsync(n.Id).ConfigureAwait(true);
            if (run != _run) return;
            PrintMessage = await _s.Printer.PrintNfceAsync(danfe).ConfigureAwait(true) ?? "NFC-e impressa.";
        }
        catch (ApiException e) { if (run == _run) PrintMessage = e.Message; }
        finally { if (run == _run) Busy = false; }
    }

    private bool CanRetry() => !Busy && _saleId is not null && Summary is not { Authorized: true };

    /// <summary>De novo: reenvia a nota rejeitada, consulta a pendente, ou pede a que não saiu.</summary>
    [RelayCommand(CanExecute = nameof(CanRetry))]
    private async Task RetryAsync()
    {
        if (_saleId is not { } saleId) return;
        var summary = Summary;
        var run = ++_run;
        PrintMessage = null;
        await RunAsync(run, summary switch
        {
            { Rejected: true } => () => _s.Sales.ResendNfceAsync(summary.Id),
            { } => () => _s.Sales.RefreshNfceAsync(saleId),
            null => () => _s.Sales.EmitNfceAsync(saleId),
        }, saleId).ConfigureAwait(true);
    }
}
