using System.IO;
using System.IO.Ports;
using Belbeza.Core.Scales;

namespace Belbeza.Desktop.Services.Scales;

/// <summary>A balança numa porta COM: o fio por onde o <see cref="ScaleReader"/> pede e lê os quadros.</summary>
public sealed class SerialPortLink : IScaleLink
{
    private readonly SerialPort _port;

    private SerialPortLink(SerialPort port) => _port = port;

    /// <summary>
    /// Abre a porta nos parâmetros dados. Uma porta que não existe, que sumiu ou que outro programa
    /// segura é <see cref="IOException"/>, como o resto da conversa com ela.
    /// </summary>
    public static SerialPortLink Open(string port, SerialSettings settings)
    {
        ArgumentNullException.ThrowIfNull(settings);
        var serial = new SerialPort(port, settings.Baud, settings.Parity switch
        {
            SerialParity.Even => Parity.Even,
            SerialParity.Odd => Parity.Odd,
            SerialParity.Mark => Parity.Mark,
            SerialParity.Space => Parity.Space,
            _ => Parity.None,
        }, settings.DataBits, settings.StopBits switch
        {
            2 => StopBits.Two,
            _ => StopBits.One,
        })
        {
            Handshake = settings.Handshake switch
            {
                SerialHandshake.RtsCts => Handshake.RequestToSend,
                SerialHandshake.XonXoff => Handshake.XOnXOff,
                _ => Handshake.None,
            },
            // Muitas balanças só respondem com DTR e RTS ligados.
            DtrEnable = true,
            RtsEnable = settings.Handshake != SerialHandshake.RtsCts,
            WriteTimeout = 1000,
        };
        try
        {
            serial.Open();
        }
        catch (Exception e) when (e is UnauthorizedAccessException or ArgumentException or InvalidOperationException)
        {
            serial.Dispose();
            throw new IOException(e is UnauthorizedAccessException
                ? $"A porta {port} está em uso por outro programa."
                : $"A porta {port} não pode ser aberta: {e.Message}", e);
        }
        catch
        {
            serial.Dispose();
            throw;
        }
        return new SerialPortLink(serial);
    }

    public void Discard()
    {
        try
        {
            _port.DiscardInBuffer();
            _port.DiscardOutBuffer();
        }
        catch (InvalidOperationException e) { throw Vanished(e); }
    }

    public void Write(ReadOnlySpan<byte> data)
    {
        try { _port.BaseStream.Write(data); }
        catch (TimeoutException e) { throw new IOException("A balança não aceitou o pedido.", e); }
        catch (InvalidOperationException e) { throw Vanished(e); }
    }

    /// <summary>O que chegou dentro do prazo; 0 quando a balança ficou calada.</summary>
    public int Read(Span<byte> buffer, int timeoutMs)
    {
        try
        {
            var wait = Environment.TickCount64 + Math.Max(0, timeoutMs);
            while (_port.BytesToRead == 0)
            {
                if (Environment.TickCount64 >= wait) return 0;
                Thread.Sleep(10);
            }
            return _port.BaseStream.Read(buffer[..Math.Min(buffer.Length, _port.BytesToRead)]);
        }
        catch (InvalidOperationException e) { throw Vanished(e); }
    }

    /// <summary>
    /// Uma porta que some com o cabo fica fechada por baixo, e o SerialPort responde com
    /// InvalidOperationException: vira IOException, a falha de porta que o monitor trata.
    /// </summary>
    private IOException Vanished(InvalidOperationException e) => new($"A porta {_port.PortName} sumiu.", e);

    public void Dispose() => _port.Dispose();
}
