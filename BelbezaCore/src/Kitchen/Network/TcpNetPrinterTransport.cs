/*
 * Talks to network printers over raw TCP, opening a fresh connection for each call and disposing
 * it before returning. The reachability check only connects, the status check connects and then
 * exchanges one request and reply, and the send connects, writes the whole payload, flushes and
 * half-closes. In both probes the caller's token is linked with a timeout, so a timeout becomes a
 * false or null result while caller cancellation still throws.
 */
using System.Net;
using System.Net.Sockets;

namespace Belbeza.Core.Kitchen.Network;

/// <summary>Real raw‑TCP transport. One short‑lived connection per call: pump or reachability probe.</summary>
public sealed class TcpNetPrinterTransport : INetPrinterTransport
{
    /// <summary>Process‑wide instance; the transport owns no state.</summary>
    public static TcpNetPrinterTransport Instance { get; } = new();

    /// <summary>Connect upper bound.</summary>
    public static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(3);

    /// <summary>Write upper bound: past it the connection is abandoned.</summary>
    public static readonly TimeSpan WriteTimeout = TimeSpan.FromSeconds(10);

    /// <inheritdoc />
    public async Task<bool> IsOpenAsync(IPEndPoint endpoint, TimeSpan timeout, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(endpoint);
        using var client = new TcpClient(endpoint.AddressFamily);
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        // This single deadline covers the whole connect attempt, so a host that never answers
        // yields false after the timeout instead of waiting for the OS connect limit.
        cts.CancelAfter(timeout);
        try
        {
            await client.ConnectAsync(endpoint, cts.Token).ConfigureAwait(false);
            return true;
        }
        catch (Exception e) when (e is SocketException or OperationCanceledException or IOException)
        {
            // The linked token fires on either the timeout or the caller, so this rethrows only
            // for caller cancellation and reports every other failure as closed.
            ct.ThrowIfCancellationRequested();
            return false;
        }
    }

    /// <inheritdoc />
    public async Task<bool?> EscPosStatusAsync(IPEndPoint endpoint, TimeSpan timeout, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(endpoint);
        using var client = new TcpClient(endpoint.AddressFamily);
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        // The same source also bounds the write and read below, so the timeout spans the whole
        // exchange rather than each step.
        cts.CancelAfter(timeout);
        try
        {
            await client.ConnectAsync(endpoint, cts.Token).ConfigureAwait(false);
        }
        catch (Exception e) when (e is SocketException or OperationCanceledException or IOException)
        {
            // Null means no TCP connection at all, unlike the false results below, which mean the
            // port answered but the reply was missing or unusable.
            ct.ThrowIfCancellationRequested();
            return null; // unreachable
        }
        try
        {
            var stream = client.GetStream();
            await stream.WriteAsync(new byte[] { 0x10, 0x04, 0x01 }, cts.Token).ConfigureAwait(false);
            var buf = new byte[8];
            var n = await stream.ReadAsync(buf, cts.Token).ConfigureAwait(false);
            // A zero-byte read means the peer closed without replying, which counts as not OK;
            // only the first byte is judged, for example 0x12 & 0x93 is 0x12 and passes, while
            // 0x13 fails on bit 0.
            return n > 0 && EscPosStatusOk(buf[0]);
        }
        catch (Exception e) when (e is SocketException or OperationCanceledException or IOException)
        {
            ct.ThrowIfCancellationRequested();
            return false; // hears TCP, cannot talk protocol: device‑level problem
        }
    }

    /// <summary>ESC/POS real‑time status, byte 0: the fixed bits must match (bits 0 and 7 clear, bits 1 and 4 set).</summary>
    public static bool EscPosStatusOk(byte b) => (b & 0b1001_0011) == 0b0001_0010;

    /// <inheritdoc />
    public async Task SendAsync(IPEndPoint endpoint, byte[] data, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(endpoint);
        ArgumentNullException.ThrowIfNull(data);
        using var client = new TcpClient(endpoint.AddressFamily) { SendTimeout = (int)WriteTimeout.TotalMilliseconds };
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        // Only the connect gets ConnectTimeout, and a second source gives the write and flush
        // their own WriteTimeout window; unlike the probes, timeouts here propagate as exceptions.
        cts.CancelAfter(ConnectTimeout);
        await client.ConnectAsync(endpoint, cts.Token).ConfigureAwait(false);
        using var write = CancellationTokenSource.CreateLinkedTokenSource(ct);
        write.CancelAfter(WriteTimeout);
        var stream = client.GetStream();
        await stream.WriteAsync(data, write.Token).ConfigureAwait(false);
        await stream.FlushAsync(write.Token).ConfigureAwait(false);
        // Half‑close the send side once the data is flushed.
        client.Client.Shutdown(SocketShutdown.Send);
    }
}
