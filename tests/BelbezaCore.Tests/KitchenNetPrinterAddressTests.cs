/*
 * Checks the static helpers of NetPrinterAddress: the key the hub stores for a network printer,
 * parsing of a typed IPv4 endpoint against what Format writes back, and the host list a subnet
 * scan walks.
 */
using System.Net;
using Belbeza.Core.Kitchen.Network;

namespace BelbezaCore.Tests;

public class KitchenNetPrinterAddressTests
{
    /// <summary>
    /// A MAC given with colons, dots or dashes becomes lower-case dash form; one with fewer than
    /// six bytes or all zeros is ignored, and the key falls back to the address and port.
    /// </summary>
    [Theory]
    // The hub takes net:mac:aa-bb-cc-dd-ee-ff or net:a.b.c.d:port, nothing else.
    [InlineData("AA:BB:CC:DD:EE:0F", 9100, "net:mac:aa-bb-cc-dd-ee-0f")]
    [InlineData("aabb.ccdd.ee0f", 9100, "net:mac:aa-bb-cc-dd-ee-0f")]
    [InlineData(null, 9101, "net:127.0.0.1:9101")]
    [InlineData("00-00-00-00-00-00", 9100, "net:127.0.0.1:9100")]
    [InlineData("aa-bb-cc", 9100, "net:127.0.0.1:9100")]
    public void Key_uses_the_normalized_mac_else_the_address_and_port(string? mac, int port, string key) =>
        Assert.Equal(key, NetPrinterAddress.Key(mac, IPAddress.Loopback, port));

    /// <summary>
    /// When no port is written 9100 is taken; port zero, an empty port, an octet above 255, three
    /// octets, a host name or IPv6 text all give null.
    /// </summary>
    [Theory]
    [InlineData("127.0.0.1", "127.0.0.1", 9100)]
    [InlineData(" 127.0.0.1:9101 ", "127.0.0.1:9101", 9101)]
    [InlineData("127.0.0.1:0", null, 0)]
    [InlineData("127.0.0.1:", null, 0)]
    [InlineData("127.0.0.256", null, 0)]
    [InlineData("127.0.1", null, 0)]
    [InlineData("localhost", null, 0)]
    [InlineData("::1", null, 0)]
    public void ParseEndpoint_reads_what_Format_writes(string text, string? formatted, int port)
    {
        var ep = NetPrinterAddress.ParseEndpoint(text);

        Assert.Equal(formatted, ep is null ? null : NetPrinterAddress.Format(ep));
        if (ep is not null) Assert.Equal(port, ep.Port);
    }

    [Fact]
    public void ScanHosts_never_goes_past_the_minimum_prefix_and_skips_self_network_and_broadcast()
    {
        var hosts = NetPrinterAddress.ScanHosts([new LocalInterface(IPAddress.Parse("127.0.0.7"), 8)], 24);

        Assert.Equal(253, hosts.Count);
        Assert.Equal("127.0.0.1", hosts[0].ToString());
        Assert.Equal("127.0.0.254", hosts[^1].ToString());
        Assert.DoesNotContain(IPAddress.Parse("127.0.0.7"), hosts);
    }
}
