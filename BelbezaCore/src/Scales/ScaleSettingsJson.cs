using System.Text.Json;
using System.Text.Json.Nodes;

namespace Belbeza.Core.Scales;

/// <summary>
///What a device's settings blob looks like: one key per field, a version up front so the format
///can grow without guessing, and missing keys falling back to defaults.
///
///It lives here rather than on <see cref="ScaleSettings"/> because reading a blob involves
///<see cref="ScaleCatalog"/>, which imports the protocol drivers. Keeping that pull inside an
///extension method made whatever referenced the extension pull the whole protocol catalog too.
/// </summary>
public static class ScaleSettingsJson
{
    public static string Write(ScaleSettings s)
    {
        // "v" stays first so a reader can tell the format before reading anything else; Read does
        // not check it yet.
        JsonObject o = new()
        {
            ["v"] = 1,
            ["model"] = s.ModelId,
            ["protocol"] = s.ProtocolId,
            ["port"] = s.Port,
            ["key"] = s.DeviceKey,
            ["baud"] = s.Serial.Baud,
            ["dataBits"] = s.Serial.DataBits,
            ["parity"] = s.Serial.Parity.ToString()!.ToLowerInvariant(),
            ["stopBits"] = s.Serial.StopBits,
            ["handshake"] = s.Serial.Handshake switch
            {
                SerialHandshake.RtsCts => "rts-cts",
                SerialHandshake.XonXoff => "xon-xoff",
                _ => "none",
            },
            ["decimals"] = s.Decimals,
            ["timeoutMs"] = s.TimeoutMs,
            ["pollMs"] = s.PollMs,
            ["stableReadings"] = s.EffectiveRules.StableReadings,
            ["toleranceGrams"] = s.EffectiveRules.ToleranceGrams,
            ["minGrams"] = s.EffectiveRules.MinGrams,
        };
        if (s.Position is { } pos)
        {
            o["position"] = new JsonObject { ["start"] = pos.Start, ["length"] = pos.Length, ["terminator"] = pos.Terminator };
        }
        return o.ToJsonString();
    }

    public static ScaleSettings? Read(string? json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return null;
        }
        try
        {
            // A top-level value that is not an object throws InvalidOperationException here, and
            // "null" throws NullReferenceException; both land in the catch below as a null result.
            var o = JsonNode.Parse(json)!.AsObject();
            var protocol = (string?)o["protocol"];
            // Called for its check alone: an unknown protocol is meant to fail the read here,
            // before any other field is trusted.
            ScaleCatalog.Protocol(protocol);
            var serial = new SerialSettings(
                (int)o["baud"]!,
                (int)o["dataBits"]!,
                ScaleCatalog.ParseParity((string?)o["parity"]),
                (int)o["stopBits"]!,
                ScaleCatalog.ParseHandshake((string?)o["handshake"] ?? "none"));
            // Position is optional and written only when set, so its absence reads back as null
            // rather than an error.
            ScalePosition? position = o["position"] is JsonObject p
                ? new ScalePosition((int)p["start"]!, (int)p["length"]!, (byte)(int)p["terminator"]!)
                : null;
            var rules = new ScaleRules(
                Math.Clamp((int?)o["stableReadings"] ?? 3, 1, 10),
                Math.Clamp((int?)o["toleranceGrams"] ?? 0, 0, 50),
                Math.Clamp((int?)o["minGrams"] ?? 0, 0, 5000));
            return new ScaleSettings(
                (string?)o["model"],
                protocol,
                (string?)o["port"],
                serial,
                (int?)o["decimals"],
                (int?)o["timeoutMs"],
                Math.Clamp((int?)o["pollMs"] ?? 250, 100, 5000),
                rules,
                position,
                (string?)o["key"]);
        }
        catch (Exception e) when (e is JsonException or InvalidOperationException or FormatException
            or KeyNotFoundException or NullReferenceException or InvalidCastException)
        {
            // A blob someone hand-edited into something unreadable must never break the PDV's
            // local settings table, which every device setting reads through.
            return null;
        }
    }
}
