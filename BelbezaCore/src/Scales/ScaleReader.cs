using System.Diagnostics;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Scales;

public static class ScaleReader
{
    const byte Enq = 0x05;

    /// <summary>Sends ENQ when the protocol asks for it, collects bytes until the deadline
    /// passes or the line falls silent after a usable reading. Without a request the
    /// indicator is expected to send on its own.</summary>
    public static ScaleExchange Read(IScaleLink link, ScaleProtocol protocol,
        int? decimals = null, int? timeoutMs = null, ScalePosition? position = null)
    {
        var clock = Stopwatch.StartNew();
        var deadline = timeoutMs ?? protocol.TimeoutMs;
        var sent = Array.Empty<byte>();
        // Stale bytes left on the line are dropped before the request, so an old frame is not
        // taken as the answer.
        link.Discard();
        if (protocol.Request == ScaleRequest.Enq) link.Write(sent = [Enq]);

        var frame = new List<byte>(256);
        var chunk = new byte[512];
        var reading = ScaleReading.Of(ScaleState.NoResponse, []);
        while (clock.ElapsedMilliseconds < deadline)
        {
            // Each wait lasts between 20 and 100 ms, so the deadline is checked often and a nearly
            // expired deadline still gets a short read.
            var n = link.Read(chunk, Math.Max(20, Math.Min(100, deadline - (int)clock.ElapsedMilliseconds)));
            if (n <= 0)
            {
                // silence ends the exchange once a usable reading is held; otherwise keep
                // waiting out the deadline
                if (reading.State is ScaleState.Invalid or ScaleState.NoResponse)
                    continue;
                break;
            }
            frame.AddRange(chunk.AsSpan(0, n).ToArray());
            // The buffer is capped at the newest 4096 bytes; parsers read from the end, so
            // dropping the oldest bytes loses nothing they need.
            if (frame.Count > 4096) frame.RemoveRange(0, frame.Count - 4096);
            // The whole buffer is parsed again after every chunk; the last parse decides the
            // result.
            reading = ScaleProtocols.Parse(protocol, [.. frame], decimals, position);
        }
        // If no bytes arrived at all, the result is NoResponse even when parsing had produced
        // another state.
        return frame.Count == 0 ? new(ScaleReading.Of(ScaleState.NoResponse, []), sent, clock.ElapsedMilliseconds)
            : new(reading, sent, clock.ElapsedMilliseconds);
    }

    /// <summary>Sends ENQ, waits, returns whatever came back raw.</summary>
    public static byte[] Probe(IScaleLink link, int timeoutMs = 900)
    {
        var clock = Stopwatch.StartNew();
        link.Discard();
        link.Write([Enq]);
        var frame = new List<byte>(256);
        var chunk = new byte[512];
        // The silence timer starts at the first empty read after some data; a further 120 ms of
        // quiet ends the probe, while data arriving resets it.
        var settling = -1L;
        while (clock.ElapsedMilliseconds < timeoutMs)
        {
            var n = link.Read(chunk, 50);
            if (n > 0)
            {
                frame.AddRange(chunk.AsSpan(0, n).ToArray());
                settling = -1;
            }
            else if (frame.Count > 0)
            {
                if (settling < 0) settling = clock.ElapsedMilliseconds;
                else if (clock.ElapsedMilliseconds - settling >= 120) break;
            }
        }
        return [.. frame];
    }
}
