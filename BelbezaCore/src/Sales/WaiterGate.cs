using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>El gate de login de una tecla del teclado, sin estado y puro — el mismo en cada modo.
/// <see cref="Caption"/> lleva el modo, que sólo sabe la pantalla.</summary>
public static class WaiterGate
{
    /// <summary>El aviso de <see cref="Confirm"/> sin login.</summary>
    public const string MissingText = "Digite o login do garçom.";
    /// <summary>La recepción del gate.</summary>
    public const string Hint = "Código Garçom";

    /// <summary>
    /// With no waiter required the gate launches directly, without asking.
    /// </summary>
    public static WaiterGateStep Start(bool waiterRequired) => waiterRequired ? WaiterGateStep.Ask : WaiterGateStep.Launch;

    /// <param name="found">Si el login existe y es de garçom.</param>
    public static WaiterGateStep Confirm(string? login, bool found) =>
        string.IsNullOrWhiteSpace(login) ? WaiterGateStep.Missing :
        found ? WaiterGateStep.Launch : WaiterGateStep.Invalid;

    /// <summary>ESC con un login tecleado lo borra; con la recepción vacía, cancela.</summary>
    public static WaiterGateStep Escape(string? login) =>
        string.IsNullOrEmpty(login) ? WaiterGateStep.Cancel : WaiterGateStep.Clear;

    /// <summary>El título del gate: en qué comanda, con la voz del modo.</summary>
    public static string Caption(TableWords words, int number) => "Login do garçom · " + words.One + " " + number;
}
