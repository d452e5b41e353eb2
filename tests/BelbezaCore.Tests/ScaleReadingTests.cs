/*
 * Exercises reading weight from a serial scale. ScaleReader.Read writes the protocol's request
 * through an IScaleLink, gathers the reply and parses it with ScaleProtocols.Parse.
 * ScaleStabilizer turns successive readings into a usable weight, and ComandeiraScale decides what
 * a tap does with it and a tare, and what the status light shows. FakeLink stands in for the port
 * and answers each write with canned chunks.
 */
using System.Text;
using Belbeza.Core.Sales;
using Belbeza.Core.Scales;

namespace BelbezaCore.Tests;

public class ScaleReadingTests
{
    /// A serial line that answers each request with the given chunks, one per read.
    sealed class FakeLink(params string[] chunks) : IScaleLink
    {
        /// <summary>
        /// Holds the chunks queued by the last write, handed out one per Read.
        /// </summary>
        readonly Queue<byte[]> _pending = new();
        public List<byte> Written { get; } = [];
        public void Discard() => _pending.Clear();
        public void Write(ReadOnlySpan<byte> data)
        {
            Written.AddRange(data.ToArray());
            // Each write queues the whole reply again, so one link can answer repeated requests.
            foreach (var c in chunks) _pending.Enqueue(Encoding.Latin1.GetBytes(c));
        }
        public int Read(Span<byte> buffer, int timeoutMs)
        {
            // An empty queue reads as nothing received in time.
            if (!_pending.TryDequeue(out var next)) return 0;
            // Copies the chunk to the start of the buffer; CopyTo throws if the buffer is shorter.
            next.CopyTo(buffer);
            return next.Length;
        }
        public void Dispose() { }
    }

    /// <summary>
    /// Uses software stability, and only the frame kind, decimals and request differ between tests.
    /// </summary>
    static ScaleProtocol Protocol(ScaleFrame frame, int decimals = 3, ScaleRequest request = ScaleRequest.Enq) =>
        new("p", "p", request, frame, ScaleStabilitySource.Software, decimals, 0, 300, "", "");

    [Fact]
    public void Read_asks_with_enq_and_takes_the_newest_frame()
    {
        // an old frame and an echo come first; the answer arrives split over two reads
        var link = new FakeLink("\x02 00990\x03junk\x02 01", "025\x03");
        // The reader keeps the newest complete frame: the 00990 frame and the junk are passed
        // over, and the two chunks join into 01025. With three decimals that reads as 1.025 kg, so
        // 1025 g.
        var x = ScaleReader.Read(link, Protocol(ScaleFrame.StxEtx));
        Assert.Equal([0x05], link.Written);
        Assert.Equal([0x05], x.Sent);
        Assert.Equal((ScaleState.Weight, 1025), (x.Reading.State, x.Reading.Grams));
        Assert.True(x.Reading.HasWeight);
    }

    [Fact]
    public void Read_without_an_answer_is_no_response()
    {
        // With no reply within 60 ms the state is NoResponse.
        var x = ScaleReader.Read(new FakeLink(), Protocol(ScaleFrame.StxEtx), timeoutMs: 60);
        Assert.Equal(ScaleState.NoResponse, x.Reading.State);
        // bytes that never make a frame are a reply, but not a weight
        Assert.Equal(ScaleState.Invalid, ScaleReader.Read(new FakeLink("garbage"), Protocol(ScaleFrame.StxEtx), timeoutMs: 60).Reading.State);
    }

    [Theory]
    [InlineData(ScaleFrame.StxEtx, 3, "\x02 01025\x03", ScaleState.Weight, 1025)]
    [InlineData(ScaleFrame.StxEtx, 2, "\x02 00125\x03", ScaleState.Weight, 1250)]
    [InlineData(ScaleFrame.StxEtx, 3, "\x02IIIII\x03", ScaleState.Unstable, null)]
    [InlineData(ScaleFrame.StxEtx, 3, "\x02NNNNN\x03", ScaleState.Negative, null)]
    [InlineData(ScaleFrame.StxEtx, 3, "\x02SSSSS\x03", ScaleState.Overload, null)]
    [InlineData(ScaleFrame.StxEtx, 3, "\x02 00000\x03", ScaleState.Zero, 0)]
    [InlineData(ScaleFrame.StxCr, 3, "\x02 1,2kg\r", ScaleState.Weight, 1200)]
    [InlineData(ScaleFrame.StxCr, 3, "\x02-0.250 kg\r", ScaleState.Negative, null)]
    [InlineData(ScaleFrame.StxCr, 3, "\x02 1.2.3\r", ScaleState.Invalid, null)]
    [InlineData(ScaleFrame.P03, 3, "\u0002500001025000000\r", ScaleState.Weight, 1025)]
    [InlineData(ScaleFrame.P03, 3, "\u0002580001025000000\r", ScaleState.Unstable, null)]
    [InlineData(ScaleFrame.P03, 3, "\u0002540001025000000\r", ScaleState.Overload, null)]
    [InlineData(ScaleFrame.Label, 3, "PRECO: 10,00 PESO L: 0.250kg\x03", ScaleState.Weight, 250)]
    [InlineData(ScaleFrame.Label, 3, "PESO L: 0.250k", ScaleState.Invalid, null)]
    [InlineData(ScaleFrame.Position, 3, "\x03P01025 \x03", ScaleState.Weight, 1025)]
    public void Parse_reads_each_frame_kind(ScaleFrame frame, int decimals, string data, ScaleState state, int? grams)
    {
        // Decimals place the point in the digits, so 00125 with two decimals is 1.25 kg, or 1250
        // g. A comma works as the decimal point too, and a second point makes the frame invalid.
        var r = ScaleProtocols.Parse(Protocol(frame, decimals), Encoding.Latin1.GetBytes(data));
        Assert.Equal((state, grams), (r.State, r.Grams));
    }

    [Theory]
    [InlineData("PESO L: 0.250kg\x03", "urano-cb2")]
    [InlineData("\u0002500001025000000\r", "toledo-p03")]
    [InlineData("\x02 1.025kg\r", "toledo-c")]
    [InlineData("\x02 01025\x03", "toledo-prt3")]
    [InlineData("nothing", null)]
    public void Detect_names_the_protocol_of_a_reply(string data, string? id) =>
        Assert.Equal(id, ScaleProtocols.Detect(Encoding.Latin1.GetBytes(data)));

    [Fact]
    public void Readings_settle_and_the_net_weight_goes_to_the_comanda()
    {
        var protocol = Protocol(ScaleFrame.StxEtx);
        // With these rules, 652 after 640 moves too far and starts over. Two equal readings of 650
        // after that make the weight usable.
        var stabilizer = new ScaleStabilizer(protocol.Stability, new ScaleRules(3, 5, 100));
        ScaleWeight Push(string frame) =>
            stabilizer.Push(ScaleReader.Read(new FakeLink(frame), protocol).Reading);

        Assert.False(Push("\x02 00640\x03").Usable);
        Assert.False(Push("\x02 00652\x03").Usable);    // moved past the tolerance: starts again
        Assert.False(Push("\x02 00650\x03").Usable);
        var w = Push("\x02 00650\x03");
        Assert.Equal((ScaleState.Weight, 650, true), (w.State, w.Grams, w.Usable));

        // A fresh, settled 650 g with a 250 g tare issues a ticket for the net 400 g, while a 700
        // g tare above the weight gives TareError.
        var tap = ComandeiraScale.Tap(w, fresh: true, warmingUp: false, tareGrams: 250);
        Assert.Equal((ComandeiraTapAction.Issue, 400), (tap.Action, tap.NetGrams));
        var light = ComandeiraScale.Light(w, true, false);
        Assert.Equal((true, "Estável", "0,650 kg"), (light.Green, light.Label, light.WeightText));
        Assert.Equal(ComandeiraScale.TareError, ComandeiraScale.Tap(w, true, false, 700).Error);

        var unstable = stabilizer.Push(ScaleProtocols.Parse(protocol, "\x02IIIII\x03"u8.ToArray()));
        Assert.Equal(ComandeiraScale.UnstableError, ComandeiraScale.Tap(unstable, true, false, 0).Error);
        // When the scale stops answering, a tap falls back to manual entry and the light shows the
        // scale as down.
        var down = stabilizer.Push(ScaleReading.Of(ScaleState.NoResponse, []));
        Assert.Equal(ComandeiraTapAction.Manual, ComandeiraScale.Tap(down, true, false, 0).Action);
        Assert.True(ComandeiraScale.Light(down, true, false).Down);
    }
}
