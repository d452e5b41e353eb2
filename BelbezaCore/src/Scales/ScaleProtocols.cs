using System.Text;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Scales;

/// <summary>Pure parsers for the scale wire formats. Input is what the scale emitted
/// since the request; the parser takes the most recent complete frame and ignores anything
/// before it (echo, earlier garbage). No I/O, no assumptions about timing: the caller feeds
/// bytes until the parser yields something other than Invalid.</summary>
public static class ScaleProtocols
{
    /// <summary>
    /// ETX closes frames here and is the default terminator when a Position frame comes with no
    /// settings of its own.
    /// </summary>
    const byte Etx = 0x03;

    static readonly byte[] LabelWeight = "PESO L:"u8.ToArray();

    public static ScaleReading Parse(ScaleProtocol protocol, byte[] data, int? decimals = null,
        ScalePosition? position = null)
    {
        // An explicit decimals argument overrides the protocol's own, so a model whose display
        // differs from its protocol's default still scales correctly.
        var d = decimals ?? protocol.Decimals;
        return protocol.Frame switch
        {
            ScaleFrame.StxEtx => ParseStxEtx(data, d),
            ScaleFrame.StxCr => ParseStxCr(data, d),
            ScaleFrame.P03 => ParseP03(data),
            ScaleFrame.Label => ParseLabel(data),
            ScaleFrame.Position => ParsePosition(data, d, position ?? new(1, 5, Etx)),
            _ => ScaleReading.Of(ScaleState.Invalid, data)
        };
    }

    public static string? Detect(byte[] data)
    {
        // Order matters: the label and P03 formats are the most specific, so they are tried before
        // the looser STX/CR and STX/ETX readers, which could also accept parts of them.
        if (ParseLabel(data).State != ScaleState.Invalid) return "urano-cb2";
        if (ParseP03(data).State != ScaleState.Invalid) return "toledo-p03";
        var frame = LastFrame(data, (byte)'\r');
        // A STX/CR frame is claimed only when it shows a point, comma or 'k'; a bare digit string
        // ending in CR falls through to the STX/ETX check.
        if (frame != null && (frame.Contains((byte)'.') || frame.Contains((byte)',') || frame.Contains((byte)'k')) &&
            ParseStxCr(data, 3).State != ScaleState.Invalid) return "toledo-c";
        if (ParseStxEtx(data, 3).State != ScaleState.Invalid) return "toledo-prt3";
        return null;
    }

    // <STX> n1..n7 <ETX|CR>: up to seven digits holding the displayed value at the model's
    // decimal places. Flags replace the digits.
    static ScaleReading ParseStxEtx(byte[] data, int decimals)
    {
        var frame = LastFrame(data, Etx, (byte)'\r');
        if (frame == null) return ScaleReading.Of(ScaleState.Invalid, data);
        var text = Encoding.ASCII.GetString(frame).Trim();
        // Longer than seven characters cannot be this format, so the reading is Invalid rather
        // than a weight.
        if (text.Length is < 1 or > 7) return ScaleReading.Of(ScaleState.Invalid, data);
        if (Flag(text) is { } flag) return ScaleReading.Of(flag, data);
        if (!text.All(char.IsAsciiDigit)) return ScaleReading.Of(ScaleState.Invalid, data);
        var value = long.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
        return Weight(value, decimals, data);
    }

    // <STX> body <CR>: the unit suffix ("kg" or "k") is dropped; an all-flag body reports
    // that state, anything else is read as the displayed value.
    static ScaleReading ParseStxCr(byte[] data, int decimals)
    {
        var frame = LastFrame(data, (byte)'\r');
        if (frame == null) return ScaleReading.Of(ScaleState.Invalid, data);
        // "kg" is removed before "k", so "1.2kg" becomes "1.2" and does not leave a stray "g".
        var text = Encoding.ASCII.GetString(frame)
            .Replace("kg", "", StringComparison.OrdinalIgnoreCase)
            .Replace("k", "", StringComparison.OrdinalIgnoreCase).Trim();
        if (Flag(text) is { } flag) return ScaleReading.Of(flag, data);
        return Decimal(text, decimals, data);
    }

    // <STX> unit flag x body[12] <CR>: the flag byte carries overload/negative/motion, the
    // first six digits of the body hold the weight. Frames repeat continuously; we parse the
    // last valid one.
    static ScaleReading ParseP03(byte[] data)
    {
        // A full frame is 17 bytes, STX at i and CR at i+16, so scanning backward from Length-17
        // finds the newest complete frame first; shorter input returns Invalid.
        for (var i = data.Length - 17; i >= 0; i--)
        {
            if (data[i] != 0x02 || data[i + 16] != 0x0D) continue;
            var body = data.AsSpan(i + 4, 12);
            if (!AllDigits(body)) continue;
            var unit = data[i + 1];
            var flag = data[i + 2];
            // Overload is checked before negative and negative before motion, so a frame carrying
            // several flags reports the first of these.
            if ((flag & 0x04) != 0) return ScaleReading.Of(ScaleState.Overload, data);
            if ((flag & 0x02) != 0) return ScaleReading.Of(ScaleState.Negative, data);
            if ((flag & 0x08) != 0) return ScaleReading.Of(ScaleState.Unstable, data);
            // Only the first six of the twelve body digits are the weight.
            var value = long.Parse(Encoding.ASCII.GetString(body[..6]), System.Globalization.CultureInfo.InvariantCulture);
            // the low three bits of the unit byte, less two, give the decimals of the digits
            var decimals = (unit & 0x07) - 2;
            return Weight(value, decimals, data);
        }
        return ScaleReading.Of(ScaleState.Invalid, data);
    }

    // Label mode: no STX/CR framing. The text after the last "PESO L:" up to "kg" is the
    // weight in kilos, accepted only once an ETX follows the unit.
    static ScaleReading ParseLabel(byte[] data)
    {
        var at = data.AsSpan().LastIndexOf(LabelWeight);
        if (at < 0) return ScaleReading.Of(ScaleState.Invalid, data);
        var rest = data.AsSpan(at + LabelWeight.Length);
        var end = rest.IndexOf("kg"u8);
        // The ETX must come at or after "kg", so a label still arriving is Invalid and the caller
        // keeps reading.
        if (end < 0 || rest[end..].IndexOf(Etx) < 0) return ScaleReading.Of(ScaleState.Invalid, data);
        var text = Encoding.ASCII.GetString(rest[..end]).Trim();
        // Without a point the text is rejected, since label weights are printed in kilos with
        // decimals.
        if (text.Length == 0 || !text.Contains('.')) return ScaleReading.Of(ScaleState.Invalid, data);
        return Decimal(text, 3, data);
    }

    static ScaleReading ParsePosition(byte[] data, int decimals, ScalePosition pos)
    {
        // the newest frame: the bytes between the last two terminators.
        var end = Array.LastIndexOf(data, pos.Terminator);
        if (end < 0) return ScaleReading.Of(ScaleState.Invalid, data);
        // With one terminator only, the frame runs from the start of the data.
        var across = end == 0 ? 0 : Array.LastIndexOf(data, pos.Terminator, end - 1) + 1;
        var frame = data.AsSpan(across, end - across);
        // A position that does not fit inside the newest frame gives Invalid instead of a slice
        // exception.
        if (pos.Start < 0 || pos.Length < 1 || pos.Start + pos.Length > frame.Length)
            return ScaleReading.Of(ScaleState.Invalid, data);
        var text = Encoding.ASCII.GetString(frame.Slice(pos.Start, pos.Length)).Trim();
        if (Flag(text) is { } flag) return ScaleReading.Of(flag, data);
        return Decimal(text, decimals, data);
    }

    // The frame that ends at the last terminator and starts after the preceding STX.
    static byte[]? LastFrame(byte[] data, params byte[] terminators)
    {
        // The loop stops at index 1, so a terminator at index 0, which could have no STX before
        // it, is never taken.
        for (var i = data.Length - 1; i > 0; i--)
        {
            if (Array.IndexOf(terminators, data[i]) < 0) continue;
            var stx = Array.LastIndexOf(data, (byte)0x02, i - 1);
            // A terminator with no STX before it ends the search; older frames are not tried.
            if (stx < 0) return null;
            return data[(stx + 1)..i];
        }
        return null;
    }

    // A body of one repeated flag letter: I = motion, N = negative, S = overload.
    static ScaleState? Flag(string text)
    {
        // Letters other than I, N or S, even when repeated, are not flags; the caller then treats
        // the text as a number.
        if (text.Length > 0 && text.All(c => c == text[0]))
            return text[0] switch { 'I' => ScaleState.Unstable, 'N' => ScaleState.Negative,
                'S' => ScaleState.Overload, _ => null };
        return null;
    }

    // Display in the model's own units: "1.025" is 1025 g, "1.2" is 1200 g, "0.25" is 250 g,
    // "12" at 0 decimals is 12 kg. A value beyond the int range of grams is overload.
    static ScaleReading Decimal(string text, int decimals, byte[] raw)
    {
        var negative = text.StartsWith('-');
        var body = text.TrimStart('-', '+').Trim().Replace(',', '.');
        // A comma is read as a decimal point, and more than one point is Invalid.
        if (body.Length == 0 || body.Count(c => c == '.') > 1 || !body.All(c => char.IsAsciiDigit(c) || c == '.'))
            return ScaleReading.Of(ScaleState.Invalid, raw);
        if (!body.Contains('.'))
        {
            // no point: a raw count at the model's decimals
            return negative && long.Parse(body, System.Globalization.CultureInfo.InvariantCulture) != 0
                ? ScaleReading.Of(ScaleState.Negative, raw) : Weight(long.Parse(body, System.Globalization.CultureInfo.InvariantCulture), decimals, raw);
        }
        var value = decimal.Parse(body, System.Globalization.CultureInfo.InvariantCulture);
        // -0.000 is not a negative weight, it is zero.
        if (negative && value != 0) return ScaleReading.Of(ScaleState.Negative, raw);
        // The decimal is in kilos, so ×1000 gives grams: "0.25" is 250 g.
        return Grams(Math.Round(value * 1000, MidpointRounding.AwayFromZero), raw);
    }

    // value count of 1/10^(3-decimals) kg -> grams (1 kg = 1000 g)
    static ScaleReading Weight(long value, int decimals, byte[] raw) =>
        Grams(value * (decimal)Math.Pow(10, 3 - decimals), raw);

    static ScaleReading Grams(decimal grams, byte[] raw)
    {
        // Only the upper bound is checked; negatives are caught before this point.
        if (grams > int.MaxValue) return ScaleReading.Of(ScaleState.Overload, raw);
        var g = (int)Math.Round(grams, MidpointRounding.AwayFromZero);
        // Zero grams is its own state, separate from Weight.
        return ScaleReading.Of(g == 0 ? ScaleState.Zero : ScaleState.Weight, raw, g);
    }

    static bool AllDigits(ReadOnlySpan<byte> s)
    {
        foreach (var b in s) if (b is < (byte)'0' or > (byte)'9') return false;
        return true;
    }
}
