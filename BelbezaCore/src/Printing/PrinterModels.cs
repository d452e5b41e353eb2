namespace Belbeza.Core.Printing;

/// <summary>Catálogo de impressoras suportadas e detecção por USB.</summary>
public static class PrinterModels
{
    /// <summary>
    /// USB vendor ids, with their decimal values alongside because the Windows device details show
    /// them that way.
    /// </summary>
    public const ushort EpsonVendor = 0x04B8;     // 1208
    public const ushort ElginVendor = 0x2FE7;     // 12263
    public const ushort BematechVendor = 0x0B1B;  // 2843
    /// <summary>Chip de ponte USB da Sweda SI-300 no modo USB (VID 1FC9).</summary>
    public const ushort SwedaUsbChipVendor = 0x1FC9;  // 8137
    /// <summary>
    /// Accepted only together with "SI300" in the name; on its own this PID is not enough.
    /// </summary>
    public const ushort SwedaSi300UsbProduct = 0x2016; // 8214 — regra estreita: o mesmo chip NXP sai como ponte genérica em outros computadores
    /// <summary>No modo USB da Tanca, o TP-650 se identifica pelo chip de ponte da Ento (VID 0FE6, como a Pineng/STMicro).</summary>
    public const ushort TancaUsbChipVendor = 0x0FE6;  // 4070
    /// <summary>
    /// Accepted only with Tanca's VID and with "TMT88III" or "RONGTA"+"80SERIES" in the normalised
    /// name.
    /// </summary>
    public const ushort TancaTp650UsbProduct = 0x811E; // 33054

    /// <summary>
    /// Ids from saved settings resolve here; unknown ids return null, so callers must handle a
    /// printer that is no longer in the catalogue.
    /// </summary>
    public static PrinterModel? ById(string id) => id switch
    {
        "elgin-i7" => ElginI7Plus, // id antigo (anterior a SKU da Elgin): reconhece a configuração sem repedir o modelo
        _ => All.FirstOrDefault(m => m.Id == id),
    };

    /// <summary>Tenta bater um texto (fila/porta/descrição da USB) com um modelo do catálogo.</summary>
    public static PrinterModel? Match(ushort? vendor = null, ushort? product = null, string? description = null)
    {
        // Every name test below runs on this normalised text, so a null or empty text still allows
        // a match by USB ids alone, such as Epson or Bematech.
        var t = Normalize(description);
        // Tanca TP-650: o chip da Ento não é exclusivo da Tanca, então o VID sozinho não basta: exige também o PID e o nome.
        if (vendor == TancaUsbChipVendor && product == TancaTp650UsbProduct
            && ((t.Contains("TMT88III") || (t.Contains("RONGTA") && t.Contains("80SERIES")))))
            return TancaTp650;
        // Tanca pelo nome no spool, antes do bloco do Epson TM-T20X
        if (t.Contains("TP650") && t.Contains("TANCA")) return TancaTp650;
        // T20X por nome, antes de depender do VID; sem nome, basta o VID 1208 com PID 514 ou 3623
        if (t.Contains("TMT20X")) return EpsonT20XII;
        // Since the pattern "0x0202 or 0x0E27" binds to product, this line is true only with Epson
        // VID 1208 and a PID of 514 or 3623; any other Epson PID falls through to the later
        // checks.
        if (vendor == EpsonVendor && product is 0x0202 or 0x0E27) return EpsonT20XII;
        // A Bematech é reconhecida pelo nome ou pelo VID 2843 com PID 3: o PID 3 não é exclusivo dela, por isso entra casado com o VID
        if (t.Contains("MP4200") || (vendor == BematechVendor && product == 3)) return BematechMp4200Hs;
        // O chip NXP é genérico: o VID/PID da Sweda só vale junto com SI300 no nome
        if (t.Contains("SI300") && (t.Contains("SWEDA")
            || (vendor == SwedaUsbChipVendor && product == SwedaSi300UsbProduct)))
            return SwedaSi300S;
        // VID 12263 alone admits a printer into this block, but the model still comes from the
        // name; an Elgin VID with no i7, i8 or i9 in the text falls through to null.
        if (t.Contains("ELGIN") || vendor == ElginVendor || t.Contains("MDLI"))
        {
            // Order matters: a text containing both "I7" and "I8" as isolated tokens resolves to
            // i7.
            if (Has(t, "I7")) return ElginI7Plus;
            if (Has(t, "I8")) return ElginI8;
            if (Has(t, "I9")) return ElginI9;
        }
        // No match: the caller has to rely on the ESC/POS check or on the user's own choice.
        return null;
    }

    /// <summary>Passo comum aos diagnóstico das impressoras: só entra nas de ESC/POS e no caso de a impressora não expor o id IEEE 1284 (todo ESC/POS expõe "CMD:ESC/POS" e nenhuma outra, mas o fabricante às vezes nao preenche).</summary>
    public static bool ShouldAskEscPos(string? id1284) =>
        id1284 is null || Normalize(id1284).Contains("CMDESC/POS");

    // O modelo só vale isolado: sem letra ou dígito antes (exceto colado em "ELGIN" ou "MDL") e sem dígito depois
    private static bool Has(string t, string model)
    {
        // Every occurrence is tried, not just the first, so in "I7I8" the first "I7" fails the
        // digit check after it but a later isolated match can still succeed.
        for (var i = t.IndexOf(model, StringComparison.Ordinal); i >= 0; i = t.IndexOf(model, i + 1, StringComparison.Ordinal))
        {
            // A preceding letter or digit rejects the hit, so "XI7" fails, except right after
            // "ELGIN" or "MDL", where names such as "ELGINI7" or "MDLI8" are run together once
            // spaces are stripped.
            var before = i == 0 || !char.IsLetterOrDigit(t[i - 1])
                || t[..i].EndsWith("ELGIN", StringComparison.Ordinal) || t[..i].EndsWith("MDL", StringComparison.Ordinal);
            // Only a following digit rejects the hit, so "I7PLUS" matches i7 while "I70" does not;
            // hitting the end of the string also counts as a valid end.
            var after = i + model.Length >= t.Length || !char.IsDigit(t[i + model.Length]);
            if (before && after) return true;
        }
        return false;
    }

    /// <summary>
    /// Uppercases and strips spaces, hyphens, underscores, parentheses, commas and colons, so
    /// "TM-T20X II" becomes "TMT20XII" and "CMD:ESC/POS" becomes "CMDESC/POS"; a null input yields
    /// an empty string, and every pattern in Match must be written in this stripped form.
    /// </summary>
    private static string Normalize(string? s) =>
        new string((s ?? "").ToUpperInvariant().Where(c => c is not (' ' or '-' or '_' or '(' or ')' or ',' or ':')).ToArray());

    // TM-T20X II - Epson
    public static readonly PrinterModel EpsonT20XII = new(
        Id: "epson-tm-t20x-ii", Brand: "Epson", Name: "TM-T20X II",
        Dialect: PrinterDialect.EscPos, HasCutter: true, Columns80: 48, Columns57: 35,
        UsbVendor: EpsonVendor,
        SetupHint: "Funciona direto na USB, sem instalar driver, com a USB em \"classe impressora\" (no Windows ela aparece como \"EPSON TM-T20X-II\"). Se aparecer como aguardando driver, mude a USB para classe impressora no TM-T20X II Utility ou instale o driver Epson APD 6.",
        Guide: new[]
        {
            "Luzes: POWER acesa = ligada; ERROR acesa = fora de linha (tampa aberta ou sem papel), piscando = erro; PAPER acesa = papel acabando ou no fim (piscando: autoteste).",
            "Erro piscando: confira se a tampa está bem fechada, desligue por alguns segundos e ligue de novo. Se continuar piscando, procure a assistência Epson.",
            "Teste da impressora: com ela desligada e a tampa fechada, segure o botão FEED e ligue; para continuar o teste, toque rápido no FEED.",
            "Papel preso: desligue, abra a tampa pela alavanca, tire o papel preso, recoloque a bobina e feche a tampa.",
            "Largura do papel (80 ou 58 mm), densidade e colunas: chaves de memória no TM-T20X II Utility (padrão: 80 mm, a que o BELBEZA usa). Para 58 mm, use a guia de bobina que vem na caixa.",
            "Limpe a cabeça térmica a cada 3 meses, com a impressora desligada e fria, usando cotonete com álcool isopropílico.",
            "Gaveta de dinheiro: ligue o cabo no conector de gaveta (Drawer kick-out) da impressora.",
        },
        Drawer: true, LiveStatus: true);

    // i7 Plus - Elgin
    public static readonly PrinterModel ElginI7Plus = new(
        Id: "elgin-i7-plus", Brand: "Elgin", Name: "i7 Plus",
        Dialect: PrinterDialect.EscPos, HasCutter: true, Columns80: 48, Columns57: 32,
        UsbVendor: ElginVendor,
        SetupHint: "Funciona direto na USB (sem instalar driver). Para usar pela rede, defina o IP no Elgin Utility e use Procurar na rede.",
        Guide: new[]
        {
            "Teste da impressora: desligue, segure o botão FEED, ligue e solte depois de 3 segundos (imprime a página de autoteste).",
            "Voltar ao padrão de fábrica: segure FEED ao ligar por 20 segundos (3 bipes e autoteste).",
            "LED PAPER aceso: falta papel. LED ERROR: tampa, papel ou guilhotina.",
            "Tampa travada: desligue e ligue. Se continuar, a lâmina da guilhotina volta girando a engrenagem branca sob a tampa superior — nunca force a tampa.",
            "Rede: o IP é configurado pelo Elgin Utility (pela USB ou pela própria rede).",
        },
        FeedThenCut: true);

    // i8 - Elgin (sai no Windows como "Printer POS-80")
    public static readonly PrinterModel ElginI8 = new(
        Id: "elgin-i8", Brand: "Elgin", Name: "i8",
        Dialect: PrinterDialect.EscPos, HasCutter: true, Columns80: 48, Columns57: 32,
        UsbVendor: ElginVendor,
        SetupHint: "Funciona direto na USB, sem instalar driver: no Windows ela aparece como \"Printer POS-80\" e o BELBEZA reconhece pelo próprio ESC/POS. Padrão de fábrica: 48 colunas (chave DIP 5 desligada). Se o autoteste mostrar \"Carac./Linha Fonte A: 42\", escolha 42 em Colunas por linha (ou desligue a chave DIP 5).",
        Guide: new[]
        {
            "Luzes: LIGA acesa = ligada; ERRO piscando = erro; PAPEL = fim da bobina. ERRO aceso com bipes curtos: tampa aberta ou sem papel.",
            "Teste da impressora: desligue, segure o botão de avanço, ligue e solte depois de 2 segundos (imprime o autoteste com firmware, IP e MAC).",
            "Voltar ao padrão de fábrica: segure o botão de avanço ao ligar por cerca de 20 segundos, até dois bipes curtos.",
            "Guilhotina presa: desligue e ligue. Se continuar, desligue, tire a tampa frontal e gire o botão preto até as lâminas voltarem; recoloque a tampa e ligue.",
            "Chaves DIP (sempre com a impressora desligada, na tampa de baixo): 1 guilhotina, 2 bipe, 3 densidade, 4 caracteres de dois bytes (deixe desligada), 5 colunas (desligada = 48), 6 guilhotina com gaveta.",
            "Rede: o IP aparece no autoteste e é configurado pelo aplicativo do usuário Elgin; depois adicione a impressora de rede no BELBEZA.",
            "Gaveta de dinheiro: ligue o cabo no conector de gaveta da impressora.",
        },
        Drawer: true, LiveStatus: true, ResetChineseMode: true);

    // i9 - Elgin
    public static readonly PrinterModel ElginI9 = new(
        Id: "elgin-i9", Brand: "Elgin", Name: "i9",
        Dialect: PrinterDialect.EscPos, HasCutter: true, Columns80: 48, Columns57: 32,
        UsbVendor: ElginVendor,
        SetupHint: null);

    // MP-4200 HS - Bematech
    public static readonly PrinterModel BematechMp4200Hs = new(
        Id: "bematech-mp-4200-hs", Brand: "Bematech", Name: "MP-4200 HS",
        Dialect: PrinterDialect.EscPos, HasCutter: true, Columns80: 48, Columns57: 32,
        UsbVendor: BematechVendor,
        SetupHint: "Funciona direto na USB, sem instalar driver: o Windows cria a porta COM (\"USB Serial Device\") e o BELBEZA usa essa porta.",
        Guide: new[]
        {
            "Frente da impressora: botão Avança Papel, botão Corta Papel, luz Power (ligada) e luz Info (avisos).",
            "Papel acabou ou tampa aberta: o BELBEZA avisa antes de imprimir. Troque a bobina ou feche a tampa frontal (pela alavanca) e imprima de novo.",
            "Rede: configure o IP pelo software do usuário Bematech (com a impressora na USB) e adicione a impressora de rede no BELBEZA.",
            "Gaveta de dinheiro: ligue o cabo no conector de gaveta da impressora.",
        },
        Drawer: true, LiveStatus: true);

    // SI-300 S SIX - Sweda
    public static readonly PrinterModel SwedaSi300S = new(
        Id: "sweda-si-300s", Brand: "Sweda", Name: "SI-300 SIX",
        Dialect: PrinterDialect.EscPos, HasCutter: true, Columns80: 42, Columns57: 28,
        UsbVendor: null,
        SetupHint: "Funciona direto na USB, sem instalar driver (chave DIP 1-8 desligada, padrão de fábrica). Com a DIP 1-8 ligada ela vira porta COM virtual.",
        Guide: new[]
        {
            "Luzes: azul = ligada; ERRO (vermelha) = erro; SEM PAPEL (vermelha) = fim da bobina (piscando: autoteste ou macro aguardando).",
            "Navalha não posicionada (bipe e luz de erro): abra e feche a tampa 2 ou 3 vezes.",
            "Papel atolado na navalha: abra e feche a tampa 2 ou 3 vezes; se continuar, retire o papel preso, troque a bobina e desligue/ligue.",
            "Sem papel: troque a bobina e avance o papel algumas vezes no botão FEED para sair do erro.",
            "Chaves DIP (sempre com a impressora desligada): 2-1 desligada = ESC/POS (padrão, a que o BELBEZA usa); 2-3 desligada = guilhotina ligada; 1-8 desligada = USB direta.",
            "Impressão clara ou escura: chaves DIP 2-5 e 2-6 (padrão: as duas desligadas; mais escura: 2-5 desligada e 2-6 ligada).",
            "Gaveta de dinheiro: ligue o cabo no conector de gaveta da impressora (nunca o da linha telefônica).",
            "Bobina: 80 mm, até 83 mm de diâmetro. O sensor de pouco papel vem na posição 3 (suba para 4 ou 5 se avisar cedo demais).",
        },
        Drawer: true, LiveStatus: true);

    // TP-650 - Tanca
    public static readonly PrinterModel TancaTp650 = new(
        Id: "tanca-tp-650", Brand: "Tanca", Name: "TP-650",
        Dialect: PrinterDialect.EscPos, HasCutter: true, Columns80: 48, Columns57: 32,
        UsbVendor: null, // o chip da Pineng está em outras impressoras; confere pelo nome
        SetupHint: "Funciona direto na USB, sem instalar driver: no Windows ela aparece como \"USB 80Series2\" e o BELBEZA reconhece pelo próprio ESC/POS.",
        Guide: new[]
        {
            "Luzes e bipe avisam fim de papel e tampa aberta. Troque a bobina ou feche a tampa e imprima de novo.",
            "Guilhotina com corte parcial (o cupom fica preso por uma pontinha) e serrilha para destacar.",
            "Ajustes da impressora (colunas, densidade, bipe, gaveta, guilhotina) ficam no Tanca Printer Tool, no site da Tanca. Padrão de fábrica: 48 colunas, fonte A — o que o BELBEZA usa.",
            "Impressão clara: aumente o tempo de aquecimento (Heat Time, de 300 a 800) no Printer Tool.",
            "Rede: o IP de fábrica é 192.168.1.87. Mude no Printer Tool (aba Ethernet) e adicione a impressora de rede no BELBEZA.",
            "Gaveta de dinheiro: ligue o cabo no conector de gaveta da impressora.",
            "Bobina: 80 mm, até 80 mm de diâmetro, papel térmico de 55 g/m² ou mais (sistema Easy Load: é só abrir, pôr a bobina e fechar).",
        },
        Drawer: true, LiveStatus: true,
        ResetChineseMode: true);

    /// <summary>
    /// Catalogue order: ById returns the first entry with a matching Id, so ids must stay unique;
    /// every new model must also be added here, or ById will not find it.
    /// </summary>
    public static readonly IReadOnlyList<PrinterModel> All =
    [
        ElginI7Plus, ElginI8, ElginI9, BematechMp4200Hs, EpsonT20XII, SwedaSi300S, TancaTp650,
    ];
}
