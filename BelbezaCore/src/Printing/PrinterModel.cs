namespace Belbeza.Core.Printing;

/// <summary>Modelo de impressora suportado (ou que pode ser adicionado).</summary>
public sealed record PrinterModel(
    string Id,
    string Brand,
    string Name,
    PrinterDialect Dialect,
    bool HasCutter,
    int Columns80,                  // colunas por linha em 80 mm
    int Columns57,                  // colunas por linha em 57 mm
    ushort? UsbVendor,              // VID USB (null = não detecta por USB)
    string? SetupHint,              // aviso de preparação (ex.: ativar classe impressora / driver)
    IReadOnlyList<string>? Guide = null, // como acertar a impressora (modelos cujos erros podem exigir visita técnica)
    bool FeedThenCut = false,       // avançar o papel um pouco antes de cortar (cupom saía agarrado no papel seguinte)
    bool Drawer = false,            // tem gaveta ligada na impressora; False = não oferece o campo "Abre gaveta" como se fosse ela
    bool LiveStatus = false,        // monitora bobina/tampa/defeito durante a impressão (STATUS EPSON vale em todo Epson ESC/POS)
    bool ResetChineseMode = false) // a impressora bloqueou o repertório chinês (GS 9 P): o driver manda cancelar antes de imprimir
{
    /// <summary>
    /// For example "Elgin i7 Plus"; ToString returns the same text, so list controls show it
    /// unchanged.
    /// </summary>
    public string DisplayName => $"{Brand} {Name}";

    /// <summary>
    /// Only the exact value 57 picks the narrow width; any other value, including 58 or 0, uses the
    /// 80 mm column count.
    /// </summary>
    public int Columns(int paperMm) => paperMm == 57 ? Columns57 : Columns80;

    public override string ToString() => DisplayName;

    /// <summary>A bobina de 80 mm, a que a impressora usa quando nada diz outra coisa.</summary>
    public static class Default80
    {
        public const int PaperMm = 80;
    }
}
