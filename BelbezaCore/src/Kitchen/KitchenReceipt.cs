/*
 * Builds a printer payload by copying a byte body into a new, larger array and appending a fixed
 * 13-byte command suffix after it.
 */
using System.Net.Sockets;
using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace Belbeza.Core.Kitchen;

public static class KitchenReceipt
{
    public static byte[] CutAndBeep(byte[] body)
    {
        // The body is followed by groups of 3, 6 and 4 bytes, so a 100-byte body gives a 113-byte
        // buffer with the suffix at indices 100 to 112.
        var total = body.Length + 3 + 6 + 4;
        var buf = new byte[total];
        body.CopyTo(buf, 0);
        var o = body.Length;
        buf[o + 0] = 0x1b; buf[o + 1] = (byte)'('; buf[o + 2] = (byte)'A';
        buf[o + 3] = 4; buf[o + 4] = 0; buf[o + 5] = 48; buf[o + 6] = 3; buf[o + 7] = 200; buf[o + 8] = 1;
        buf[o + 9] = 0x1d; buf[o + 10] = (byte)'V'; buf[o + 11] = 66; buf[o + 12] = 0;
        return buf;
    }
}
