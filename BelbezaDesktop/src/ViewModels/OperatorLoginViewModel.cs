using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>Login do operador neste PDV.</summary>
public sealed partial class OperatorLoginViewModel : ObservableObject
{
  private AppServices s;
  private string password;

  public OperatorLoginViewModel(AppServices s)
  {
    this.s = s;
    email = s.Identity.OperatorEmail ?? "";
    password = "";
  }

  /// Login sem @: letras e dígitos, com . _ - só no meio.
  private static readonly Regex LoginPattern = new("^(?:[a-z0-9]{2,12}|[a-z0-9][a-z0-9._-]{1,30}[a-z0-9])$",
    RegexOptions.IgnoreCase);

  /// <summary>Nome da loja a que este PDV está ligado.</summary>
  public string Company => s.Identity.CompanyName ?? "";

  /// <summary>E-mail ou login do operador.</summary>
  [ObservableProperty, NotifyCanExecuteChangedFor(nameof(EnterCommand))]
  private string email;

  public string Password
  {
    get => password;
    // Typing in the password clears the wrong-login flag and rechecks whether Enter is allowed.
    set { password = value; Wrong = false; EnterCommand.NotifyCanExecuteChanged(); }
  }

  [ObservableProperty, NotifyCanExecuteChangedFor(nameof(EnterCommand))]
  public partial bool Busy { get; private set; }
  [ObservableProperty] public partial string? Error { get; private set; }
  [ObservableProperty] public partial bool Wrong { get; private set; }

  partial void OnEmailChanged(string value) => Wrong = false;

  /// <summary>
  /// Any text with @ is accepted as an e-mail; otherwise the trimmed text must match LoginPattern.
  /// The password must be 1 to 128 characters.
  /// </summary>
  private bool CanEnter() => (Email.Contains('@') || LoginPattern.IsMatch(Email.Trim()))
    && Password.Length is >= 1 and <= 128 && !Busy;

  // Só habilitado com os dois campos válidos e desligado enquanto o login está em andamento.
  [RelayCommand(CanExecute = nameof(CanEnter))]
  private async Task EnterAsync()
  {
    // Busy disables Enter while the call runs, so a second click cannot start another login;
    // finally turns it back on after any result.
    Busy = true; Error = null; Wrong = false;
    try
    {
      await s.OperatorLoginAsync(Email, Password);
    }
    catch (ApiException ex) when (ex.Code == "invalid_login") { Wrong = true; }
    catch (ApiException ex) { Error = ex.Message; }
    finally { Busy = false; }
  }

  [RelayCommand]
  private void ClearEmail() => Email = "";

  // Desconectar este PDV: confirma antes, avisando das vendas feitas sem internet ainda não enviadas.
  [RelayCommand]
  private async Task LeaveStoreAsync()
  {
    // The unsent count is read before the dialog, so the warning reflects the queue at the moment
    // of the click.
    int queued = await s.UnsentSalesAsync();
    string message = queued > 0
      ? $"Há {queued} {(queued == 1 ? "venda feita sem internet que ainda não foi enviada" : "vendas feitas sem internet que ainda não foram enviadas")}. Se desconectar agora, elas serão perdidas. Entre e aguarde o envio antes de desconectar."
      : "Este computador deixa de ser um PDV de " + Company + ". Para voltar, gere um novo código no painel.";
    s.ShowDialog(new ConfirmViewModel(s, "Usar com outra empresa?", message, "Desconectar",
      danger: true, onConfirm: s.LeaveStoreAsync));
  }
}
