using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>Primeiro passo da janela: o código de oito caracteres de quem manda no estoque.</summary>
public sealed partial class PairingViewModel : ObservableObject
{
    private readonly AppServices s;
    private readonly Action onPaired;

    public PairingViewModel(AppServices s, Action onPaired)
    { this.s = s; this.onPaired = onPaired; code = ""; }

    /// <summary>Como chega do usuário: maiúsculas, alfanumérico, hífen inserido no meio.</summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ConnectCommand))]
    private string code;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ConnectCommand))]
    private bool busy;

    [ObservableProperty]
    private string? error;

    /// <summary>Só o que entra na conta, do jeito que o Belbeza-Server gerou.</summary>
    private string Clean => new(Code.Where(char.IsAsciiLetterOrDigit).Select(char.ToUpperInvariant).Take(8).ToArray());

    partial void OnCodeChanged(string value)
    {
        // Clean drops the hyphen and any symbols, keeps at most eight characters and uppercases
        // them, so re-formatting its own output is stable.
        var c = Clean;
        var pretty = c.Length > 4 ? c[..4] + "-" + c[4..] : c;
        // Writing Code again re-enters this handler with the formatted text, so returning here
        // avoids clearing Error twice and stops the loop once pretty equals value. Example:
        // "abcd1234x" becomes "ABCD-1234".
        if (pretty != value) { Code = pretty; return; }
        Error = null;
    }

    /// <summary>
    /// Busy is part of the rule so the button stays disabled while a pairing call is in flight.
    /// </summary>
    private bool CanConnect() => Clean.Length == 8 && !Busy;

    [RelayCommand(CanExecute = nameof(CanConnect))]
    private async Task ConnectAsync()
    {
        Busy = true; Error = null;
        try
        {
            var host = Environment.MachineName;
            // The machine name is cut to at most 60 characters before it is sent with the code.
            await s.Api.PairAsync(Clean, host[..Math.Min(60, host.Length)]).ConfigureAwait(true);
            // ConfigureAwait(true) keeps the callback and property updates on the UI thread.
            onPaired();
        }
        catch (ApiException e) { Error = e.Message; }   // código errado, parado, já usado — o texto do servidor diz qual
        catch (System.Security.Cryptography.CryptographicException) { Error = "Não foi possível criar a chave de segurança deste computador."; }
        finally { Busy = false; }
    }
}
