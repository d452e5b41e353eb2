namespace Belbeza.Desktop.Services.Printing;

/// <summary>
/// How the app reaches a printer.
/// </summary>
public enum PrinterLink
{
    Usb,
    Com,
    Network,

    /// Roteada a uma fila instalada no Windows.
    Spooler,
}
