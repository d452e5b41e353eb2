namespace Belbeza.Core.Scales;

/// <summary>A working connection to a floor scale: which model, which wire, which port.</summary>
public sealed record ScaleSettings(
    string ModelId, string ProtocolId, string Port, SerialSettings Serial,
    int? Decimals = null,
    int? TimeoutMs = null,
    int PollMs = 250,
    ScaleRules? Rules = null,
    ScalePosition? Position = null,
    string? DeviceKey = null)
{
    /// <summary>
    /// Each access looks up the catalog again; nothing is cached in the record.
    /// </summary>
    public ScaleProtocol Protocol => ScaleCatalog.Protocol(ProtocolId);
    public ScaleModel Model => ScaleCatalog.ById(ModelId);
    public ScaleRules EffectiveRules => Rules ?? ScaleRules.Default;
    /// <summary>
    /// A per-connection timeout overrides the protocol's default only when it is set.
    /// </summary>
    public int EffectiveTimeoutMs => TimeoutMs ?? Protocol.TimeoutMs;

    /// <summary>
    /// Decimals, timeout, rules and position are left unset, so the protocol's defaults apply.
    /// </summary>
    public static ScaleSettings FromModel(ScaleModel model, string port, string? deviceKey = null) =>
        new(model.Id, model.ProtocolId, port, model.Serial, DeviceKey: deviceKey);
}

/// <summary>One exchange with the scale: the reading, the bytes sent and how long it took.</summary>
public sealed record ScaleExchange(ScaleReading Reading, byte[] Sent, long ElapsedMs);
