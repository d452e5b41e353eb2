namespace Belbeza.Core.Scales;

/// <summary>
/// Configuração serial exigida por um protocolo. <c>Baud</c> é sugestão: o
/// firmware de fábrica costuma aceitar mais de uma taxa.
/// </summary>
public sealed record SerialSettings(
    int Baud,
    int DataBits,
    SerialParity Parity,
    int StopBits,
    SerialHandshake Handshake = SerialHandshake.None)
{
    /// <summary>
    /// Candidate rates offered besides the protocol's suggested Baud.
    /// </summary>
    public static readonly int[] Bauds = [1200, 2400, 4800, 9600, 14400, 19200, 38400, 57600, 115200];
    /// <summary>
    /// Uses the first letter of the parity name, e.g. 9600 8N1 for None parity.
    /// </summary>
    public override string ToString() => $"{Baud} {DataBits}{Parity.ToString()[0]}{StopBits}";
}

/// <summary>
/// Uma linha do catálogo de protocolos de balança. <see cref="Decimals"/> é o número
/// de casas decimais padrão do peso. <see cref="Request"/> e <see cref="WaitMs"/>
/// se complementam: pedido + espera cobre balança que responde sob comando;
/// espera pura cobre a que envia sozinha.
/// </summary>
public sealed record ScaleProtocol(
    string Id,
    string Name,
    ScaleRequest Request,
    ScaleFrame Frame,
    ScaleStabilitySource Stability,
    int Decimals,
    int WaitMs,
    int TimeoutMs,
    string Source,
    string Note);
