namespace Belbeza.Core.Scales;

/// <summary>O que uma balança informa de volta.</summary>
public enum ScaleState
{
    /// <summary>Parada, com massa no prato.</summary>
    Stable,
    /// <summary>Parada, sem massa significativa — a balança a zero.</summary>
    Zero,
    /// <summary>Com massa, mas ainda se movendo.</summary>
    Unstable,
    /// <summary>Erro informado pelo aparelho (sobrecarga, etc.).</summary>
    Error,
    /// <summary>Em movimento, sem que o quadro declare a estabilidade.</summary>
    Moving,
}

/// <summary>Como é o quadro com que um aparelho responde.</summary>
public enum ScaleFrame
{
    /// <summary>Quadro de <c>STX</c> a <c>ETX</c>.</summary>
    StxEtx,
    /// <summary>Quadro de <c>STX</c> a <c>CR</c>.</summary>
    StxCr,
    /// <summary>Quadro do protocolo P03.</summary>
    P03,
    /// <summary>Resposta de etiquetadora, com o peso em texto.</summary>
    Label,
    /// <summary>Quadro de tamanho fixo, com o peso numa janela de posições
    /// (<see cref="ScalePosition"/>).</summary>
    Position,
    /// <summary>
    /// The catalogue parser never produces this value, so it is reached only from code that sets it
    /// directly.
    /// </summary>
    St69Frame,
}

/// <summary>Como a balança diz que o peso está parado.</summary>
public enum ScaleStabilitySource
{
    /// <summary>Marca de estabilidade no próprio quadro.</summary>
    Flag,
    /// <summary>A balança só envia leituras estáveis.</summary>
    OnlyStable,
    /// <summary>Sem marca de estabilidade: mede-se a variação entre leituras.</summary>
    Software,
}

/// <summary>
/// O jeito de um aparelho falar, como descrito no catálogo
/// (<c>packages/scales/scales.json</c>).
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
    string? Note);

/// <summary>Uma balança concreta, nomeada em catálogo (<c>packages/scales/scales.json</c>).</summary>
/// <param name="Homologated">Se a balança é homologada, segundo o catálogo.</param>
public sealed record ScaleModel(
    string Id,
    string Brand,
    string Name,
    string ProtocolId,
    SerialSettings Serial,
    bool Homologated,
    string Source,
    string? Hint,
    IReadOnlyList<string> Guide);

/// <summary>Chip USB-serial de um cabo, pelo VID:PID do USB.</summary>
public sealed record UsbSerialChip(ushort Vendor, ushort Product, string Name);

/// <summary>
/// Balança que se conecta pela <b>serial USB nativa</b> do próprio aparelho: o (VID,PID) é o
/// da máquina, não de um cabo. Distinta de <see cref="UsbSerialChip"/>, que nomeia o
/// <em>cabo</em>. No catálogo, o ramo "usbDevices" do <c>packages/scales/scales.json</c>.
/// </summary>
public sealed record UsbScaleDevice(ushort Vendor, ushort Product, string Name, string Driver, string? ModelId);
