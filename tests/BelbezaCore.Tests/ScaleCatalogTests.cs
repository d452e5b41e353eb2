using System.Text;
using Belbeza.Core.Scales;

namespace BelbezaCore.Tests;

public class ScaleCatalogTests
{
    /// The desktop's detection path: a reply names a protocol, the embedded catalogue gives its
    /// model, settings made from that model read the reply, and saved settings load back.
    [Theory]
    [InlineData("PESO L: 0.250kg\x03", "urano-cb2")]
    [InlineData("\u0002500000250000000\r", "toledo-p03")]
    [InlineData("\x02 0.250kg\r", "toledo-c")]
    [InlineData("\x02 00250\x03", "toledo-prt3")]
    public void A_detected_reply_gets_a_catalogue_model_that_reads_it_and_loads_back(string reply, string protocolId)
    {
        var data = Encoding.Latin1.GetBytes(reply);
        var model = ScaleCatalog.ModelFor(ScaleProtocols.Detect(data)!)!;
        Assert.Equal(protocolId, model.ProtocolId);

        var settings = ScaleSettings.FromModel(model, "COM3");
        Assert.Equal(250, ScaleProtocols.Parse(settings.Protocol, data).Grams);
        var saved = ScaleSettingsJson.Read(ScaleSettingsJson.Write(settings))!;
        Assert.Equal((model.Id, protocolId, model.Serial), (saved.Model!.Id, saved.Protocol.Id, saved.Serial));
    }
}
