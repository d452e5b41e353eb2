using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>El flujo de la tecla ✓ del teclado, puro y probado: qué pasa con el número según
/// <see cref="TableKeypad.Decide"/> y, si la decisión lanza con garçom obligatorio, el login.
/// <list type="bullet">
///   <item>None: nada.</item>
///   <item>NotOpen: la comanda no está abierta — se olvida la decisión y se muestra el letrero.</item>
///   <item>Las demás, sin login: se ejecutan de una.</item>
///   <item>Con login: se pide; el flujo se queda en Login y el próximo ✓ ejecuta sólo con <c>loginReady</c>.</item>
/// </list></summary>
public sealed class TableKeypadFlow
{
    /// <summary>El teclado del número de la comanda.</summary>
    public TableKeypad Pad { get; } = new();
    /// <summary>
    /// Starts at its default value; Login is only entered through Confirm and left through
    /// BackToNumber or Reset.
    /// </summary>
    public TableKeypadStage Stage { get; private set; }
    /// <summary>
    /// Kept across the login step so the later ✓ can run the decision captured before the login.
    /// </summary>
    public TableKeypadDecision? Pending { get; private set; }

    /// <summary><paramref name="waiterRequired"/> pide el login del garçom antes de lanzar; parado en Login,
    /// <paramref name="loginReady"/> dice que el login ya está hecho (<see cref="TableKeypadStep.Run"/>).</summary>
    public TableKeypadStep Confirm(IEnumerable<TableSummary> accounts, bool sequential, bool waiterRequired, bool loginReady = false)
    {
        // While in Login the typed number is not read again; without a pending decision or a
        // finished login the key does nothing.
        if (Stage == TableKeypadStage.Login)
            return Pending != null && loginReady ? TableKeypadStep.Run : TableKeypadStep.None;
        var decision = Pad.Confirm(accounts, sequential);
        switch (decision.Kind)
        {
            case TableKeypadKind.None:
                return TableKeypadStep.None;
            case TableKeypadKind.NotOpen:
                // A refused ticket clears any earlier pending decision, so it cannot be run by
                // mistake later.
                Pending = null;
                return TableKeypadStep.NotOpen;
            default:
                Pending = decision;
                // Only decisions that launch need the waiter login; the others run right away even
                // when a waiter is required.
                if (decision.Launches && waiterRequired) { Stage = TableKeypadStage.Login; return TableKeypadStep.AskLogin; }
                return TableKeypadStep.Run;
        }
    }

    /// <summary>De vuelta al número: la decisión del ✓ siguiente como al abrir.</summary>
    public void BackToNumber() { Stage = TableKeypadStage.Number; Pending = null; }

    /// <summary>Después de los registros: visor limpio y de vuelta al número.</summary>
    public void Reset() { Pad.Clear(); BackToNumber(); }
}
