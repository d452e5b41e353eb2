namespace Belbeza.Core.Printing;

/// <summary>
/// Estado de hardware de uma impressora de cupom, lido dos bytes de status que ela devolve:
/// o que o atendente lê quando algo travou (tampa aberta, papel, guilhotina, erro).
/// Byte fora do formato esperado vira recusa, nunca chute.
/// </summary>
public sealed record PrinterStatus(
    bool Offline,
    bool CoverOpen,
    bool PaperOut,
    bool PaperLow,
    bool CutterError,
    bool Unrecoverable,
    bool AutoRecoverable)
{
    /// <summary>Pronta para imprimir: em linha, tampa fechada, com papel e sem erro.</summary>
    public bool CanPrint => !Offline && !CoverOpen && !PaperOut
        && !CutterError && !Unrecoverable && !AutoRecoverable;

    /// <summary>
    /// Laudo dos quatro bytes de status (impressora, causa de offline, erro, sensor de papel).
    /// Cada byte precisa ter o formato fixo:
    ///
    /// <code>
    /// bit:   7  6  5  4  3  2  1  0
    ///        0  x  x  1  x  x  1  0
    /// </code>
    ///
    /// Impressora: bit3 offline.
    /// Offline: bit2 tampa aberta; bit5 sem papel.
    /// Erro: bit3 guilhotina; bit5 erro não recuperável; bit6 erro recuperável sozinho.
    /// Papel: bits 2 e 3 pouco papel; bits 5 e 6 sem papel.
    ///
    /// Null se algum byte falta ou não bate com o formato.
    /// </summary>
    public static PrinterStatus? Parse(byte? printer, byte? offline, byte? error, byte? paper)
    {
        // Called only after Valid has confirmed every byte is non-null.
        static bool Bit(byte? b, int n) => (b!.Value & (1 << n)) != 0;

        // A single malformed byte rejects all four, so a misaligned read never yields a partial
        // status.
        return Valid(printer) && Valid(offline) && Valid(error) && Valid(paper)
            ? new PrinterStatus(
                Offline: Bit(printer, 3),
                CoverOpen: Bit(offline, 2),
                PaperOut: Bit(offline, 5) || Bit(paper, 5) || Bit(paper, 6),
                PaperLow: Bit(paper, 2) || Bit(paper, 3),
                CutterError: Bit(error, 3),
                Unrecoverable: Bit(error, 5),
                AutoRecoverable: Bit(error, 6))
            : null;
    }

    /// <summary>
    /// Mask 0b10010011 checks bits 7, 4, 1 and 0; they must read 0, 1, 1, 0. For example, 0x12
    /// passes and 0x92 fails.
    /// </summary>
    private static bool Valid(byte? b) => b.HasValue && (b.Value & 0b10010011) == 0b00010010;

    /// <summary>
    /// Laudo por um byte de status da porta: o bit4 (aparelho selecionado) precisa estar ligado;
    /// bit3 desligado ou bit5 (sem papel) ligado contam como fora de linha. Null sem o bit4.
    /// </summary>
    public static PrinterStatus? FromPort(byte port)
    {
        if ((port & 0b00010000) == 0)
        {
            return null;
        }

        // Example: 0x18 means selected and online; 0x38 means selected with no paper, which counts
        // as offline.
        var noPaper = (port & 0b00100000) != 0;
        return new PrinterStatus(
            Offline: (port & 0b1000) == 0 || noPaper,
            CoverOpen: false,
            PaperOut: noPaper,
            PaperLow: false,
            CutterError: false,
            Unrecoverable: false,
            AutoRecoverable: false);
    }

    /// <summary>Explicação para o atendente. Null se está tudo certo.</summary>
    public string? Message => CoverOpen
        ? "A tampa da impressora está aberta. Feche a tampa e tente de novo."
        : PaperOut
        ? "A impressora está sem papel. Troque a bobina e tente de novo."
        : CutterError
        ? "A guilhotina travou. Abra e feche a tampa 2 ou 3 vezes; se continuar, desligue e ligue a impressora."
        : Unrecoverable
        ? "A impressora está com um erro. Desligue, confira se há papel preso e ligue de novo."
        : AutoRecoverable
        ? "A impressora está se recuperando (cabeça de impressão quente). Aguarde alguns segundos."
        : Offline
        ? "A impressora está fora de linha. Confira papel e tampa."
        : PaperLow ? "Pouco papel: separe uma bobina nova." : null;

    /// <summary>
    /// If CanPrint is false, at least one flag behind it is set, so Message is not null.
    /// </summary>
    public string Summary => CanPrint ? PaperLow ? "Pronta · pouco papel" : "Pronta · papel e tampa OK" : Message!;
}
