using System;
using System.Threading;
using System.Threading.Tasks;
using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>O campo de login do garçom numa conta aberta em nome de outro: resolve o número digitado no garçom da
/// conta.</summary>
public sealed class WaiterLogin
{
    private int _version;

    /// <summary>O texto como o operador o digitou, aparado</summary>
    public string Text { get; private set; } = "";

    /// <summary>O garçom achado, null enquanto não achado</summary>
    public TableWaiterResolved? Resolved { get; private set; }

    /// <summary>Se a conferência está em curso</summary>
    public bool Resolving { get; private set; }

    /// <summary>Por que não achou: "Garçom não encontrado." ou a mensagem do erro; null quando não há o que dizer</summary>
    public string? Error { get; private set; }

    /// <summary>O garçom a mandar na criação; null enquanto não se sabe quem ele é</summary>
    public string? WaiterId => Ready ? Resolved!.UserId : null;

    /// <summary>Se o garçom já foi achado e não há conferência em curso</summary>
    public bool Ready => Resolved is not null && !Resolving;

    /// <summary>A frase fora do campo: procurando, o nome de quem foi achado, ou o erro</summary>
    public string? Status => Resolving ? "Procurando…" : (Resolved is { } r ? r.Name : Error);

    /// <summary>Avisa que o estado mudou: a página redesenha</summary>
    public event EventHandler? Changed;

    /// <summary>Registra o que o operador digitou: o texto aparado mudado zera a resposta e descarta a que atrasar</summary>
    public bool SetText(string? text)
    {
        var clean = (text ?? "").Trim();
        if (clean == Text) return false;
        Text = clean;
        _version++;
        Resolved = null;
        Error = null;
        Resolving = false;
        Changed?.Invoke(this, EventArgs.Empty);
        return true;
    }

    /// <summary>Confere o número. <paramref name="message"/> monta a mensagem do erro da API e é passada pela página
    /// com os textos dela</summary>
    public async Task ResolveAsync(
        Func<string, CancellationToken, Task<TableWaiterResolved>> resolve,
        Func<ApiException, string> message,
        CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(resolve);
        ArgumentNullException.ThrowIfNull(message);
        // sem texto, já conferido ou com conferência em curso, não há o que perguntar
        if (Text is not { Length: > 0 } || Resolved is not null || Resolving) return;
        var version = _version;
        var number = Text;
        Resolving = true;
        Error = null;
        Changed?.Invoke(this, EventArgs.Empty);
        TableWaiterResolved? found = null;
        string? error = null;
        try { found = await resolve(number, ct).ConfigureAwait(true); }
        catch (ApiException ex) when (ex.Code is "waiter_not_found" or "not_found")
        {
            error = "Garçom não encontrado.";
        }
        catch (ApiException ex) { error = message(ex); }
        catch (Exception ex) when (ex is not (OutOfMemoryException or StackOverflowException))
        {
            error = "Não foi possível conferir o login agora. Tente de novo.";
        }
        if (version != _version) return;
        Resolving = false;
        Resolved = found;
        Error = error;
        Changed?.Invoke(this, EventArgs.Empty);
    }
}

/// <summary>Obrigatoriedade do login do garçom numa conta aberta em nome de outro</summary>
public static class WaiterField
{
    /// <summary>O papel do garçom</summary>
    public const string WaiterRole = "waiter";

    /// <summary>Se o garçom é obrigatório: para todo papel que não seja o de garçom, inclusive nenhum</summary>
    public static bool Required(string? role) => !string.Equals(role?.Trim(), WaiterRole, StringComparison.OrdinalIgnoreCase);
}
