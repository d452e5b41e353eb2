using System.Collections.Generic;
using Belbeza.Core.Printing;

namespace Belbeza.Desktop.Services.Printing;

public interface IPrinterHost : IPrinterPorts
{
    /// <summary>
    /// Whether a USB device is present for this target.
    /// </summary>
    bool UsbPresent(PrinterTarget target);
    bool ComPresent(PrinterTarget target);

    /// Filas instaladas no Windows, para o destino de spooler.
    IReadOnlyList<SpoolerPrinter> Queues();
}
