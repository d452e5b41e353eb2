using CommunityToolkit.Mvvm;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.Sqlite;
using Belbeza.Core;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// Configuracoes do PDV neste computador: impressora, balanca, aparencia, sincronismo e atualizacao.
/// </summary>
public sealed partial class SettingsViewModel : ObservableObject, IActivatable
{
    private readonly AppServices s;
    private readonly ShellViewModel shell;

    public SettingsViewModel(AppServices s, ShellViewModel shell)
    {
        this.s = s; this.shell = shell;
        // The child cards are created once here and live as long as this view model; Activated
        // only reloads them.
        Hub = new HubCentralCardViewModel(s);
        Fee = new TableFeeSettingsViewModel(s);
        TableOptions = new TableOptionsSettingsViewModel(s);
        SaleOptions = new SaleOptionsSettingsViewModel(s);
    }

    public string Company => s.Identity.CompanyName ?? "";
    public string Operator => s.Operator ?? "";
    public string Version => AppInfo.Version;
    public string Machine => Environment.MachineName;

    /// <summary>Onde o aparelho guarda a chave secreta da Central, pra o gerente conferir quando precisar.</summary>
    public string KeyStorage =>
        s.Identity.KeyStorage == "tpm" ? "Chip de segurança (TPM)" : "Protegida pelo Windows";
    /// <summary>
    /// Exposed directly so the view binds to the update service's own state.
    /// </summary>
    public UpdateService Updates => s.Updates;
    public HubCentralCardViewModel Hub { get; }
    public TableFeeSettingsViewModel Fee { get; }
    public TableOptionsSettingsViewModel TableOptions { get; }
    public SaleOptionsSettingsViewModel SaleOptions { get; }
    public string PrinterSummary => s.Printer.Summary;

    /// <summary>Trocar ou ligar a impressora mexe em todo o PDV: so gerente e administrador.</summary>
    public bool CanManagePrinters => s.Me?.IsManager ?? false;

    [RelayCommand]
    private void OpenPrinters() => shell.Open(Route.Printers);

    /// <summary>A linha so aparece para quem pode ver a balanca.</summary>
    public bool ShowScale => s.Me?.CanSeeScale ?? false;

    public string ScaleSummary => s.Scale.Settings is { } scale
        ? (scale.Model?.DisplayName ?? scale.ProtocolId) + " · " + scale.Port
        : "Nenhuma balança configurada";

    /// <summary>Quem pode configurar (gerente/admin) ve o que a tela faz; os outros, quem pode.</summary>
    public string ScaleHint => (s.Me?.CanConfigureScale ?? false)
        ? "Detectar, testar o peso ao vivo e ajustar porta, velocidade e protocolo."
        : "Só gerente ou administrador configuram a balança.";

    [RelayCommand]
    private void OpenScales() => shell.Open(Route.Scales);

    /// <summary>
    /// Writes straight through to the printer service, so the setting takes effect without a save
    /// step.
    /// </summary>
    public bool AutoPrint { get => s.Printer.AutoPrint; set { s.Printer.AutoPrint = value; OnPropertyChanged(); } }
    [ObservableProperty] public partial string? PrintMessage { get; private set; }

    [RelayCommand]
    private async Task TestPrintAsync()
    {
        // The interim text is replaced by the printer's error text, or by the success text when
        // the printer returns null.
        PrintMessage = "Imprimindo…";
        PrintMessage = await s.Printer.PrintTestAsync(s.Me?.Company) ?? "Teste enviado. Confira o papel.";
    }

    // ---------- Aparencia ----------

    /// <summary>Alta / Leve (Visuals). Mostra a recomendacao pra este computador.</summary>
    public string VisualMode
    {
        get => Visuals.Mode;
        // VisualHint depends on the current mode, so it is raised together with VisualMode.
        set { Visuals.Save(s.Store, value); OnPropertyChanged(); OnPropertyChanged(nameof(VisualHint)); }
    }

    public string VisualHint =>
        (Visuals.HardwareSupportsRich
            ? "Este computador aguenta a Alta qualidade."
            : "Recomendado para este computador: Leve (mais rápida).")
        + (Visuals.IsRich ? " Em uso: Alta." : " Em uso: Leve.");

    /// <summary>Quantos produtos o catalogo local tem.</summary>
    [ObservableProperty] public partial int Products { get; private set; }
    [ObservableProperty] public partial string? SyncMessage { get; private set; }
    [ObservableProperty] public partial bool Busy { get; private set; }

    /// <summary>
    /// Printer and scale texts are raised again because they may have changed on their own screens
    /// while this one was hidden.
    /// </summary>
    public void Activated()
    {
        OnPropertyChanged(nameof(PrinterSummary));
        OnPropertyChanged(nameof(ShowScale));
        OnPropertyChanged(nameof(ScaleSummary));
        OnPropertyChanged(nameof(ScaleHint));
        _ = CountAsync();
        // The Central card polls only while this screen is active; Deactivated stops it.
        Hub.Start();
        _ = Fee.LoadAsync();
        _ = TableOptions.LoadAsync();
        _ = SaleOptions.LoadAsync();
    }

    /// <summary>
    /// Pairs with Hub.Start in Activated, so leaving the screen stops the card.
    /// </summary>
    public void Deactivated() => Hub.Stop();

    private async Task CountAsync() => Products = await s.Products.CountAsync();

    /// <summary>
    /// O botao de atualizar: sobe o que esta parado e traz o catalogo de novo do painel.
    /// </summary>
    [RelayCommand]
    private async Task SyncAsync()
    {
        // Busy is cleared in finally, so the button is released even when the sync throws.
        Busy = true;
        try
        {
            var result = await s.SyncNowAsync();
            await CountAsync();

            // Sales sent before a failure are still reported, e.g. 2 sent then offline ends with
            // "Antes de cair: 2 vendas enviadas."
            string? sent = result.Sent > 0 ? $"{result.Sent} {(result.Sent == 1 ? "venda enviada" : "vendas enviadas")}" : null;
            // Offline nao e erro: vira a frase de quem esta sem rede. Outro problema volta como veio.
            SyncMessage = result.Offline
                ? "Sem internet: não foi possível sincronizar agora. O PDV tenta de novo sozinho quando a conexão voltar." + (sent is null ? "" : " Antes de cair: " + sent + ".")
                : result.Problem is null
                    ? $"Sincronizado: {result.Products} {(result.Products == 1 ? "produto atualizado" : "produtos atualizados")}{(sent is null ? "." : ", " + sent + ".")}"
                    : result.Problem + (sent is null ? "" : " (" + sent + ".)");

            // O que ficou preso e dito a parte, junto da frase.
            int pending = await s.PendingSalesAsync();
            // Pending sales are not mentioned when offline, since the offline text already says
            // sync will retry.
            if (!result.Offline && pending > 0)
                SyncMessage += $" {pending} {(pending == 1 ? "venda ainda aguarda" : "vendas ainda aguardam")} envio.";
        }
        catch (SqliteException)
        {
            // Driver de banco nao e mensagem para a equipe: vira a frase generica.
            SyncMessage = "Não foi possível ler o banco deste computador. Tente de novo; se continuar, avise o suporte.";
        }
        finally { Busy = false; }
    }

    /// <summary>
    /// Shares SyncMessage with sync, so the last of the two actions decides the text shown.
    /// </summary>
    [RelayCommand]
    private async Task CheckUpdateAsync()
    {
        await s.Updates.CheckAsync();
        SyncMessage = s.Updates.Available is { } v ? "Versão " + v + " disponível."
                                                  : "Você está na versão mais recente.";
    }

    /// <summary>
    /// Desconecta este PDV do estabelecimento, depois de confirmar.
    /// As vendas sem envio sao perdidas de vez se desconectar, por isso o aviso diz o numero exato.
    /// </summary>
    [RelayCommand]
    private async Task LeaveStoreAsync()
    {
        // The exact count is read before the dialog opens so the warning names it; zero or a
        // negative count gives the plain disconnect text.
        int unsent = await s.UnsentSalesAsync();
        string detail = unsent <= 0
            ? $"Este computador deixa de ser um PDV de {Company}. Para voltar, gere um novo código no painel."
            : $"Há {unsent} {(unsent == 1 ? "venda feita sem internet que ainda não foi enviada" : "vendas feitas sem internet que ainda não foram enviadas")}. Se desconectar agora, elas serão perdidas.";
        // Nothing is removed here: s.LeaveStoreAsync runs only if the user confirms in the dialog.
        s.ShowDialog(new ConfirmViewModel(s, "Desconectar este PDV?", detail, "Desconectar",
            true, s.LeaveStoreAsync));
    }
}
