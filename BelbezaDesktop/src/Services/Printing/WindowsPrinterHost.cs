using System.Net;
using System.Net.Sockets;
using Belbeza.Core;
using Belbeza.Core.Printing;

namespace Belbeza.Desktop.Services.Printing;

/// <summary>
/// Estado físico da impressora no Windows: as filas do spooler, as portas USB de impressão, as portas
/// seriais e as portas TCP/IP.
/// </summary>
internal sealed class WindowsPrinterHost : IPrinterHost, IPrinterPorts
{
    /// <summary>Se a porta USB do alvo ainda é encontrada no SO.</summary>
    public bool UsbPresent(PrinterTarget target)
        => LocalPrinters.ResolveUsb(target) is not null;

    /// <summary>Se a porta serial do alvo ainda é encontrada no SO.</summary>
    public bool ComPresent(PrinterTarget target)
        => LocalPrinters.ResolveCom(target) is not null;

    /// <summary>
    /// As filas do spooler do Windows, ou nenhuma quando a leitura falha.
    /// </summary>
    public IReadOnlyList<SpoolerPrinter> Queues()
    {
        try
        {
            return PrinterNative.SpoolerPrinters();
        }
        catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or InvalidOperationException or ArgumentException)
        {
            return Array.Empty<SpoolerPrinter>();
        }
    }

    /// <summary>
    /// Nomes das portas USB de impressão presentes no SO, ou nenhum quando a leitura falha.
    /// </summary>
    public IReadOnlyCollection<string> PresentUsbPorts()
    {
        try
        {
            return PrinterNative.UsbPrintPorts();
        }
        catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or InvalidOperationException)
        {
            return Array.Empty<string>();
        }
    }

    /// <summary>
    /// Se a porta serial com esse nome existe no SO.
    /// </summary>
    public bool SerialPortPresent(string port)
        => PrinterNative.SerialPortPresent(port);

    /// <summary>
    /// O host e a porta de uma porta TCP/IP exposta pelo Windows, ou null se ela não for desse tipo.
    /// </summary>
    public (string Host, int Port)? TcpPort(string portName) => PrinterNative.TcpPort(portName);

    /// <summary>
    /// Tenta abrir uma conexão TCP com o host e a porta dentro do tempo limite.
    /// </summary>
    public async Task<bool> TcpOpenAsync(string host, int port, TimeSpan timeout, CancellationToken ct)
    {
        // Disposed on every exit, so the timer behind CancelAfter never outlives the call.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        try
        {
            cts.CancelAfter(timeout);
            IPAddress? ip;
            if (!IPAddress.TryParse(host, out var literal))
            {
                // Resolvido e limitado pelo mesmo tempo, um DNS lento não prende a leitura atrás dele.
                ip = (await Dns.GetHostAddressesAsync(host, cts.Token).ConfigureAwait(false)).FirstOrDefault();
            }
            else
            {
                ip = literal;
            }

            if (ip is null)
            {
                return false;
            }

            using var client = new TcpClient();
            // The token carries both the caller's cancellation and the timeout, so a host that
            // never answers is abandoned after the timeout instead of hanging the probe.
            await client.ConnectAsync(ip, port, cts.Token).ConfigureAwait(false);
            return true;
        }
        catch (OperationCanceledException) when (!ct.IsCancellationRequested)
        {
            return false;
        }
        catch (Exception ex) when (ex is SocketException or ObjectDisposedException or InvalidOperationException or System.Security.Authentication.AuthenticationException)
        {
            return false;
        }
    }
}
